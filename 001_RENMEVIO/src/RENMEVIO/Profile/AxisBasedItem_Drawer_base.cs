/*
 * Gives axis-driven profile drawers their axis coordinates in profile units. AxisCoordinates
 * scales the axis points by XFactor·100 and YFactor·100, and UnifiedAxisCoordinates also shifts
 * them down by the scaled base height. Both are recomputed on each access.
 */
using System;
using System.Collections.Generic;

using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using DTM.Model;
using DTM.Services;
using DTM.Profile;
using ZWLibrary;

using RENMEVIO.Model;
using RENMEVIO.Services;

namespace RENMEVIO.Profile
{
    public abstract class AxisBasedItem_Drawer_base : ProfileItem_Drawer_base
    {
        protected ObjectId Axis { get; set; }

        protected double BaseLevel;

        public AxisBasedItem_Drawer_base(ObjectId ax, BlockTableRecord def, Transaction t, IProfileConfig cfg, 
            double baseLevel, DrawProfileLog log)
            : base(def, t, cfg, log)
        {
            this.Axis = ax;
            BaseLevel = baseLevel;
        }

        /// <summary>
        /// Subclasses choose how positions along the axis turn into kilometrage.
        /// </summary>
        protected abstract IKilometrageCalculator KmCalculator { get; }

        protected List<Point> AxisCoordinates
        {
            get
            {
                List<Point> coords = new CoordinatesOfAxis(Axis, tr, KmCalculator).Points;
                return new CoordinatesScaler( config.XFactor * 100, config.YFactor * 100).Calculate(coords);
            }
        }

        protected List<Point> UnifiedAxisCoordinates
        {
            get
            {
                List<Point> coords = AxisCoordinates;

                var axis = new RENMEVIO_Axis(Axis, tr, OpenMode.ForRead);
                // The first value of the elevation range is used as the base; with base_height 120
                // and YFactor 0.1 the points move down by 1200.
                double base_height = new ElevationWithBase(BaseLevel, axis).Range.Item1;

                return new CoordinatesMover(0, -base_height * config.YFactor * 100).Calculate(coords);
            }
        }
    }

}
