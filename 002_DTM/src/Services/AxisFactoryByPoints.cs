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
                result.Points.Add(repo.Get(code).Value);
            });

            return result;
        }
    }
}
