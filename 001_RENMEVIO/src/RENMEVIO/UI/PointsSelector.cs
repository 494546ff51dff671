/*
 * Keeps the object ids given at construction and, on Select, passes them to
 * ZWLibrary.SelectorByObjectIds to be selected.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    internal class PointsSelector : IPointsSelector
    {
        private ObjectIdCollection Entities;

        internal PointsSelector(ObjectIdCollection entities)
        {
            Entities = entities;
        }

        public void Select()
        {
            ZWLibrary.SelectorByObjectIds.Select(Entities);
        }
    }
}
