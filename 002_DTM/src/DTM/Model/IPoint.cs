/*
 * Declares a point with settable X, Y and H coordinates and a number string.
 */
namespace DTM.Model
{
    public interface IPoint
    {
        double X { get; set; }
        double Y { get; set; }
        double H { get; set; }
        string Nr { get; set; }
    }
}
