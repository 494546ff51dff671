using System;
using System.Globalization;
using ZwSoft.ZwCAD.ApplicationServices.Core;

namespace ZWLibrary
{
    // One ZWCAD system variable, e.g. FILEDIA or OSMODE, read and set by name.
    public class ZWVariable
    {
        private readonly string _name;

        public ZWVariable(string name) => _name = name;

        public int GetAsInt() => Convert.ToInt32(Application.GetSystemVariable(_name), CultureInfo.InvariantCulture);

        // The value is converted to the variable's own type (short, int, double, string) before it is set.
        public void Set(object value)
        {
            var current = Application.GetSystemVariable(_name);
            var typed = current is null || value is null || current.GetType() == value.GetType()
                ? value
                : Convert.ChangeType(value, current.GetType(), CultureInfo.InvariantCulture);
            Application.SetSystemVariable(_name, typed);
        }
    }
}
