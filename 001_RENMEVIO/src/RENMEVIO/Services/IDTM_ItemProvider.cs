/*
 * Contract for anything that supplies a DTM item through a read-only property.
 */
using DTM.Model;

namespace RENMEVIO.Services
{
    public interface IDTM_ItemProvider
    {
        IDTM_Item Item { get; }
    }
}
