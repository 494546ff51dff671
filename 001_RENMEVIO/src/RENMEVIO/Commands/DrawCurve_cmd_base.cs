/*
 * Shared flow for curve-drawing commands. Each selected point raises SetBasePoint and then
 * AddPointToAxis, so the prompt rubber-bands from the last point while the polyline grows. The
 * first point is only kept. The second creates the 3D polyline starting at the first and appends
 * itself, and ItemCreated lets the builder mark the new entity. SetAxisLayer puts the axis on
 * LayerName and imports that layer from the template drawing when it is missing.
 */
namespace RENMEVIO.Commands
{
    public abstract class DrawCurve_cmd_base : DTM_Item_draw_cmd
    {
        protected abstract string LayerName { get; }

        protected DrawCurve_cmd_base() : base(new RENMEVIO.Services.ZWCAD.ImportFromTemplateLayerProvider(RENMEVIO_Application.TemplatesPath + @"Map\DTM_Map.dwg"))
        {
            // The subscription order matters: the base point is set before the point is added to
            // the axis.
            PointSelected += SetBasePoint;
            PointSelected += AddPointToAxis;
            KWordSelected += OnKWordSelected;
        }

        protected void SetAxisLayer()
        {
            if (Axis is null) return;

            try
            {
                _tr.StartTransaction();

                if (!ZWLibrary.Layers.Has(LayerName, _tr.Tr))
                {
                    (layerProvider as RENMEVIO.Services.ZWCAD.ImportFromTemplateLayerProvider).Tr = _tr.Tr;
                    // If the import returns null, a KeyNotFoundException is raised, printed by the
                    // catch below, and the layer stays unchanged.
                    if (layerProvider.GetOrCreate(LayerName) is null) throw new System.Collections.Generic.KeyNotFoundException(LayerName + " not found on template ");
                }

                (_tr.Tr.GetObject(Axis.ObjectId, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.Entity).Layer = LayerName;
            }
            catch (System.Exception e)
            {
                ZWLibrary.ZWPrinter.Print(System.Environment.NewLine + e.Message);
            }
            finally
            {
                // The commit sits in finally, so the transaction is closed even after a printed
                // error.
                _tr.CommitTransaction();
            }
        }

        protected override void AddPointToAxis(object sender, DTM.Model.Point e)
        {
            if (Axis is null && !_p0.HasValue)
            {
                _p0 = RENMEVIO.Model.PointExtender.ToZWPoint3d(e);
                return;
            }

            _tr.StartTransaction();

            // On the second point the axis is created from _p0 and then e is appended, giving two
            // vertices.
            if (Axis is null) createPolyline(_p0.Value);

            var _axis = new RENMEVIO.Model.RENMEVIO_Axis(Axis.ObjectId, _tr.Tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

            _axis.AppendVertex(e);

            _tr.CommitTransaction();
        }

        protected void createPolyline(ZwSoft.ZwCAD.Geometry.Point3d px)
        {
            Axis = new ZwSoft.ZwCAD.DatabaseServices.Polyline3d
            {
                PolyType = ZwSoft.ZwCAD.DatabaseServices.Poly3dType.SimplePoly,
            };

            // If adding the polyline to the drawing fails, the method returns before the first
            // vertex is appended, and ItemCreated is not raised.
            if (ZWLibrary.ZWDrawer.Add(Axis, _tr.Tr) != ZwSoft.ZwCAD.Runtime.ErrorStatus.OK) return;

            var px0 = new ZwSoft.ZwCAD.DatabaseServices.PolylineVertex3d(px);
            Axis.AppendVertex(px0);
            px0.Dispose();

            // The transaction is copied to a local because the event-args constructor takes it by
            // ref.
            var tr = _tr.Tr;
            ItemCreated?.Invoke(null, new ZWLibrary.EntityEventArgs(Axis, ref tr));
        }
    }
}
