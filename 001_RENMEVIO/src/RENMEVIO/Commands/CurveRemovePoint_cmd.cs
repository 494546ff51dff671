/*
 * Removes vertices from a chosen curve. It reuses the base selection loop and subscribes
 * RemovePoint to PointSelected, so each point picked or entered by number is removed from the
 * selected curve.
 */
using DTM.Model;
using RENMEVIO.Model;
using DTM.UI;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Commands
{
	public class CurveRemovePoint_cmd : CurveAddRemovePoint_base_cmd
	{
		[CommandMethod("DTM:RemovePoint", CommandFlags.UsePickSet)]
		public static void Run()
		{
			CurveRemovePoint_cmd c = new CurveRemovePoint_cmd();

			if (!c.Initialize()) return;

			c.Evaluate();
		}

		protected CurveRemovePoint_cmd()
		{
			_CurveSelector = new DTM_CurveSelector(texts.get("IDS_Select_AnyCurveToRemovePoint_prompt"));
			_CurveSelector.ValidEntitySelected += SelectPoints;
			PointSelected += RemovePoint;
		}

		private void RemovePoint(Point e)
		{
			_tr.StartTransaction();
			// Each removal runs in its own transaction, which the using block disposes after the
			// commit. A selected entity that is not a curve is left unchanged.
			using (_tr.Tr)
			{
				RENMEVIO_Curve c = RENMEVIO_EntityFactory.Create(_CurveSelector.Selected, _tr.Tr, OpenMode.ForWrite) as RENMEVIO_Curve;
				if (c != null) c.RemoveVertex(e);
				_tr.CommitTransaction();
			}
		}
	}
}
