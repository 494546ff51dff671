/*
 * Gives the lowest and highest Y among an axis's computed coordinates. Each read builds the axis,
 * a kilometrage calculator on it and the axis coordinates, then takes the minimum and maximum of
 * Y.
 */
using DTM;
using DTM.Services;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using RENMEVIO.Model;

namespace RENMEVIO.Services
{
    class ZWAxisElevationRangeReader : IElevationRangeReader
    {
        ObjectId Axis { get; }
        Transaction Tr { get; }

        public ZWAxisElevationRangeReader(ObjectId ax, Transaction tr)
        {
            Axis = ax;
            Tr = tr;
        }

        public (double Min, double Max) Range
        {
            get
            {
                var pp = new CoordinatesOfAxis(Axis, Tr, KmCalculator).Points;
                // LINQ Min and Max throw when the point list is empty.
                double Min = pp.Min(point => point.Y);
                double Max = pp.Max(point => point.Y);
                return (Min, Max);
            }
        }

        RENMEVIO_Axis axis => new RENMEVIO_Axis(Axis, Tr, OpenMode.ForRead);

        IKilometrageCalculator KmCalculator => new ByAxisKilometrage(axis);
    }
}
