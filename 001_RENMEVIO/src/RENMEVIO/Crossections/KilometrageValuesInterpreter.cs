/*
 * Fills attribute values before they are written, replacing the @KMValue placeholder with the
 * kilometrage of the point where the profiled axis meets the drawer's crossection axis. The base
 * interpreter computes its values first. The crossection axis is rebuilt from the drawer's Axis id
 * through the transaction, and CrossectionFinder supplies the crossing. When there is no axis or
 * no crossing, the kilometrage is 0.
 */
using DTM.Model;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Profile;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Services;
using Library.Decorable;

namespace RENMEVIO.Crossections
{
    /// <summary>
    /// Rekalkuluje wartości przed zapisem w atrybutach.
    /// </summary>
    public class KilometrageValuesInterpreter : AttributesValuesInterpreter
    {
        private RENMEVIO.Profile.ProfileDrawer Drawer;
        private Transaction Tr;
        public KilometrageValuesInterpreter(RENMEVIO.Profile.ProfileDrawer drawer, IProfileConfig config, DTM.Model.IAxis ax, Transaction tr) : base(config, ax)
        {
            this.Drawer = drawer;
            this.Tr = tr;
        }

        public override WybraneAtrybuty ReCalcAttributesValues(WybraneAtrybuty atrybuty)
        {
            // The scan reads the incoming collection, but the replaced texts are written into the
            // base result r under the same key.
            var r = base.ReCalcAttributesValues(atrybuty);
            foreach (var o in atrybuty.Atrybuty)
            {
                var value = o.Value;
                if (value.Contains("@KMValue"))
                {
                    // The crossing and kilometrage are recomputed for each attribute holding the
                    // placeholder; for example, "KM @KMValue" becomes "KM " followed by
                    // DoubleToString's form of the value.
                    value = value.Replace("@KMValue", DoubleToString.ToString(Kilometrage));
                    r.Set(o.Key, value);
                }
            }
            return r;
        }

        double Kilometrage
        {
            get
            {
                var crossing = Crossing;
                // When there is no crossing, the label shows 0 rather than an empty text.
                if (!crossing.HasValue) { return 0; }
                return this.Axkm.GetAt(crossing.Value);
            }
        }

        Point? Crossing
        {
            get
            {
                
                if (Axis == null) { return null; }
                // Drawer.Axis must refer to a crossection axis; if the factory makes another kind,
                // cx is null and is passed on as null.
                var cx = RENMEVIO_EntityFactory.Create(Drawer.Axis, Tr) as RENMEVIO_CrossectionAxis;
                return new CrossectionFinder(Axis, cx).Crossection;
            }
        }
    }
}
