/*
 * Shared flow for commands that add or remove curve vertices. Evaluate runs the derived class's
 * curve selector, and once a valid curve is chosen, SelectPoints keeps prompting for points. A
 * clicked location goes through ZWPointSelected to OsnapToPoint, which snaps it to the nearest
 * stored point. The NU keyword instead asks for a point number, which is looked up in PointsRepo.
 * Both paths end in PointSelected, which derived classes subscribe to. Initialize loads PointsRepo
 * and must run before Evaluate.
 */
using System;
using System.Windows.Forms;
using DTM.Model;
using DTM.UI;
using RENMEVIO.Model;
using Library;
using RENMEVIO.Services;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;

namespace RENMEVIO.Commands
{
	public abstract class CurveAddRemovePoint_base_cmd : DTM_Item_base_cmd
	{
		public EventHandler<Point3d> ZWPointSelected;
		
		public System.Action<Point> PointSelected;
		protected DTM_CurveSelector_base _CurveSelector;
		
		protected CurveAddRemovePoint_base_cmd()
		{
			ZWPointSelected += OsnapToPoint;
			AskForNumber += SelectPointByNumber;
		}

		protected override void Evaluate()
		{
			try
			{
				base.Evaluate();
				_CurveSelector.Ask();
			}
			catch (System.Exception e)
			{
				ZWPrinter.Print(e.Message);
			}
		}

		protected void SelectPoints()
		{
			// Loops until the user cancels or presses Enter, which pxOpts allows through
			// AllowNone. Each OK point is passed on and the prompt repeats, so one curve can take
			// several points.
			while (true)
			{
				PromptPointResult res = doc.Editor.GetPoint(pxOpts);
				// Only the keyword string NU starts number entry. Any other keyword falls through,
				// and the loop prompts again.
				if (res.Status == PromptStatus.Keyword)
					if (res.StringResult == "NU")
						AskForNumber?.Invoke();

				if (res.Status == PromptStatus.Cancel || res.Status == PromptStatus.None) break;

				if (res.Status == PromptStatus.OK) ZWPointSelected?.Invoke(this, res.Value);
			}
		}

		System.Action AskForNumber;
		PromptStringOptions numPtOpts => new PromptStringOptions(texts.get("IDS_AddPoint_prompt"));
		void SelectPointByNumber()
		{
			var res = doc.Editor.GetString(numPtOpts);

			if (res.Status == PromptStatus.OK)
			{
				var point = new PointsRepo().Get(res.StringResult); 
				if (point != null)
					PointSelected?.Invoke((Point)point);
			}
		}

		protected virtual void OsnapToPoint(object sender, Point3d e)
		{
			// Snaps the click to the stored point nearest in plan (2D). If the repository finds
			// none, the click is ignored. Otherwise the matched point number is printed to the
			// command line.
			Point? closest = new PointsRepo().Get2DClosest(PointExtender.ToDTMPoint(e));
			if (closest.HasValue)
			{
				ZWPrinter.Print(closest.Value.Nr);
				PointSelected?.Invoke(closest.Value);
			}
		}

		protected virtual PromptPointOptions pxOpts
		{
			get
			{
				PromptPointOptions ppo = new PromptPointOptions(texts.get("IDS_Draw_Curve_prompt"))
				{
					AllowNone = true,
					UseBasePoint = false,
					AllowArbitraryInput = false,
					AppendKeywordsToMessage = true
				};

				ppo.Keywords.Add(texts.get("IDS_Number_kword"), texts.get("IDS_Number_kword"));

				return ppo;
			}
		}

		protected override bool Initialize()
		{
			if (!base.Initialize()) return false;
			PointsRepo.Initialize();
			return true;
		}
	}
}
