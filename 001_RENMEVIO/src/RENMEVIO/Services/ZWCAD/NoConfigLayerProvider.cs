/*
 * Supplies layers by name directly from the layer helper, with no template or settings involved.
 */
using DTM.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZWLibrary;

namespace RENMEVIO.Services.ZWCAD
{
    public class NoConfigLayerProvider : ILayerProvider
    {
        public LayerTableRecord GetOrCreate(string layerName)
        {
            return Layer.GetOrCreate(layerName);
        }
    }
}
