/*
 * Declares a read-only pair of minimum and maximum elevation values.
 */
using DTM.Model;
using System;

namespace DTM.Services
{
    public interface IElevationRangeReader
    {
        (double Min,double Max) Range { get; }
    }
}
