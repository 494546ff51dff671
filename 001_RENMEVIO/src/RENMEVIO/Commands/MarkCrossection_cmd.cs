/*
 * Abstract base for commands that draw a cross-section axis. Once the base initialization
 * succeeds, it installs a CrossSectionAxisBuilder. Its layer name comes from the "Layer" key of
 * the "CrossectionAxis" section of Axis.cfg.
 */
using DTM;
using DTM.Model;
using RENMEVIO.Services;
using RENMEVIO.Model;
using DTM.Services;
using Library;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Commands
{
  public abstract class MarkCrossection_cmd : DrawCurve_cmd_base
    {
        public IDescriptionsProvider Descriptions { get; set; } = new OnAxisDescriptions();

        protected MarkCrossection_cmd() : base()
        {
            EditComplete += SetAxisLayer;

        }

        /// <summary>
        /// Removes the last entry from the found points and the axis's final vertex, then appends
        /// the found points to the axis in order. An empty point list leaves the axis unchanged.
        /// </summary>
        protected void AddPointsToAxis(IPoints_Provider foundPoints)
        {
            var points = foundPoints.Points;

            if (points.Count == 0)
                return;

            points.RemoveAt(points.Count - 1);

            var axis = new RENMEVIO_Axis(Axis.ObjectId, _tr.Tr, OpenMode.ForWrite);

            axis.RemoveLastVertex();

            foundPoints.Points.ForEach((p) =>
            {
                axis.AppendVertex(p);
            });
        }

        protected override bool Initialize()
        {
            if (base.Initialize() == false)
                return false;


            builder = new CrossSectionAxisBuilder();
            return true;
        }

        /// <summary>
        /// Loaded when each command instance is constructed, from Axis.cfg in the application data
        /// folder.
        /// </summary>
        AxisConfigs AxisConfigs { get; set; } = AxisConfigs.Load(RENMEVIO_Application.AppDataPath + "Axis.cfg");

        protected virtual Config config => AxisConfigs.Config("CrossectionAxis");

        protected override string LayerName => config.AsString("Layer");

    }
}
