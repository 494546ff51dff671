/*
 * Declares an axis item that supplies points. It has a length, a settable base kilometrage, a
 * nullable closest-point lookup and a distance lookup.
 */
using DTM.Model;


namespace DTM.Model
{
    public interface IAxis: IDTM_Item, IPoints_Provider
    {
        Point? GetClosestPoint(Point px );
        double GetDistAt(Point px);
        double BaseKilometrage
        {
            get; set;
        }
        double Length
        {
            get;
        }
    }
}
