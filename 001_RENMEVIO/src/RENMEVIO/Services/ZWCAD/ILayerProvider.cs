/*
 * Contract for getting a layer table record by name, creating it when absent.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services.ZWCAD
{
    public interface ILayerProvider
    {
        LayerTableRecord GetOrCreate(string layerName);
    }
}
