/*
 * Hands out one entity given up front, reading its id from that entity on each request.
 */
using DTM.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class FixedEntityProvider : IEntityProvider
    {
        public FixedEntityProvider(Entity e)
        {
            Entity = e;
        }

        public Entity Entity { get; }
        public ObjectId ObjectId => Entity.ObjectId;
    }
}
