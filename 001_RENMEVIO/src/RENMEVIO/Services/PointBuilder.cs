/*
 * Stores survey points on block references as extended data and reads them back. The inherited
 * Mark writes the tag, an "Nr=" number string and an "H=" elevation string. Create rebuilds a
 * point from the block's position and those strings. The updaters and the model-space importer
 * rely on Create.
 */
using DTM.Model;
using DTM.Services;
using System;
using ZWLibrary;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.BoundaryRepresentation;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public class PointBuilder : DTM_Item_builder
    {
        public static string TAG = "RENMEVIO_Point";
        internal static bool IsMarked(BlockReference block, Transaction tr)
        {
            // Any data under the application name counts here, whatever tag it carries.
            return XData.Get(block, RENMEVIO_Application.Name) != null;
        }

        internal static DTM.Model.Point? Create(BlockReference block, Transaction tr)
        {
            var rb = XData.Get(block, RENMEVIO_Application.Name);
            if (rb is null) return null;
            var items = rb.GetEnumerator();
            // Coordinates come from the block position, and Nr and H from the data. Keys are
            // matched exactly. "ItemTag=RENMEVIO_Point" splits into two parts but has an unknown
            // key, so it is ignored, and entries without exactly one "=" are skipped.
            var pt = block.Position.ToDTMPoint();
            while (items.MoveNext())
            {
                if (items.Current.TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                {
                    var data = items.Current.Value.ToString();
                    var bits = data.Split('=');
                    if (bits.Length != 2) continue;
                    if (bits[0]=="Nr")
                    {
                        pt.Nr = bits[1];
                    }
                    else if (bits[0]=="H")
                    {
                        pt.H = DoubleToString.FromString(bits[1]);
                    }
                }
            }
            return pt;
        }
        public DTM.Model.Point point { get; set; }
        public PointBuilder(DTM.Model.Point p)
        {
            point = p;
        }
        protected override string ItemTag()
        {
            return TAG;
        }
        protected override ResultBuffer data
        {
            get
            {
                // Appends to the base buffer, so the tag entry comes before Nr and H.
                var rb = base.data;
                rb.Add(new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), "Nr="+point.Nr));
                // H is written with the default ToString and read back in Create through
                // DoubleToString.FromString.
                rb.Add(new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), "H="+point.H.ToString()));
                return rb;
            }
        }
    }
}
