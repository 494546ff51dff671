/*
 * Holds the profile-scale attribute and the factory that turns a prompt string into a text or
 * choice attribute. Profile scales are stored as factors and shown as "1:Y/X" denominators.
 */
using System;
using System.Linq;

namespace DTM.Model
{
    public class Atrybut_ProfileScales : Atrybut
    {
        ScalesList XScales;
        ScalesList YScales;

        public double XScale = 0;
        public double YScale = 0;

        public Atrybut_ProfileScales(string tag,double YScale, double XScale)
        {
            Tag = tag;
            this.XScale = XScale;
            this.YScale = YScale;
            Values = new ProfileScalesAttributeValue(YScale,XScale);
        }
    }


    public class Atrybut_Factory
    {
        public static Atrybut Create(string tag, string prompt)
        {
            // The prompt is split on '|'. For example, "a|b|c" becomes an Atrybut_texts with three
            // choices, while a prompt without '|' (including an empty one) stays a single
            // Atrybut_txt holding the whole prompt.
            var split = prompt.Split('|').ToList();
            if (split.Count > 1) return new Atrybut_texts(tag, split);
            return new Atrybut_txt(tag, prompt);
        }
    }

    public class ProfileScalesAttributeValue : IAttributeValue,TextProvider
    {
        public double YScale { get; set; }
        public double XScale { get; set; }

        public ProfileScalesAttributeValue(double yScale, double xScale)
        {
            YScale = yScale;
            XScale = xScale;

        }
        /// <summary>
        /// Each factor is inverted and truncated to an int. For example, YScale 0.5 and XScale 0.25
        /// give "1:2/4". Because of the truncation, a quotient just below a whole number drops to
        /// the next lower integer. Assigning Text has no effect.
        /// </summary>
        public string Text { get
            {
                var yStr = ((int)(1 / YScale)).ToString();
                var xStr = ((int)(1 / XScale)).ToString();

                return $"1:{yStr}/{xStr}";
            }
            set { } }
    }
}
