/*
 * Presents a profile's drawing settings, profile items and attributes to a property grid as one
 * object by implementing ICustomTypeDescriptor. GetProperties builds three groups of rows: config
 * properties wrapped in ConfigPropertyDescriptor, one ProfileItemPropertyDescriptor per item, and
 * one descriptor per attribute, expandable for Atrybut_ProfileScales. Picking an item runs
 * InvokeSelect, which calls RaiseItemSelect and the ItemSelect event; the event carries a callback
 * that appends the chosen object to the item's list and raises PropertyGridRefresh.
 * SelectedAttributes and ApplyAttributeValues export and import attribute texts keyed by tag.
 * Helper converters format scale ratios as "1:N" text and show list elements as read-only
 * sub-rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Design;
using System.Globalization;
using System.Linq;
using DTM.Model;

namespace DTM.UI.Atrybuty_Wrapper
{
    /// <summary>
    /// Because the class implements ICustomTypeDescriptor, a grid that asks TypeDescriptor for
    /// properties sees only the rows built in GetProperties, not the public C# properties declared
    /// here.
    /// </summary>
    public class ProfileConfiguratorWrapper : ICustomTypeDescriptor
    {
        public ProfileConfiguratorWrapper(
            IAtrybutProvider attributes,
            IProfileConfig drawConfig,
            IProfileItems items,
            string attributesLabel)
        {
            this.Atrybuty = attributes;
            this.ProfileConfig = drawConfig;
            this.Items = items;
            this.AtrybutyCategory = attributesLabel;
        }

        /// <summary>
        /// Builds a new snapshot on each get, storing each attribute's current Values.Text under
        /// its Tag. Attributes that are null or have null Values are skipped, and a null provider
        /// yields an empty result.
        /// </summary>
        public WybraneAtrybuty SelectedAttributes
        {
            get
            {
                WybraneAtrybuty result = new WybraneAtrybuty();
                if (Atrybuty?.Atrybuts == null)
                {
                    return result;
                }

                foreach (Atrybut atrybut in Atrybuty.Atrybuts)
                {
                    if (atrybut == null || atrybut.Values == null)
                    {
                        continue;
                    }

                    result.Atrybuty[atrybut.Tag] = atrybut.Values.Text;
                }

                return result;
            }
        }

        /// <summary>
        /// Copies imported texts onto matching attributes and returns the tags it changed. If the
        /// imported map or the provider's list is null, it returns an empty list without touching
        /// anything.
        /// </summary>
        public IReadOnlyList<string> ApplyAttributeValues(WybraneAtrybuty importedAttributes)
        {
            List<string> applied = new List<string>();

            if (importedAttributes?.Atrybuty == null || Atrybuty?.Atrybuts == null)
            {
                return applied;
            }

            // Lookup trims tags and ignores case, so an imported key " lot " matches an attribute
            // tagged "LOT". When two attributes share a trimmed tag, only the first one is
            // registered and receives values.
            Dictionary<string, Atrybut> targets = new Dictionary<string, Atrybut>(StringComparer.OrdinalIgnoreCase);
            foreach (Atrybut atrybut in Atrybuty.Atrybuts)
            {
                if (atrybut == null || string.IsNullOrWhiteSpace(atrybut.Tag))
                {
                    continue;
                }

                string key = atrybut.Tag.Trim();
                if (!targets.ContainsKey(key))
                {
                    targets.Add(key, atrybut);
                }
            }

            foreach (KeyValuePair<string, string> pair in importedAttributes.Atrybuty)
            {
                if (string.IsNullOrWhiteSpace(pair.Key))
                {
                    continue;
                }

                string key = pair.Key.Trim();
                // Unknown keys, and attributes that have no Values object, are skipped without
                // being reported.
                if (!targets.TryGetValue(key, out Atrybut atrybut) || atrybut.Values == null)
                {
                    continue;
                }

                // A null imported value clears the text to an empty string.
                atrybut.Values.Text = pair.Value ?? string.Empty;
                // The returned list records the attribute's own Tag spelling, not the imported
                // key.
                applied.Add(atrybut.Tag);
            }

            // The grid is asked to redraw only when at least one value was applied.
            if (applied.Count > 0)
            {
                RefreshPropertyGrid();
            }

            return applied;
        }

        public IProfileConfig ProfileConfig { get; set; }

        public IProfileItems Items { get; set; }

        public IAtrybutProvider Atrybuty { get; set; }

        /// <summary>
        /// Arguments are the item index, the row name and a callback. When the callback is invoked
        /// with an object, it adds that object to the item's list and refreshes the grid (see
        /// InvokeSelect).
        /// </summary>
        public event Action<int, string, Action<object>> ItemSelect;

        public AttributeCollection GetAttributes() => TypeDescriptor.GetAttributes(this, true);

        /// <summary>
        /// The target must be a ProfileItemPropertyDescriptor. GetValue on a ProfileItem returns a
        /// wrapper around the item's own stored list, so the list returned here is that same list.
        /// The GetValue call may also replace the item's stored value with a list.
        /// </summary>
        public List<object> GetPreselectedItems(object target)
        {
            ProfileItemPropertyDescriptor p = target as ProfileItemPropertyDescriptor;
            var value = p.GetValue(null) as ProfileItemListValue;
            if (value == null)
            {
                return new List<object>();
            }

            return value.Items;
        }

        /// <summary>
        /// Returns the row name, which is the item name or the "Element N" fallback. The GetValue
        /// call is made only for its side effect of converting the item's stored value into a
        /// List&lt;object&gt;.
        /// </summary>
        public string KindName(object target)
        {
            ProfileItemPropertyDescriptor p = target as ProfileItemPropertyDescriptor;
            p.GetValue(null);
            return p.Name;
        }

        /// <summary>
        /// Concatenates the lists in item order. Only items whose Item is already a non-empty
        /// List&lt;object&gt; contribute: single values and other collection types are not
        /// converted here, unlike in GetOrCreateList.
        /// </summary>
        public List<object> AllSelectedItems()
        {
            List<object> allSelected = new List<object>();

            if (Items == null)
            {
                return allSelected;
            }

            foreach (IProfileItem item in Items.Items)
            {
                if (item is ProfileItem p && p.Item is List<object> values && values.Count > 0)
                {
                    allSelected.AddRange(values);
                }
            }

            return allSelected;
        }

        /// <summary>
        /// Items must be set before this is called.
        /// </summary>
        public void ClearSelected()
        {
            Items.Clear();
        }

        public string GetClassName() => TypeDescriptor.GetClassName(this, true);

        public string GetComponentName() => TypeDescriptor.GetComponentName(this, true);

        public TypeConverter GetConverter() => TypeDescriptor.GetConverter(this, true);

        public EventDescriptor GetDefaultEvent() => TypeDescriptor.GetDefaultEvent(this, true);

        public PropertyDescriptor GetDefaultProperty() => null;

        public object GetEditor(Type editorBaseType) => TypeDescriptor.GetEditor(this, editorBaseType, true);

        public EventDescriptorCollection GetEvents(Attribute[] attributes) => TypeDescriptor.GetEvents(this, attributes, true);

        public EventDescriptorCollection GetEvents() => TypeDescriptor.GetEvents(this, true);

        public PropertyDescriptorCollection GetProperties() => GetProperties(null);

        /// <summary>
        /// Every row reports this wrapper as its owner. The config rows ignore the component they
        /// receive and act on their stored IProfileConfig instead.
        /// </summary>
        public object GetPropertyOwner(PropertyDescriptor pd) => this;

        /// <summary>
        /// Category given to every attribute row, taken from the constructor's attributesLabel. If
        /// it is null, attribute rows fall back to the descriptor's base category.
        /// </summary>
        private string AtrybutyCategory { get; }

        /// <summary>
        /// Builds the rows in a fixed order: drawing settings, then profile items, then attributes.
        /// Each group is skipped when its source is null. The descriptors are rebuilt on every
        /// call, so a refresh picks up items and attributes added since the last one.
        /// </summary>
        public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            List<PropertyDescriptor> properties = new List<PropertyDescriptor>();

            IProfileConfig config = ProfileConfig;
            if (config != null)
            {
                // Maps config property names to the labels shown in the grid; properties not
                // listed here keep their own display name.
                var propertyNames = new Dictionary<string, string>(StringComparer.Ordinal)
                {
                    { "XFactor", "Współczynnik X" },
                    { "YFactor", "Współczynnik Y" },
                    { "BaseLevel", "Poziom bazowy" },
                };

                // Passing true for noCustomTypeDesc reads the properties from the config's type
                // metadata, bypassing any custom type descriptor the config object may provide.
                var inner = TypeDescriptor.GetProperties(config, true);

                foreach (PropertyDescriptor pd in inner)
                {
                    var mergedAttributes = new List<Attribute>();
                    if (pd.Attributes != null)
                    {
                        foreach (Attribute attr in pd.Attributes)
                        {
                            mergedAttributes.Add(attr);
                        }
                    }

                    string propName = pd.Name;

                    // hide underscore-prefixed properties from the grid
                    if (propName.StartsWith("_"))
                    {
                        continue;
                    }

                    if (propertyNames.TryGetValue(propName, out string displayName))
                    {
                        mergedAttributes.Add(new DisplayNameAttribute(displayName));
                    }


                    // Only the X and Y factors get ScaleConverter, so the grid displays and parses
                    // them through that converter rather than as plain doubles.
                    if (propName == "XFactor" || propName == "YFactor")
                    {
                        mergedAttributes.Add(new TypeConverterAttribute(typeof(ScaleConverter)));
                    }


                    // Every config row is placed in the fixed "Ustawienia rysowania" category,
                    // whatever category the source property declares.
                    properties.Add(new ConfigPropertyDescriptor(pd, config, "Ustawienia rysowania", mergedAttributes.ToArray()));
                }

            }


            if (Items != null)
            {
                // The index counts every item, null ones included, so it equals the item's
                // position in Items.Items; this is the index that ItemSelect later reports.
                int index = 0;
                foreach (IProfileItem item in Items.Items)
                {
                    // Items that are null or have no name get a 1-based label: the third item
                    // (index 2) becomes "Element 3".
                    string name = !string.IsNullOrEmpty(item?.Name) ? item.Name : $"Element {index + 1}";
                    properties.Add(new ProfileItemPropertyDescriptor(name, item, "Elementy profilu", index, this));
                    index++;
                }
            }

            if (Atrybuty?.Atrybuts != null)
            {
                foreach (Atrybut atrybut in Atrybuty.Atrybuts)
                {
                    if (atrybut != null)
                    {
                        // Scale attributes get an expandable row with separate X and Y sub-rows;
                        // every other attribute is shown as a single text row.
                        if (atrybut is Atrybut_ProfileScales)
                        {
                            properties.Add(new ExpandableAtrybutPropertyDescriptor(atrybut, AtrybutyCategory));
                        }
                        else
                        {
                            properties.Add(new AtrybutPropertyDescriptor(atrybut, AtrybutyCategory));
                        }
                    }
                }
            }

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        /// <summary>
        /// Called from ProfileItemPropertyDescriptor.InvokeSelect. With no subscriber, the callback
        /// is never run and nothing is added to the list.
        /// </summary>
        public void RaiseItemSelect(int index, string itemName, Action<object> setItem) => ItemSelect?.Invoke(index, itemName, setItem);

        public void RefreshPropertyGrid()
        {
            PropertyGridRefresh?.Invoke();
        }

        /// <summary>
        /// Raised by RefreshPropertyGrid after an import that applied values and after each
        /// selection callback; GetProperties itself never raises it.
        /// </summary>
        public event Action PropertyGridRefresh;

        /// <summary>
        /// Appends Item to the named entry's list, creating or converting the list as needed, then
        /// passes the entry to Items.Update. Entries that are not ProfileItem are passed on without
        /// being changed.
        /// </summary>
        public void Update(string itemName, object Item)
        {
            var item = Items[itemName];
            if (item is ProfileItem p)
            {
                if (p.Item is List<object> list)
                {
                    list.Add(Item);
                    p.Item = list;
                }
                else if (p.Item == null)
                {
                    p.Item = new List<object> { Item };
                }
                else
                {
                    // Any other stored value is converted into a list in place before Item is
                    // added: a stored string "A" becomes ["A", Item], and an array is copied into
                    // a new list.
                    ProfileItemPropertyDescriptor.GetOrCreateList(p).Add(Item);
                }
            }

            Items.Update(item);
        }
    }

    /// <summary>
    /// Exposes one property of the IProfileConfig as a grid row of the wrapper. Every get, set,
    /// reset and serialize check is forwarded to the stored config object, and the component the
    /// grid passes, which is the wrapper, is ignored.
    /// </summary>
    internal class ConfigPropertyDescriptor : PropertyDescriptor
    {
        private readonly PropertyDescriptor _inner;
        private readonly IProfileConfig _profileConfig;
        private readonly string _category;

        public ConfigPropertyDescriptor(PropertyDescriptor inner, IProfileConfig profileConfig, string category, Attribute[] additionalAttributes = null)
            : base(inner.Name, MergeAttributes(inner, additionalAttributes))
        {
            _inner = inner;
            _profileConfig = profileConfig;
            _category = category;
        }

        /// <summary>
        /// Puts the source property's attributes first and the extra ones after them. It is static
        /// because it runs inside the base constructor call, before any field is assigned.
        /// </summary>
        private static Attribute[] MergeAttributes(PropertyDescriptor inner, Attribute[] additional)
        {
            var list = new List<Attribute>();
            if (inner.Attributes != null)
            {
                foreach (Attribute attr in inner.Attributes)
                {
                    list.Add(attr);
                }
            }

            if (additional != null)
            {
                list.AddRange(additional);
            }

            return list.ToArray();
        }

        public override string DisplayName
        {
            get
            {
                // prefer additional DisplayNameAttribute override if present
                foreach (Attribute a in this.Attributes)
                {
                    if (a is DisplayNameAttribute dna)
                    {
                        return dna.DisplayName;
                    }
                }

                // Used only when no DisplayNameAttribute is present in the merged set.
                return _inner.DisplayName;
            }
        }

        public override string Category => _category;

        public override string Description => _inner.Description;

        public override bool IsReadOnly => _inner.IsReadOnly;

        public override Type ComponentType => _inner.ComponentType;

        public override Type PropertyType => _inner.PropertyType;

        public override object GetValue(object component)
        {
            return _inner.GetValue(_profileConfig);
        }

        public override void SetValue(object component, object value)
        {
            _inner.SetValue(_profileConfig, value);
        }

        public override bool CanResetValue(object component)
        {
            return _inner.CanResetValue(_profileConfig);
        }

        public override void ResetValue(object component)
        {
            _inner.ResetValue(_profileConfig);
        }

        public override bool ShouldSerializeValue(object component)
        {
            return _inner.ShouldSerializeValue(_profileConfig);
        }
    }

    /// <summary>
    /// Shows one attribute as an editable string row named by its Tag. The text lives in the
    /// attribute's Values object, which this descriptor reads and writes directly.
    /// </summary>
    internal class AtrybutPropertyDescriptor : PropertyDescriptor
    {
        private readonly Atrybut _atrybut;
        private readonly string _category;

        public AtrybutPropertyDescriptor(Atrybut atrybut, string category = null)
            : base(atrybut.Tag, null)
        {
            _atrybut = atrybut;
            _category = category;
        }

        /// <summary>
        /// Exposes the raw value object so TextsAttributeConverter can read the available texts;
        /// the component argument is ignored.
        /// </summary>
        public IAttributeValue GetAttributeValue(object component)
        {
            return _atrybut.Values;
        }

        public override string Category
        {
            get
            {
                return this._category ?? base.Category;
            }
        }

        public override bool CanResetValue(object component) => false;

        public override Type ComponentType => typeof(ProfileConfiguratorWrapper);

        /// <summary>
        /// A missing Values object is shown as an empty string rather than null.
        /// </summary>
        public override object GetValue(object component)
        {
            return _atrybut.Values?.Text ?? string.Empty;
        }

        public override bool IsReadOnly => false;

        public override Type PropertyType => typeof(string);

        public override void ResetValue(object component)
        {
        }

        /// <summary>
        /// Writes only when Values is one of the three kinds handled below; for any other kind, or
        /// null Values, the edit is dropped without error. A value that is not a string is stored
        /// as an empty string.
        /// </summary>
        public override void SetValue(object component, object value)
        {
            string textValue = value as string ?? string.Empty;
            if (_atrybut.Values is TextAttribute textAttribute)
            {
                textAttribute.Text = textValue;
                return;
            }

            if (_atrybut.Values is NumericAttribute numericAttribute)
            {
                numericAttribute.Text = textValue;
                return;
            }

            if (_atrybut.Values is TextsAttribute textsAttribute)
            {
                textsAttribute.Text = textValue;
                return;
            }
        }

        /// <summary>
        /// Rebuilt on each read. TextsAttribute values get a converter that offers a fixed
        /// dropdown, NumericAttribute values get NumericConverter, and all other kinds keep the
        /// base attributes unchanged.
        /// </summary>
        public override AttributeCollection Attributes
        {
            get
            {
                var baseAttrs = base.Attributes;
                if (_atrybut.Values is TextsAttribute)
                {
                    // Add custom type converter so the property shows a dropdown with available texts.
                    var list = new List<Attribute>();
                    foreach (Attribute a in baseAttrs)
                    {
                        list.Add(a);
                    }

                    list.Add(new TypeConverterAttribute(typeof(TextsAttributeConverter)));
                    baseAttrs = new System.ComponentModel.AttributeCollection(list.ToArray());
                }
                else if (_atrybut.Values is NumericAttribute)
                {
                    var list = new List<Attribute>();
                    foreach (Attribute a in baseAttrs)
                    {
                        list.Add(a);
                    }

                    list.Add(new TypeConverterAttribute(typeof(NumericConverter)));
                    baseAttrs = new System.ComponentModel.AttributeCollection(list.ToArray());
                }

                return baseAttrs;
            }
        }

        /// <summary>
        /// Always false, so the grid never marks this value as changed from a default.
        /// </summary>
        public override bool ShouldSerializeValue(object component) => false;
    }

    // Converter that provides standard values for TextsAttribute-backed properties
    // from the available texts list.
    internal class TextsAttributeConverter : StringConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Exclusive standard values make the grid offer only the listed texts, with no free-text
        /// entry.
        /// </summary>
        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        public override System.ComponentModel.TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Only rows created by AtrybutPropertyDescriptor whose value is a TextsAttribute get
            // the list; any other row gets the base StringConverter result.
            if (context?.PropertyDescriptor is AtrybutPropertyDescriptor pd)
            {
                if (pd.GetAttributeValue(context.Instance) is TextsAttribute t)
                {
                    return new System.ComponentModel.TypeConverter.StandardValuesCollection(t.GetAvailableTexts());
                }
            }

            return base.GetStandardValues(context);
        }
    }

    // Helper that converts scale ratios to and from "1:N" format
    public static class ScaleConverterHelper
    {
        /// <summary>
        /// Parses "a:b" as a / b, so "1:500" gives 0.002. Empty text, a wrong number of colons or
        /// unparsable parts return 1.0, while "1:0" returns infinity because double division does
        /// not throw. Parsing uses the current culture's number format.
        /// </summary>
        public static double FromString(string scaleText)
        {
            if (string.IsNullOrEmpty(scaleText))
            {
                return 1.0;
            }

            try
            {
                // Parse "1:N" format
                string[] parts = scaleText.Split(':');
                if (parts.Length == 2)
                {
                    // Format: "1:N" -> value = 1 / N
                    double numerator = double.Parse(parts[0].Trim());
                    double denominator = double.Parse(parts[1].Trim());
                    return numerator / denominator;
                }
            }
            catch
            {
            }

            return 1.0;
        }

        /// <summary>
        /// Zero returns "N/A". Otherwise the first listed scale whose parsed value lies within 1e-9
        /// is returned as written. Failing a match, the reciprocal is rounded: 0.0025 gives 1 /
        /// 0.0025 = 400, so "1:400". Math.Round rounds halves to even, so 0.4 gives 2.5 and becomes
        /// "1:2".
        /// </summary>
        public static string ToString(double scaleValue)
        {
            if (scaleValue == 0)
            {
                return "N/A";
            }

            // Convert back to "1:N" format
            try
            {
                // if matches any scale, return that
                foreach (string s in ScalesList.Scales)
                {
                    if (Math.Abs(FromString(s) - scaleValue) < 1e-9)
                    {
                        return s;
                    }
                }
                double ratio = 1.0 / scaleValue;
                return $"1:{Math.Round(ratio)}";
            }
            catch
            {
                return "N/A";
            }
        }
    }

    // PropertyDescriptor for Atrybut_ProfileScales that renders as an expandable object
    internal class ExpandableAtrybutPropertyDescriptor : PropertyDescriptor
    {
        private readonly Atrybut _atrybut;
        private readonly string _category;

        public ExpandableAtrybutPropertyDescriptor(Atrybut atrybut, string category = null)
            : base(atrybut.Tag, null)
        {
            _atrybut = atrybut;
            _category = category;
        }

        public override string Category => this._category ?? base.Category;

        public override string DisplayName => _atrybut.Tag;

        public override Type ComponentType => typeof(ProfileConfiguratorWrapper);

        public override bool IsReadOnly => false;

        public override Type PropertyType => typeof(ProfileScalesValue);

        /// <summary>
        /// Returns a new ProfileScalesValue around the attribute's scales value on each read, so
        /// edits to the sub-rows go through its setters. Values of any other kind return null.
        /// </summary>
        public override object GetValue(object component)
        {
            if (_atrybut.Values is ProfileScalesAttributeValue scalesValue)
            {
                return new ProfileScalesValue(scalesValue);
            }

            return null;
        }

        public override void SetValue(object component, object value)
        {
            // Set value is handled through the ProfileScalesValue object
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }

    // Wrapper object for expandable property display
    [TypeConverter(typeof(ProfileScalesValueConverter))]
    public class ProfileScalesValue
    {
        /// <summary>
        /// The getters and setters below read and write the X and Y scales on this object.
        /// </summary>
        private readonly ProfileScalesAttributeValue _scalesValue;

        public ProfileScalesValue(ProfileScalesAttributeValue scalesValue)
        {
            _scalesValue = scalesValue;
        }

        [DisplayName("Skala pionowa (Y)")]
        [TypeConverter(typeof(ScaleConverter))]
        public double SkalaPionowaY
        {
            get
            {
                return _scalesValue.YScale;
            }

            set
            {
                _scalesValue.YScale = value;
            }
        }

        [DisplayName("Skala pozioma (X)")]
        [TypeConverter(typeof(ScaleConverter))]
        public double SkalaPoziomaX
        {
            get
            {
                return _scalesValue.XScale;
            }

            set
            {
                _scalesValue.XScale = value;
            }
        }
    }

    // Converter to make ProfileScalesValue expandable in PropertyGrid
    public class ProfileScalesValueConverter : ExpandableObjectConverter
    {
        /// <summary>
        /// Summarises both scales in one string, vertical first, keeping only the text after the
        /// last colon of each formatted scale. If the scales format as "1:1000" and "1:500", the
        /// result is "1:1000/500"; a scale that formats as "N/A" contributes "N/A".
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ProfileScalesValue psv)
                {
                    string yScale = ScaleConverterHelper.ToString(psv.SkalaPionowaY).Split(':').Last();
                    string xScale = ScaleConverterHelper.ToString(psv.SkalaPoziomaX).Split(':').Last();
                    return "1:" + yScale + "/" + xScale;
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    /// <summary>
    /// Row for one profile item. Its value is the item's list of chosen objects, and ItemSelector
    /// is attached as its UITypeEditor.
    /// </summary>
    internal class ProfileItemPropertyDescriptor : PropertyDescriptor
    {
        private readonly IProfileItem _item;
        private readonly int _index;
        private readonly ProfileConfiguratorWrapper _wrapper;
        private readonly string _category;

        public ProfileItemPropertyDescriptor(string name, IProfileItem item, string category, int index, ProfileConfiguratorWrapper wrapper)
            : base(name, null)
        {
            this._item = item;
            this._index = index;
            this._wrapper = wrapper;
            this._category = category;
        }

        public override string Category => this._category;

        public override Type ComponentType => typeof(ProfileConfiguratorWrapper);

        public override bool IsReadOnly => true;

        public override Type PropertyType => typeof(ProfileItemListValue);

        /// <summary>
        /// A new collection holding only the editor attribute is returned on every read; the base
        /// attributes are not included.
        /// </summary>
        public override AttributeCollection Attributes => new System.ComponentModel.AttributeCollection(new[] { new EditorAttribute(typeof(DTM.UI.Atrybuty_Wrapper.ItemSelector), typeof(UITypeEditor)) });

        /// <summary>
        /// Wraps the item's stored list, converting the stored value into a list first if needed.
        /// An item that is not a ProfileItem gets an empty list that is not stored anywhere.
        /// </summary>
        public override object GetValue(object component)
        {
            var profileItem = this._item as ProfileItem;
            if (profileItem == null)
            {
                return new ProfileItemListValue(GetOrCreateList(null));
            }

            return new ProfileItemListValue(GetOrCreateList(profileItem));
        }

        /// <summary>
        /// Converts ProfileItem.Item into a List&lt;object&gt; and stores it back on the item, so
        /// later additions through the returned list persist. A null item gets a new list that is
        /// not stored.
        /// </summary>
        internal static List<object> GetOrCreateList(ProfileItem profileItem)
        {
            if (profileItem == null)
            {
                return new List<object>();
            }

            // if already a collection of objects return it (or wrap)
            if (profileItem.Item is List<object> existingList)
            {
                return existingList;
            }

            // Strings are enumerable but are treated as single values, so "AB" becomes ["AB"], not
            // its characters. Other collections, such as arrays, are copied element by element
            // into a new list that replaces them.
            if (profileItem.Item is System.Collections.IEnumerable enumerable && !(profileItem.Item is string))
            {
                var listFromEnum = new List<object>();
                foreach (var element in enumerable)
                {
                    listFromEnum.Add(element);
                }

                profileItem.Item = listFromEnum;
                return listFromEnum;
            }

            // single value -> wrap into a list
            if (profileItem.Item != null)
            {
                var listFromSingle = new List<object> { profileItem.Item };
                profileItem.Item = listFromSingle;
                return listFromSingle;
            }

            var newList = new List<object>();
            profileItem.Item = newList;
            return newList;
        }

        public override void SetValue(object component, object value)
        {
        }

        public override bool CanResetValue(object component) => false;

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component) => false;

        // invoked by the editor UI when user picks an item
        public void InvokeSelect()
        {
            this._wrapper?.RaiseItemSelect(this._index, this.Name, value =>
            {
                if (!(this._item is ProfileItem profileItem))
                {
                    return;
                }

                // Null values and objects already in the list (compared with Equals) are not
                // added, so picking the same object twice keeps one entry.
                var list = GetOrCreateList(profileItem);
                if (value != null && !list.Contains(value))
                {
                    list.Add(value);
                }

                    // The refresh runs even when nothing was added.
                    _wrapper?.RefreshPropertyGrid();
            });
        }
    }

    // Wrapper object for serialized property display
    [TypeConverter(typeof(ProfileItemListValueConverter))]
    public class ProfileItemListValue
    {
        public ProfileItemListValue(List<object> items)
        {
            // A null list is replaced by an empty one, so Items is never null.
            Items = items ?? new List<object>();
        }

        public List<object> Items { get; }

        /// <summary>
        /// Used as the row's text: "Dodaj" when the list is empty, otherwise the count, such as
        /// "Elementów: 3".
        /// </summary>
        public override string ToString()
        {
            return Items.Count == 0 ? "Dodaj" : $"Elementów: {Items.Count}";
        }
    }

    // Converter to make ProfileItemListValue expandable in PropertyGrid
    public class ProfileItemListValueConverter : ExpandableObjectConverter
    {
        public override bool GetPropertiesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        /// <summary>
        /// Creates one sub-row for each element present at this call; each sub-row reads its
        /// element by position from the shared list when it is displayed.
        /// </summary>
        public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var properties = new List<PropertyDescriptor>();

            if (value is ProfileItemListValue listValue && listValue.Items != null)
            {
                for (int i = 0; i < listValue.Items.Count; i++)
                {
                    properties.Add(new ListElementPropertyDescriptor(listValue.Items, i));
                }
            }

            return new PropertyDescriptorCollection(properties.ToArray());
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value is ProfileItemListValue listValue)
                {
                    return listValue.ToString();
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }

    // Property descriptor for individual list elements
    internal class ListElementPropertyDescriptor : PropertyDescriptor
    {
        private readonly List<object> _list;
        private readonly int _index;

        /// <summary>
        /// Row names are 1-based: index 0 becomes "odcinek [1]".
        /// </summary>
        public ListElementPropertyDescriptor(List<object> list, int index)
            : base($"odcinek [{index + 1}]", null)
        {
            _list = list;
            _index = index;
        }

        public override Type ComponentType => typeof(ProfileItemListValue);

        public override Type PropertyType => typeof(string);

        public override bool IsReadOnly => true;

        public override object GetValue(object component)
        {
            // If the list has shrunk since the row was created, the index can be out of range;
            // "(brak)" is shown instead of throwing.
            if (_list == null || _index < 0 || _index >= _list.Count)
            {
                return "(brak)";
            }

            object value = _list[_index];
            if (value == null)
            {
                return "(null)";
            }

            if (value is string s)
            {
                return s;
            }

            // Elements that are not strings are shown through their own ToString.
            return value.ToString();
        }

        public override void SetValue(object component, object value)
        {
            // Read-only
        }

        public override bool CanResetValue(object component)
        {
            return false;
        }

        public override void ResetValue(object component)
        {
        }

        public override bool ShouldSerializeValue(object component)
        {
            return false;
        }
    }
}
