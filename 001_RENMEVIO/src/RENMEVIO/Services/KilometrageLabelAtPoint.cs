/*
 * Produces text giving the chainage of a fixed point along an axis, multiplied by a view scale
 * factor and formatted by KM_Format. The text is recomputed on every read, and the setter discards
 * any value assigned.
 */
using DTM.Model;
using DTM.Services;

namespace RENMEVIO.Services
{
    class KilometrageLabelAtPoint: TextProvider
    {
        IAxis Axis;
        Point Px;
        double ViewScaleFactor { get; set; }

        public KilometrageLabelAtPoint(IAxis axis, Point px, double viewScale)
        {
            Axis = axis;
            Px = px;
            ViewScaleFactor = viewScale;
        }
        
        public string Text 
        { 
            get {
                // For example, a chainage of 120 with a factor of 2 gives 240 before formatting.
                var km = new ByAxis2DKilometrage(Axis).GetAt(Px) * ViewScaleFactor;
                return KM_Format.AsString(km); 
            }
            set 
            {
            }
        }
    }
}
