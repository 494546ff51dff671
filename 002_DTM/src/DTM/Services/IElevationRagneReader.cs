using DTM.Model;
using System;

namespace DTM.Services
{
    public interface IKilometrageCalculator
    {
        double GetAt(Point px);

        double StartKm { get; }

        double EndKm { get; }
    }

    public interface IElevationRangeReader
    {
        (double Min,double Max) Range { get; }
    }
}
