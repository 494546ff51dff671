/*
 * Creates a two-vertex 3D polyline, marks it as an axis, stores base kilometrage 118380 on it,
 * then reopens it and checks that the value reads back unchanged.
 */
using ZWLibrary;
using ZWTests;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Tests
{
    class t_MarkBaseKm : T_TestCase
    {
        ObjectId axisId;

        public override ZwSoft.ZwCAD.Runtime.ErrorStatus Initialize()
        {
            startTransaction();

            var pl = new Polyline3d();
            pl.SetDatabaseDefaults();
            // The polyline is added to the drawing before vertices are appended, since
            // AppendVertex needs a database-resident polyline.
            ZWDrawer.Add(pl, tr);
            pl.AppendVertex(new PolylineVertex3d(new Point3d(100.0, 50.0, 191.1)));
            pl.AppendVertex(new PolylineVertex3d(new Point3d(130.0, 60.0, 192.3))); 

            axisId = pl.ObjectId;
            var builder = new AxisBuilder();
            // Marking comes before the axis wrapper opens the polyline for write and sets the base
            // value.
            builder.Mark(pl, tr);

            var axis = new RENMEVIO_Axis(pl.ObjectId, tr, OpenMode.ForWrite);
            axis.BaseKilometrage = BaseKm;

            tr.Commit();

            return ZwSoft.ZwCAD.Runtime.ErrorStatus.OK;
        }
        double BaseKm
        {
            get { return 118380; }
        }

        public override void Evaluate()
        {
            startTransaction();
            var axis = new RENMEVIO_Axis(axisId, tr, OpenMode.ForRead);
            var km = axis.BaseKilometrage;
            tr.Commit();
            ZWAssert.Equals(km, BaseKm);
        }

       

    }
}
