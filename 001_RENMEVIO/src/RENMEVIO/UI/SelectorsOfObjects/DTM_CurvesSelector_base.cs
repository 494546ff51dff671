/*
 * Base class for prompts that select several curves at once. The constructor wires ObjectsSelected
 * to the virtual OnObjectsSelected and ValidCurveSelected to OnValidCurveSelected. A selection
 * therefore flows from Ask through the filter to the per-object check and then into Selected.
 * Selected is never cleared here: each successful Ask adds to what earlier calls collected, and
 * callers can add their own handlers to ValidCurveSelected.
 */
using DTM.UI;
using Library;
using System;
using RENMEVIO.Model;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace RENMEVIO.UI
{
    public abstract class DTM_CurvesSelector_base : IDTM_Curves_provider
    {
        public abstract string Prompt { get; }
        public abstract ObjectIdCollection Selected { get; set; }

        public Action ValidEntitySelected;
        private Action<SelectionSet> ObjectsSelected;
        public Action<ObjectId> ValidCurveSelected;

        public DTM_CurvesSelector_base()
        {
            // The delegate binds to the most derived override, so a subclass such as
            // DTM_AxisOrEdgeSelector runs its own filtering instead of the base loop.
            ObjectsSelected += new Action<SelectionSet>(OnObjectsSelected);
            ValidCurveSelected += new Action<ObjectId>(OnValidCurveSelected);
        }

        private void OnValidCurveSelected(ObjectId curveId)
        {
            // Created on the first valid curve; until then Selected stays null.
            if (Selected == null)
            {
                Selected = new ObjectIdCollection();
            }

            Selected.Add(curveId);
        }

        public void Ask()
        {
            PromptSelectionResult ir = doc.Editor.GetSelection(selectionOptions, filter);

            // A cancelled prompt leaves Selected as it was.
            if (ir.Status != PromptStatus.OK)
                return;

            ObjectsSelected?.Invoke(ir.Value);
        }

        protected virtual void OnObjectsSelected(SelectionSet selset)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId curveId in selset.GetObjectIds())
                {
                    // Ids that the factory cannot turn into a RENMEVIO_Curve are skipped without
                    // notice.
                    var ent = RENMEVIO_EntityFactory.Create(curveId, tr, OpenMode.ForRead) as RENMEVIO_Curve;

                    if (ent is RENMEVIO_Curve)
                    {
                        ValidCurveSelected?.Invoke(curveId);
                    }
                }

                tr.Commit();
            }
        }


        protected Database db => doc.Database;
        protected Document doc => Core.Application.DocumentManager.MdiActiveDocument;

        protected static ITextProvider texts = new DTM_Texts();

        /// <summary>
        /// Objects on locked layers are refused during selection.
        /// </summary>
        private PromptSelectionOptions selectionOptions
        {
            get
            {
                return new PromptSelectionOptions()
                {
                    MessageForAdding = Prompt,
                    RejectObjectsOnLockedLayers = true
                };
            }
        }

        /// <summary>
        /// Only entities of DXF type POLYLINE whose group 70 value equals 8 pass the selection
        /// filter.
        /// </summary>
        private SelectionFilter filter
        {
            get
            {
                TypedValue[] filterList = new TypedValue[]{
                    new TypedValue((int)DxfCode.Operator, "<AND"),
                    new TypedValue((int)DxfCode.Start, "POLYLINE"),
                    new TypedValue(70, 8),
                    new TypedValue((int)DxfCode.Operator, "AND>")
                };

                return new SelectionFilter(filterList);
            }
        }
    }
}
