/*
 * Wraps a 3D polyline entity as an axis and keeps its settings in the entity's extended data under
 * the application name. Settings are stored as key=value strings. The config getter parses them
 * into a Config, and the setter rebuilds the whole xdata list from a Config and saves it through
 * the axis transaction. BaseKilometrage goes through that full round trip, so setting it rewrites
 * every stored setting.
 */
using DTM;
using DTM.Model;
using DTM.Services;
using Library;
using System;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;

namespace RENMEVIO.Model
{
    public class RENMEVIO_Axis : RENMEVIO_Curve, IAxis
    {
        public RENMEVIO_Axis(Entity e) : base(e)
        {
        }

        public RENMEVIO_Axis(ObjectId id, Transaction tr, OpenMode mode = OpenMode.ForRead) : base(id, tr, mode)
        { }

        public Polyline3d Axis
        {
            get{ return Curve;}
        }

        public static string LayernamePrefix
        {
            get { return "DTM_Axis_"; }
        }
        public double Length
        {
            get
            {
                return Axis.Length;
            }
        }

        /// <summary>
        /// Konfiguracja na osi jest przechowywana jako xdane.
        /// Każda właściowość jest xdana typu 1000.
        /// Zapis na nazwa_wlasciwosci=wartitem 
        /// </summary>
        private Config config
        {
            get
            {
                Config cf = new Config(RENMEVIO_Application.Name);

                // Each xdata value is split on '=' and only pairs with exactly two parts are kept.
                // For example, "BaseKm=12.5" sets BaseKm to 12.5, while "a=b=c" or a value with no
                // '=' is ignored.
                ResultBuffer rb = ZWLibrary.XData.Get(entity, RENMEVIO_Application.Name);
                foreach (TypedValue item in rb)
                {
                    if (item.Value != null)
                    {
                        string[] px = item.Value.ToString().Split(new char[]{ '=' });
                        if (px.Count() == 2)
                        {
                            cf.Set(px[0], px[1]);
                        }
                    }
                }
                return cf;
            }
            set
            {
                // The list opens with the registered application name entry, and every setting
                // then follows as one ASCII string entry.
                ResultBuffer rb = new ResultBuffer(new TypedValue[]{
                    new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataRegAppName),RENMEVIO_Application.Name)
                });
                foreach (var item in new ConfigToDictionary(value).AsDictionary)
                {
                    string data = item.Key + "=" + item.Value;
                    rb.Add(new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), data));
                }
                ZWLibrary.XData.Save(entity, rb, RENMEVIO_Application.Name, this.tr);
            }
        }

        /// <summary>
        /// Umożliwia ustalenie kilometrażu bazowego osi. W stosunku do niego są liczone inne kilometraże.
        /// </summary>
        public double BaseKilometrage
        {
            get
            {
                if (config == null) return 0.0;
                // 0.0 is passed as the fallback for when the key gives no value.
                return config.AsDouble("BaseKm", 0.0);
            }
            set
            {
                // The current config is read, one key is changed, and the config is written back.
                // Because assigning config replaces all of the stored xdata, starting from the
                // current values is what keeps the other settings.
                Config cf = config;
                cf.Set("BaseKm", value.ToString());
                config = cf;
            }
        }

        public override string ToString ()
        {
            // The label is appended straight after the formatted kilometrage, with no separator.
            return "Oś: "
                 + "Kilometraż bazowy: " + DTM.Services.DoubleToString.ToString(this.BaseKilometrage)
                + Label;
        }

        /// <summary>
        /// The label lives only on this object and, unlike the kilometrage, is never written to
        /// xdata.
        /// </summary>
        public virtual string Label { get; set; }

    }
}
