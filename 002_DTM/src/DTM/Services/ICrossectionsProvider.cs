using DTM.Model;

namespace DTM.Services
{
    /// <summary>
    /// Adds no members; it only gives item providers a distinct type.
    /// </summary>
    public interface ICrossectionsProvider : IDTM_ItemsProvider
    {
    }
}
