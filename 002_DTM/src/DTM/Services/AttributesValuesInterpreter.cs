/*
 * Fills placeholder tokens in attribute templates with values taken from the profile config and
 * the axis. ReCalcAttributesValues copies each key into a fresh WybraneAtrybuty, with its value
 * run through a fixed series of ordinal string replacements. The private properties below supply
 * the replacement values and are recomputed on each use.
 */
using DTM.Model;

namespace DTM.Services {
    public class AttributesValuesInterpreter {
        public IProfileConfig Config;
        public IAxis Axis;

        public AttributesValuesInterpreter(IProfileConfig config, IAxis ax) {
            Config = config;
            Axis = ax;
        }

        double ScaleX => Config.XFactor;
        double ScaleY => Config.YFactor;

        double   BaseLevel => Config.BaseLevel;

        public virtual WybraneAtrybuty ReCalcAttributesValues(WybraneAtrybuty atrybuty) {
            var res = new WybraneAtrybuty();
            foreach(var atrybut in atrybuty.Atrybuty) {
                var rowDefinition = atrybut.Value;

                rowDefinition=rowDefinition.Replace("@KMLabel", "Odległości [m]");
                rowDefinition=rowDefinition.Replace("@BaseLevel",DoubleToString.ToString(BaseLevel));
                rowDefinition = rowDefinition.Replace("@MinWKm", RENMEVIO.Services.KM_Format.AsString(minEmbankmentKM));
                rowDefinition = rowDefinition.Replace("@MaxWKm", RENMEVIO.Services.KM_Format.AsString(maxEmbankmentKM));
                rowDefinition = rowDefinition.Replace("@MinRKm", RENMEVIO.Services.KM_Format.AsString(minRiverKM));
                rowDefinition = rowDefinition.Replace("@MaxRKm", RENMEVIO.Services.KM_Format.AsString(maxRiverKM));
                rowDefinition = rowDefinition.Replace("@XScaleFactor", xScaleDenominator);
                rowDefinition = rowDefinition.Replace("@YScaleFactor", yScaleDenominator);

                res.Atrybuty.Add(atrybut.Key, rowDefinition);
            }
            return res;
        }

        /// <summary>
        /// Truncates 1/factor to get the scale denominator, so 0.002 gives 500; a factor of 0 gives
        /// "N/A" rather than dividing by zero.
        /// </summary>
        string xScaleDenominator => ScaleX == 0 ? "N/A" : ((int)(1.0 / ScaleX)).ToString();
        string yScaleDenominator => ScaleY == 0 ? "N/A" : ((int)(1.0 / ScaleY)).ToString();
        double minRiverKM => 0.0;
        double maxRiverKM => 0.0;

        /// <summary>
        /// A new ByAxisKilometrage is built on each read, making these the axis base kilometrage
        /// and that value plus the axis length.
        /// </summary>
        double minEmbankmentKM => Axkm.StartKm;
        double maxEmbankmentKM => Axkm.EndKm;

        protected IKilometrageCalculator Axkm => new ByAxisKilometrage(Axis);
    }
}
