/*
 * Provides conversions and an editor for a property grid. A scale goes between a double and its
 * text through ScaleConverterHelper, and the drop-down list is built from ScalesList.Scales. A
 * numeric text is parsed and rewritten through DoubleToString. The "..." button hands off to the
 * property's ProfileItemPropertyDescriptor. Each converter acts only on strings (for scales, also
 * doubles to strings) and leaves every other case to the base class.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using DTM.Model;
using DTM.Services;

namespace DTM.UI.Atrybuty_Wrapper
{
    // A scale factor (double) shown and typed as "1:N"; not DTM.Services.ScaleConverter.
    public class ScaleConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType) => sourceType == typeof(string) || base.CanConvertFrom(context, sourceType);

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) =>
            value is string text ? ScaleConverterHelper.FromString(text) : base.ConvertFrom(context, culture, value);

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) =>
            destinationType == typeof(string) && value is double scale ? ScaleConverterHelper.ToString(scale) : base.ConvertTo(context, culture, value, destinationType);

        /// <summary>
        /// The list of standard scales is offered only while ScalesList.Scales is not null;
        /// otherwise the grid shows a plain text field.
        /// </summary>
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context) => ScalesList.Scales != null;

        /// <summary>
        /// Each listed scale string is turned into a double, so the drop-down holds doubles that
        /// are shown as text again through ConvertTo.
        /// </summary>
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context) =>
            new StandardValuesCollection(ScalesList.Scales.Select(ScaleConverterHelper.FromString).ToList());
    }

    // A number typed as text: "," or "." accepted, kept with "." (DoubleToString).
    public class NumericConverter : StringConverter
    {
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (!(value is string text))
            {
                return base.ConvertFrom(context, culture, value);
            }
            var number = text.FromString();
            // FromString signals unreadable text with NaN. The FormatException makes the grid
            // reject the edit, so the property keeps its old string. Readable input is stored as
            // text, written again through DoubleToString.
            return double.IsNaN(number) ? throw new FormatException(text) : DoubleToString.ToString(number);
        }
    }

    // "..." on a profile item: asks the wrapper's owner to pick the item in the drawing.
    public class ItemSelector : UITypeEditor
    {
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) => UITypeEditorEditStyle.Modal;

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            (context?.PropertyDescriptor as ProfileItemPropertyDescriptor)?.InvokeSelect();
            // The value is returned unchanged, so the grid records no edit; the pick happens
            // through InvokeSelect. Without a ProfileItemPropertyDescriptor in the context, the
            // button does nothing.
            return value;
        }
    }
}
