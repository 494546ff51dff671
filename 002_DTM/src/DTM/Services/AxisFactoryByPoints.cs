/*
 * Builds an axis from a code string such as "1-3,7". PointsEncoder expands the codes, they are
 * looked up in the repository in order, and unknown codes are skipped.
 */
using DTM.Model;

namespace DTM.Services
{
    public class AxisFactoryByPoints
    {
        public static IAxis Create(IPointsRepo repo, string axisCodes)
        {
            var encoder = new PointsEncoder();
            encoder.Encode(axisCodes);

            var result = new Axis();
            encoder.Codes.ForEach(code => {
                var point = repo.Get(code);
                if (point.HasValue) result.Points.Add(point.Value);
            });

            return result;
        }
    }
}
