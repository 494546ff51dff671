/*
 * Lets the user pick a curve and then pick points again and again, adding each point as a new
 * vertex of that curve. The base class runs the selection, and this class supplies only the curve
 * prompt and the InsertPoint handler on PointSelected.
 */
using System;
using ZWLibrary;
using DTM.Model;
using RENMEVIO.Model;
using DTM.UI;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;


namespace RENMEVIO.Commands
{
	public class CurveAddPoint_cmd : CurveAddRemovePoint_base_cmd
	{
		[CommandMethod("DTM:AddPoint", CommandFlags.UsePickSet)]
		public static void Run()
		{
			CurveAddPoint_cmd c = new CurveAddPoint_cmd();

			if (!c.Initialize()) return;

			c.Evaluate();
			
		}

		protected CurveAddPoint_cmd()
		{
			_CurveSelector = new DTM_CurveSelector(texts.get("IDS_Select_AnyCurveToAddPoint_prompt"));
			_CurveSelector.ValidEntitySelected += SelectPoints;
			PointSelected += InsertPoint;
		}
		
		private void InsertPoint(Point e)
		{
			try
			{
				_tr.StartTransaction();
				// The selected entity is opened for write. If it is not a curve, the cast gives
				// null and nothing is inserted.
				RENMEVIO_Curve c = RENMEVIO_EntityFactory.Create(_CurveSelector.Selected, _tr.Tr, OpenMode.ForWrite) as RENMEVIO_Curve;
				if (c != null) c.InsertVertex(e);
			}
			catch (System.Exception exception)
			{
				ZWPrinter.Print(exception.Message);
			}
			finally
			{
				// Committing in finally ends the transaction whether or not the insert threw.
				_tr.CommitTransaction();
			}


		}
	}
}
