/*
 * Runs an interactive point-picking loop and turns each answer into events that subclasses
 * subscribe to. Evaluate prompts repeatedly. A picked point raises ZWPointSelected, which is
 * snapped to the closest stored DTM point and re-raised as PointSelected. A keyword raises
 * KWordSelected. Typed numbers pass through PointCodeSelected, are encoded into codes, and each
 * point found raises PointSelected. The axis polyline, the base point and the pending first point
 * _p0 are shared state. Each change to the axis runs in its own transaction on the shared wrapper.
 */
namespace RENMEVIO.Commands
{
    public abstract class DTM_Item_edit_base_cmd : DTM_Item_base_cmd
    {
        /// <summary>
        /// ZWPointSelected carries the raw picked coordinate. PointSelected carries a stored DTM
        /// point, either matched to that coordinate or found by code.
        /// </summary>
        public System.EventHandler<ZwSoft.ZwCAD.Geometry.Point3d> ZWPointSelected;
        public System.EventHandler<DTM.Model.Point> PointSelected;
        public System.Action<string> KWordSelected;
        public System.Action<string> PointCodeSelected;

        /// <summary>
        /// EditWillBegin fires once before the prompt loop. EditComplete fires once after the loop,
        /// and only when an axis exists.
        /// </summary>
        protected System.Action EditComplete, EditWillBegin;
        protected System.Action<ZwSoft.ZwCAD.DatabaseServices.ObjectId> AxisSelected;

        protected ZwSoft.ZwCAD.DatabaseServices.Polyline3d Axis;

        /// <summary>
        /// useBasePoint stays false until a SetBasePoint overload stores lastpoint, so pxOpts reads
        /// lastpoint only after it holds a value.
        /// </summary>
        bool useBasePoint;

        System.Nullable<ZwSoft.ZwCAD.Geometry.Point3d> lastpoint;
        /// <summary>
        /// _p0 holds the first point picked while no axis exists, until a later point arrives.
        /// </summary>
        protected System.Nullable<ZwSoft.ZwCAD.Geometry.Point3d> _p0;

        protected DTM_Item_edit_base_cmd() : base()
        {
            PointCodeSelected += EncodePointNumber;
            ZWPointSelected += OsnapToPoint;
        }

        protected virtual void EncodePointNumber(string text)
        {
            var encoder = new DTM.Services.PointsEncoder();
            encoder.Encode(text);

            var codes = encoder.Codes;
            var provider = newPointSearcher(codes);
            // Every point the provider returns raises PointSelected, in the provider's order. An
            // empty result raises nothing.
            provider.Points.ForEach(p => PointSelected?.Invoke(this, p));
        }

        /// <summary>
        /// This factory is overridable, so subclasses can replace how codes are turned into points.
        /// </summary>
        protected virtual DTM.IPoints_Provider newPointSearcher(System.Collections.Generic.List<string> codes)
        {
            return new RENMEVIO.Model.PointsByCodes(codes);
        }

        void OsnapToPoint(object sender, ZwSoft.ZwCAD.Geometry.Point3d e)
        {
            // The picked coordinate is converted to a DTM point and replaced by the result of
            // Get2DClosest. When that result has no value, PointSelected is not raised.
            var p = new RENMEVIO.Model.PointsRepo().Get2DClosest(RENMEVIO.Model.PointExtender.ToDTMPoint(e));

            if (p.HasValue) PointSelected?.Invoke(this, p.Value);
        }

        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();

                EditWillBegin?.Invoke();

                // AskForPoint reports OK for every status except None and Cancel. Points and
                // keywords therefore keep the loop running, and Enter or Esc ends it.
                while (AskForPoint() == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
                { }

                if (Axis is null) return;

                EditComplete?.Invoke();
            }
            catch (System.Exception e) { ZWLibrary.ZWPrinter.Print(e.Message); }
        }

        protected ZwSoft.ZwCAD.EditorInput.PromptStatus AskForPoint()
        {
            // OSMODE is set to 64 for this prompt only. The user's previous value is restored on
            // both return paths below.
            var osmode = new ZWLibrary.ZWVariable("OSMODE");
            int last = osmode.GetAsInt();
            osmode.Set(64);

            var px = doc.Editor.GetPoint(pxOpts);

            // Enter (allowed through AllowNone) and Esc are both reported as Cancel, which ends
            // the loop in Evaluate.
            if (px.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.None ||
                px.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Cancel)
            {
                osmode.Set(last);

                return ZwSoft.ZwCAD.EditorInput.PromptStatus.Cancel;
            }

            if (px.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK)
            {
                ZWPointSelected?.Invoke(this, px.Value);
            }

            if (px.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.Keyword)
            {
                // The keyword is upper-cased because OnKWordSelected compares it against
                // upper-case lists.
                KWordSelected?.Invoke(px.StringResult.ToUpper());
            }

            osmode.Set(last);

            return ZwSoft.ZwCAD.EditorInput.PromptStatus.OK;
        }

        protected virtual ZwSoft.ZwCAD.EditorInput.PromptPointOptions pxOpts
        {
            get
            {
                // The options are rebuilt on every access, so the base point always reflects the
                // latest SetBasePoint call.
                var px = new ZwSoft.ZwCAD.EditorInput.PromptPointOptions(texts.get("IDS_Draw_Curve_prompt"))
                {
                    AllowNone = true,
                    UseBasePoint = useBasePoint,
                    AllowArbitraryInput = false,
                    AppendKeywordsToMessage = true,
                };

                if (useBasePoint) px.BasePoint = lastpoint.Value;

                px.Keywords.Add(texts.get("IDS_Number_kword"), texts.get("IDS_Number_kword"));
                px.Keywords.Add(texts.get("IDS_Undo_kword"), texts.get("IDS_Undo_kword"));

                return px;
            }
        }

        /// <summary>
        /// Both overloads store the base point and switch base-point mode on. Nothing in this class
        /// switches it off again.
        /// </summary>
        protected void SetBasePoint(object sender, DTM.Model.Point e)
        {
            lastpoint = RENMEVIO.Model.PointExtender.ToZWPoint3d(e);
            useBasePoint = true;
        }

        protected void SetBasePoint(object sender, ZwSoft.ZwCAD.Geometry.Point3d e)
        {
            lastpoint = e;
            useBasePoint = true;
        }

        protected virtual ZwSoft.ZwCAD.EditorInput.PromptEntityOptions axisSelectionOptions => new ZwSoft.ZwCAD.EditorInput.PromptEntityOptions(texts.get("IDS_Draw_Curve_SelectAxis_prompt"));

        /// <summary>
        /// A preselected curve takes priority over prompting. If there is neither a preselected
        /// curve nor an OK pick, _axis stays Null.
        /// </summary>
        protected virtual void AskForAxis()
        {
            ZwSoft.ZwCAD.DatabaseServices.ObjectId _axis = ZwSoft.ZwCAD.DatabaseServices.ObjectId.Null;

            RENMEVIO.UI.IDTM_Curve_provider pre = new RENMEVIO.UI.DTM_CurvePreSelected();
            if (pre.Selected.IsValid) _axis = pre.Selected;
            else
            {
                var px = doc.Editor.GetEntity(axisSelectionOptions);
                if (px.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) _axis = px.ObjectId;
            }

            _tr.StartTransaction();
            // The as cast leaves Axis null when the entity is not a 3D polyline. AxisSelected
            // still fires with the id.
            Axis = _tr.Tr.GetObject(_axis, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite) as ZwSoft.ZwCAD.DatabaseServices.Polyline3d;
            _tr.CommitTransaction();

            AxisSelected?.Invoke(_axis);
        }

        /// <summary>
        /// The first point while no axis exists is only stored in _p0. Later points are appended
        /// only if Axis is set, because this base version never creates an axis.
        /// </summary>
        protected virtual void AddPointToAxis(object sender, DTM.Model.Point e)
        {
            if (Axis is null && !_p0.HasValue)
            {
                _p0 = RENMEVIO.Model.PointExtender.ToZWPoint3d(e);
                return;
            }

            _tr.StartTransaction();

            if (Axis != null)
            {
                var _axis = new RENMEVIO.Model.RENMEVIO_Axis(Axis.ObjectId, _tr.Tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);
                _axis.AppendVertex(e);
            }

            _tr.CommitTransaction();
        }

        protected virtual void OnKWordSelected(string e)
        {
            // Besides the localized keyword, fixed alternatives are accepted. The number keywords
            // are tested first and return early, so undo is checked only for other input.
            var numberKWords = new System.Collections.Generic.List<string> { texts.get("IDS_Number_kword").ToUpper(), "NU", "NUMBER" };
            if (numberKWords.Contains(e)) { AskForNumer(); return; }

            var undoKWords = new System.Collections.Generic.List<string> { texts.get("IDS_Undo_kword").ToUpper(), "CO", "C", "UNDO" };
            if (undoKWords.Contains(e)) Undo();
        }

        protected void AskForNumer()
        {
            var opt = new ZwSoft.ZwCAD.EditorInput.PromptStringOptions(texts.get("IDS_Draw_Curve_InputNumbers_prompt"))
            {
                AllowSpaces = true,
            };

            var res = doc.Editor.GetString(opt);

            // A cancelled or empty prompt raises nothing.
            if (res.Status == ZwSoft.ZwCAD.EditorInput.PromptStatus.OK) PointCodeSelected?.Invoke(res.StringResult);
        }

        /// <summary>
        /// Removes the last vertex and then moves the base point to the new last vertex, both in
        /// one transaction.
        /// </summary>
        protected void Undo()
        {
            _tr.StartTransaction();

            if (Axis != null) RemoveLastVertex();

            ResetBasePoint();

            _tr.CommitTransaction();
        }

        private void RemoveLastVertex()
        {
            var axis = new Model.RENMEVIO_Axis(Axis.ObjectId, _tr.Tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForWrite);

            axis.RemoveLastVertex();
        }

        private void ResetBasePoint()
        {
            // The base point is left unchanged when there is no axis or when the axis has no
            // vertex left.
            if (Axis is null) return;

            var axis = new Model.RENMEVIO_Axis(Axis.ObjectId, _tr.Tr, ZwSoft.ZwCAD.DatabaseServices.OpenMode.ForRead);

            var lastVertexPx = axis.LastVertexPosition;
            if (!lastVertexPx.HasValue) return;

            SetBasePoint(null, lastVertexPx.Value);
        }
    }
}
