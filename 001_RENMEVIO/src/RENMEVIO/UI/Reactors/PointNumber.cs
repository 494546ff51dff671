/*
 * Reports changes to the "NUMER" attribute on point blocks through the static NumberChanged event,
 * re-wrapping the base change arguments as NumberChangedEventArgs. Initialize creates the single
 * instance on the active document and moves it to each newly activated document. The static
 * Suppress flag is raised for the duration of the idle pass. While it is up, the database handlers
 * ignore events, so attribute writes made during the pass are not queued again.
 */
using System;
using RENMEVIO.Model;
using RENMEVIO.ImportPoints;
using ZwSoft.ZwCAD.DatabaseServices;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.UI.Reactors
{
    class PointNumber : PointByAttributeModified
    {
        /// <summary>
        /// This is public, so other code can set it. It is separate from PointElevation.Suppress.
        /// </summary>
        public static bool Suppress = false;
        private static PointNumber Instance;

        protected override string ATTRIBUTE_TAG => "NUMER";


        public static void Initialize()
        {
            Instance = new PointNumber();
            Instance.Enable(Application.DocumentManager.MdiActiveDocument);
            // Handle document changes
            Application.DocumentManager.DocumentActivated += (s, e) =>
            {
                Instance.Disable();
                Instance.Enable(e.Document);
            };
        }

        public static event Action<NumberChangedEventArgs> NumberChanged;
        public PointNumber()
        {
            AttributeValueModified += OnValueModified;
        }

        protected override void Db_ObjectOpenedForModify(object sender, ObjectEventArgs e)
        {
            if (Suppress)
                return;

            base.Db_ObjectOpenedForModify(sender, e);
        }

        protected override void Db_ObjectModified(object sender, ObjectEventArgs e)
        {
            if (Suppress)
                return;

            base.Db_ObjectModified(sender, e);
        }

        protected override void StartToEvaluate()
        {
            Suppress = true;
        }
        protected override void Completed()
        {
            Suppress = false;
            base.Completed();
        }

        private void OnValueModified(AttributeChangedEventArgs obj)
        {
            NumberChanged?.Invoke(new NumberChangedEventArgs(obj));
        }
    }
    /// <summary>
    /// Carries the same block id, old and new text and transaction as AttributeChangedEventArgs;
    /// the copy constructor copies each of them.
    /// </summary>
    public class NumberChangedEventArgs : AttributeChangedEventArgs
    {
        public NumberChangedEventArgs(ObjectId block, string oldValue, string newValue, Transaction tr) : base(block, oldValue, newValue, tr)
        { }
        public NumberChangedEventArgs(AttributeChangedEventArgs args) : base(args)
        { }
    }
}
