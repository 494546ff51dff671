/*
 * Multi-curve selector that accepts any RENMEVIO curve except cross-section axes. Each qualifying
 * id goes through ValidCurveSelected, whose base handler appends it to Selected. Ids already in
 * Selected are skipped, so repeated Ask calls build one list without duplicates.
 */
using DTM.UI;
using System.Linq;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace RENMEVIO.UI
{
    public class DTM_AxisOrEdgeSelector : DTM_CurvesSelector_base
    {
        private string _prompt { get; }

        public override ObjectIdCollection Selected { get; set; }

        public DTM_AxisOrEdgeSelector(string prompt)
        {
            _prompt = prompt;
        }

        public override string Prompt { get => _prompt; }




        protected override void OnObjectsSelected(SelectionSet selset)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                foreach (ObjectId curveId in selset.GetObjectIds())
                {
                    var ent = RENMEVIO_EntityFactory.Create(curveId, tr, OpenMode.ForRead) as RENMEVIO_Curve;

                    if (ent != null)
                    {
                        if (!(ent is RENMEVIO_CrossectionAxis))
                        {
                            // True when Selected is still null or lacks this id. The null case is
                            // the first hit, before the base handler creates the collection.
                            if (((Selected != null) && (!Selected.Contains(curveId))) || (Selected == null))
                            {
                                ValidCurveSelected?.Invoke(curveId);
                            }
                        }
                            
                    }
                }

                tr.Commit();
            }
        }
    }
}
