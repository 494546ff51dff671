/*
 * Curve editing command that first asks for an axis and then uses each picked point both as the
 * base point and as an axis vertex. When the chosen entity opens as an axis, the point prompt
 * gains a base-kilometrage keyword that runs BaseKmMarker. BaseKmMarker asks for a number that is
 * zero or greater and stores it as the axis's base kilometrage in its own transaction. If it has
 * no axis yet, it asks for one first.
 */
using System.Collections.Generic;

using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.EditorInput;

using DTM.Model;
using DTM.UI;
using Library;
using RENMEVIO.UI;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZWLibrary;

namespace RENMEVIO.Commands
{
  public class Edit_Curve_cmd : DTM_Item_edit_base_cmd
	{
		[CommandMethod("DTM:EditCurve", CommandFlags.UsePickSet)]
		public static void Run()
		{
			Edit_Curve_cmd c = new Edit_Curve_cmd();

			if (!c.Initialize()) return;

			c.Evaluate();
		}
    
		protected Edit_Curve_cmd()
		{
    	EditWillBegin += InitAxis;
			// Both point handlers run for every picked point, in the order they are subscribed:
			// base point first, then the axis vertex.
			PointSelected += SetBasePoint;
			PointSelected += AddPointToAxis;
			KWordSelected += OnKWordSelected;
			AxisSelected += InitBasePoint;
		}

		void InitAxis()
		{
			AskForAxis();
		}

		string startKMKWord => texts.get("IDS_BaseKm_KWord");
		string continueKWord => texts.get("IDS_Continue_KWord");
		protected override PromptPointOptions pxOpts
		{
			get
			{
				PromptPointOptions pPtOptions = base.pxOpts;
				
				_tr.StartTransaction();

				// The entity is opened only to test its type. The keyword is added when it opens
				// as an axis, and the transaction is committed before the options are returned.
				RENMEVIO_Entity axis = RENMEVIO_EntityFactory.Create(Axis.ObjectId, _tr.Tr, OpenMode.ForRead);

				if (axis is RENMEVIO_Axis) pPtOptions.Keywords.Add(startKMKWord, startKMKWord);
				
				_tr.CommitTransaction();

				return pPtOptions;
			}
		}

		protected override void OnKWordSelected(string e)
		{
			base.OnKWordSelected(e);

			// Matches the upper-cased localized keyword and also the literal KI, so either one
			// starts the base-kilometrage prompt.
			List<string> kWords = new List<string>() { startKMKWord.ToUpper(), "KI" };
			if (kWords.Contains(e)) AskForBaseKm();
		}
		
		
		void AskForBaseKm()
		{
			BaseKmMarker marker = new BaseKmMarker(Axis, texts);
			marker.Evaluate();
			
			// Takes the axis picked inside the marker only when this command had none, so an
			// existing axis is never replaced.
			if (Axis == null) if (marker != null) Axis = marker.Axis;
		}

		void InitBasePoint(ObjectId obj)
		{
			// Sets the initial base point to the axis end point.
			SetBasePoint(null, Axis.EndPoint);
		}
	}

	/// <summary>
	/// Asks for a base kilometrage and writes it to an axis. It can start without an axis, and then
	/// asks for one when the value arrives.
	/// </summary>
	public class BaseKmMarker
	{
		public Polyline3d Axis { get; set; }
		protected ITextProvider Texts { get; }
		public BaseKmMarker(Polyline3d axis, ITextProvider texts)
		{
			Texts = texts;
			Axis = axis;
			BaseKmSelected += MarkBaseKm;
		}

		protected System.Action<double> BaseKmSelected;

		protected void startTransaction()
		{
			_tr = doc.TransactionManager.StartTransaction();
		}

		protected void commitTransaction()
		{
			_tr.Commit();
		}

		protected Transaction _tr;
		protected Document doc => ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
		private void MarkBaseKm(double e)
		{
			// If no axis was given, the user is asked now. Cancelling that prompt leaves Axis
			// null, and nothing is written.
			if(Axis == null) AskForAxis();

			if (Axis == null) return;

			startTransaction();
			using (_tr)
			{
				RENMEVIO_Axis zw_Axis = new RENMEVIO_Axis(Axis.ObjectId, _tr, OpenMode.ForWrite);
				zw_Axis.BaseKilometrage = e;
				commitTransaction();
			}
		}


		internal void Evaluate()
		{
			PromptDoubleResult pdr = doc.Editor.GetDouble(baseKmOptions);

			// Cancel or Enter, which AllowNone permits, leaves the axis unchanged. Zero is
			// accepted, and the prompt refuses negative values.
			if (pdr.Status != PromptStatus.OK) return;

			BaseKmSelected?.Invoke(pdr.Value);
		}

		PromptDoubleOptions baseKmOptions
		{
			get
			{
				return new PromptDoubleOptions(Texts.get("IDS_DrawAxis_BaseKm_promp"))
				{
					AllowNegative = false,
					UseDefaultValue = false,
					AllowZero = true,
					AllowNone = true
				};
			}
		}
		
		protected virtual void AskForAxis()
		{
			PromptEntityResult res = doc.Editor.GetEntity(axisSelectionOptions);
			if (res.Status == PromptStatus.OK)
			{
				startTransaction();
				using (_tr)
				{
					// Picking any entity that is not a 3D polyline sets Axis to null.
					Axis = _tr.GetObject(res.ObjectId, OpenMode.ForWrite) as Polyline3d;
					commitTransaction();
				}
			}
		}

		protected virtual PromptEntityOptions axisSelectionOptions => new PromptEntityOptions(Texts.get("IDS_Draw_Curve_SelectAxis_prompt"));
	}
}
