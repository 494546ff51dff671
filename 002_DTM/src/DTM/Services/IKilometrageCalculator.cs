/*
 * Declares kilometrage lookup for a point, plus the start and end kilometrage.
 */
using DTM.Model;

namespace DTM.Services
{
    public interface IKilometrageCalculator
    {
        double GetAt(Point px);

        double StartKm { get; }

        double EndKm { get; }
    }
}
