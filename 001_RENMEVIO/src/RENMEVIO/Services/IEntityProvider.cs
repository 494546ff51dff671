/*
 * Contract for supplying an entity together with its object id.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public interface IEntityProvider
    {
        Entity Entity { get; }
        ObjectId ObjectId { get; }
    }
}
