/*
 * Wraps a 3D polyline edge whose kind and drawing config are looked up by its layer, in a
 * configuration loaded from Edges.cfg in the application data folder.
 */
using System.Linq;

using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Colors;

using ZWLibrary;
using Library;

namespace RENMEVIO.Model
{
    public class RENMEVIO_Edge : RENMEVIO_Curve
    {

        /// <summary>
        /// The initializer loads the file for each new wrapper, before the base constructor runs.
        /// </summary>
        DTM.Model.EdgesConfigs edgesConfigs { get; set; } = EdgesConfigs.Load(RENMEVIO_Application.AppDataPath + "Edges.cfg");

        public RENMEVIO_Edge(Entity e) : base(e) { }

        public RENMEVIO_Edge(ObjectId id, Transaction tr, OpenMode mode) : base(id, tr, mode) { }

        public override string ToString()
        {
            return Kind;
        }

        /// <summary>
        /// Getting kind of Edge from configuration by layer.
        /// </summary>
        public string Kind
        {
            get
            {
                // Kind is the Name of the same config that Config returns, and ToString shows it.
                return edgesConfigs.ConfigByLayer(this.entity.Layer).Name;
            }
        }

        /// <summary>
        /// Returning config of Edge ( used in drawing)
        /// </summary>
        public Library.Config Config
        {
            get
            {
                return edgesConfigs.ConfigByLayer(this.entity.Layer);
            }
        }


    }
}
