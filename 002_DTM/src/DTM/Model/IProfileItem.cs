/*
 * Declares named profile items that can clear their content. Also declares a collection of them
 * with name lookup, update, add, bulk clear and an axis item.
 */
using System.Collections.Generic;

namespace DTM.Model
{
    public interface IProfileItem
    {
        string Name
        {
            get; set;
        }
        void ClearItems();
    }
    public interface IProfileItems
    {
        void Add(IProfileItem item);
        void Update(IProfileItem item);
        IReadOnlyList<IProfileItem> Items { get; }
        IProfileItem Axis { get; }
        IProfileItem this[string name] { get; }
        void Clear();
    }
}
