/*
 * Decorable contract for entity wrappers, exposing their entity provider and a settable
 * transaction.
 */
using Library.Decorable;

using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public interface IEntityDecorable : IDecorable
    {
        IEntityProvider entityProvider { get; }
        Transaction Tr { get; set; }
    }
}
