/*
 * Pairs a name with an untyped payload and keeps the pairs in an ordered list. Name lookup returns
 * the first match. Update copies the given item's payload into each stored ProfileItem with the
 * same name. Clear empties the payloads but keeps the entries. The first item added serves as
 * Axis.
 */
using DTM.UI;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Model
{
    public class ProfileItem : IProfileItem
    {
        public string Name
        {
            get; set;
        }
        public object Item
        {
            get; set;
        }
        public ProfileItem(string name, object item)
        {
            Name= name;
            Item = item;
        }
        public void ClearItems()
        {
            Item = null;
        }
    }
    public class ProfileItems : IProfileItems, IEnumerable<IProfileItem>
    {
        private readonly List<IProfileItem> _items = new List<IProfileItem>();

        public IReadOnlyList<IProfileItem> Items => _items;

        /// <summary>
        /// No name check is made, so duplicate names can be added; the indexer then returns only
        /// the earliest one.
        /// </summary>
        public void Add(IProfileItem item) => _items.Add(item);
        /// <summary>
        /// Names are compared case-sensitively, and the result is null when no name matches.
        /// </summary>
        public IProfileItem this[string name] => _items.FirstOrDefault(item => item.Name == name);
        public void Update(IProfileItem item)
        {
            if (item == null)
            {
                return;
            }
            foreach (var pItem in _items)
            {
                if (pItem.Name != item.Name)
                {
                    continue;
                }
                // Only stored ProfileItem instances get the new payload; other IProfileItem types
                // with the same name are skipped.
                if (pItem is ProfileItem profileItem)
                {
                    // The argument must be a ProfileItem once a match is found. Otherwise the
                    // as-cast yields null and reading Item throws.
                    profileItem.Item = (item as ProfileItem).Item;
                }
            }
        }
        public void Clear()
        {
            foreach(var item in _items)
            {
                item.ClearItems();
            }
        }
        /// <summary>
        /// Axis is whichever item was added first, or null when the list is empty.
        /// </summary>
        public IProfileItem Axis => _items.Count > 0 ? _items[0] : null;
        public IEnumerator<IProfileItem> GetEnumerator() => _items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    } 
}
