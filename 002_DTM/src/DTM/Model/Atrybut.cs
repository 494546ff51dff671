/*
 * Models named attributes as a Tag paired with an IAttributeValue whose value can be read and
 * written as text. Atrybut_txt, Atrybut_texts and Atrybut_numeric each choose the value kind in
 * their constructor: free text, a list of choices with one selected entry, or a number. Attributes
 * only holds a list of Atrybut. WybraneAtrybuty is a separate map from tag to chosen text, with
 * one entry per tag.
 */
using System;
using System.Collections.Generic;

namespace DTM.Model
{
    public class Attributes : IAtrybutProvider
    {
        public List<Atrybut> Atrybuts { get; set; }

        public Attributes()
        {
            Atrybuts = new List<Atrybut>();
        }
    }

    public abstract class Atrybut
    {
        public string Tag { get; set; }

        public IAttributeValue Values { get; set; }
    }

    public class TextAttribute : IAttributeValue, TextProvider
    {
        public TextAttribute(string txt)
        {
            Text = txt;
        }

        public string Text { get; set; }
    }

    public class NumericAttribute : IAttributeValue, TextProvider
    {
        /// <summary>
        /// The number is kept as a double, and Text converts on each access. The getter formats
        /// through DoubleToString.ToString. The setter parses with double.TryParse under the
        /// current culture, and text that does not parse leaves the old value unchanged.
        /// </summary>
        double Value;

        public NumericAttribute(double val)
        {
            Value = val;
        }

        public string Text { get  { return DTM.Services.DoubleToString.ToString(Value); } 
             set { if (double.TryParse(value, out var v)) Value = v; } }
    }

    public class TextsAttribute : IAttributeValue, TextProvider
    {
        /// <summary>
        /// The constructor stores the caller's list itself, and GetAvailableTexts returns that same
        /// instance. Later changes to the list on either side therefore show through Text.
        /// </summary>
        private readonly List<string> _texts;
        private int _selected = 0;

        public TextsAttribute(List<string> txt)
        {
            _texts = txt ?? new List<string>();
        }

        /// <summary>
        /// Reading Text gives the entry at _selected, which starts at 0, or an empty string when
        /// there are no choices. Writing Text only moves the selection to the first entry equal to
        /// the value. Text that is not in the list is ignored, so free text cannot be stored.
        /// </summary>
        public string Text
        {
            get
            {
                return _texts.Count > 0
                    ? _texts[_selected]
                    : string.Empty;
            }

            set
            {
                int index = _texts.IndexOf(value);
                if (index >= 0)
                    _selected = index;          
            }
        }

        public List<string> GetAvailableTexts()
        {
            return _texts;
        }
    }

    public class Atrybut_txt : Atrybut
    {
        public Atrybut_txt(string tag, string val)
        {
            Tag = tag;
            Values = new TextAttribute(val);
        }
    }

    public class Atrybut_texts : Atrybut
    {
        public Atrybut_texts(string tag,List<string> vals)
        {
            Tag = tag;
            Values = new TextsAttribute(vals);
        }
    }

    public class Atrybut_numeric : Atrybut
    {
        public Atrybut_numeric(string tag , double val)
        {
            Tag = tag;
            Values = new NumericAttribute(val);
        }
    }

    public class WybraneAtrybuty
    {
        public Dictionary<string, string> Atrybuty { get; set; }

        public WybraneAtrybuty() { 
            Atrybuty = new Dictionary<string, string>();
        }

        /// <summary>
        /// Works as an upsert: a new key is added, and an existing key has its text replaced. Each
        /// tag therefore keeps only its latest value.
        /// </summary>
        public void Set(string key, string val)
        {
            if (Atrybuty.ContainsKey(key)) Atrybuty[key] = val;
            else Atrybuty.Add(key,val);
        }
    }
}
