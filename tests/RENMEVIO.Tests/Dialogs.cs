using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace RENMEVIO.Tests
{
    // Fills in the modal dialogs a command opens, as a person would: each step gets the next dialog shown (a Form
    // that opened after the previous step) and works its controls; it must close the dialog. Needs an X display.
    public class Dialogs : IDisposable
    {
        private readonly Queue<Action<Form>> _steps;
        private readonly Timer _timer = new Timer { Interval = 50 };
        private readonly HashSet<Form> _seen = new HashSet<Form>();

        public Dialogs(params Action<Form>[] steps)
        {
            _steps = new Queue<Action<Form>>(steps);
            _timer.Tick += (s, e) => Step();
            _timer.Start();
        }

        public int Left => _steps.Count;

        private void Step()
        {
            var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible && !_seen.Contains(f));
            if (form == null || _steps.Count == 0)
            {
                return;
            }
            _seen.Add(form);
            _timer.Stop();
            try
            {
                _steps.Dequeue()(form);
            }
            finally
            {
                _timer.Start();
            }
        }

        public static T Find<T>(Control parent, string name = null) where T : Control =>
            All(parent).OfType<T>().FirstOrDefault(c => name == null || c.Name == name);

        public static IEnumerable<Control> All(Control parent) =>
            parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
        }
    }
}
