using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace ZWLibrary
{
    // A group of entities handled together.
    public class Entities
    {
        private readonly ObjectIdCollection _ids;

        public Entities(ObjectIdCollection ids) => _ids = ids;

        // moves/rotates/scales every (not erased) entity of the group
        public void TransformBy(Matrix3d m, Transaction tr)
        {
            foreach (ObjectId id in _ids)
            {
                if (id.IsNull || id.IsErased)
                    continue;
                if (tr.GetObject(id, OpenMode.ForWrite) is Entity entity)
                    entity.TransformBy(m);
            }
        }
    }
}
