/*
 * Item builder for axes: it gives the base builder the tag "RENMEVIO_Axis" through ItemTag.
 */
using DTM;
using DTM.Model;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    public class AxisBuilder : DTM_Item_builder
    {
        protected override string ItemTag()
        {
            // TAG is a static field, not a constant, so this returns whatever it holds at the time
            // of the call.
            return TAG;
        }



        public AxisBuilder()
        { }


        public static string TAG = "RENMEVIO_Axis";

    }
}
