/*
 * Base for kilometrage commands that collect entities and find the axis they lie along.
 * SelectItems uses the pick set if there is one, and otherwise prompts with a type filter. The
 * by-axis keyword switches the filter to a single polyline and restarts the prompt.
 * EntitiesSelected passes the ids to OnEntitiesSelected. That method treats a single axis as a
 * request to gather the items along it through FindItemsToSelection, and otherwise wraps the ids
 * with CreateSelector. Axis is then found from the resulting ItemsProvider.
 */
using DTM.Model;
using RENMEVIO.Model;
using DTM.Services;
using RENMEVIO.Services;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using System;
using Exception = System.Exception;
using ZWLibrary;

namespace RENMEVIO.Commands
{
	internal abstract class Kilometrage_base_cmd : DTM_Item_base_cmd
	{
		protected System.Action<ObjectIdCollection> EntitiesSelected;
		protected abstract void FindItemsToSelection(ObjectId polyline);
		internal abstract IDTM_ItemsProvider CreateSelector(ObjectIdCollection objs);

		protected override void Evaluate()
		{
			try
			{
				base.Evaluate();
				SelectItems();
			}
			catch (Exception e)
			{
				ZWPrinter.Print(e.Message);
			}
		}
		
		protected virtual void SelectItems()
		{
			PromptSelectionResult psr = doc.Editor.SelectImplied();

			// A pick set skips the prompt completely.
			if (psr.Value != null)
			{
				EntitiesSelected?.Invoke(new ObjectIdCollection(psr.Value.GetObjectIds()));
				return;
			}
			
			while (true)
			{
				try
				{
					// Filter and SelectionOptions are rebuilt on every pass, so the type and
					// single-selection changes made by the keyword handler apply on the retry.
					PromptSelectionResult res = doc.Editor.GetSelection(SelectionOptions, Filter);
					if (res.Status == PromptStatus.OK)
						EntitiesSelected?.Invoke(new ObjectIdCollection(res.Value.GetObjectIds()));
				}
				catch (KWordSelected)
				{
					// The keyword handler throws KWordSelected to stop the running selection, and
					// catching it here restarts the loop with the new settings.
					continue;
				}
				catch (Exception e)
				{
					throw e;
				}

				// Any result other than the keyword, including cancel, ends the loop after one
				// prompt.
				break;
			}
		}

		protected virtual string AllowedType
		{
			get; set;
		}

		protected virtual bool SingleSelection
		{
			get; set;
		}
		

		/// <summary>
		/// Filters by the DXF entity type name in AllowedType, for example INSERT for block
		/// references or POLYLINE after the keyword.
		/// </summary>
		SelectionFilter Filter => new SelectionFilter(new[] { new TypedValue((int)DxfCode.Start, AllowedType) });


		public virtual PromptSelectionOptions SelectionOptions
		{
			get
			{
				PromptSelectionOptions opts = new PromptSelectionOptions();

				opts.Keywords.Add(texts.get("IDS_Kilometrage_Select_ByAxisKWord"));
				string keyWords = opts.Keywords.GetDisplayString(true);
				opts.MessageForAdding = MessageForSelecting + keyWords + ":";
				opts.MessageForRemoval = texts.get("IDS_Kilometrage_Select_PromptForRemoval") + keyWords + ":";
				opts.SingleOnly = SingleSelection;
				opts.KeywordInput += pso_KeywordInput;
				return opts;
			}
		}


		protected virtual string MessageForSelecting => texts.get("IDS_Kilometrage_Select_PromptForAdding");

		protected void pso_KeywordInput(object sender, SelectionTextInputEventArgs e)
		{
			AllowedType = "POLYLINE";
			SingleSelection = true;
			throw new KWordSelected();
		}

		class KWordSelected : Exception
		{
			public KWordSelected()
			{
			}
		}

		protected IDTM_ItemsProvider ItemsProvider
		{
			get; set;
		}
		
		/// <summary>
		/// A new finder is built from ItemsProvider and _tr.Tr on each access, so it uses whatever
		/// transaction is current at that moment.
		/// </summary>
		protected RENMEVIO_Axis Axis => AxisProvider.Item as RENMEVIO_Axis;

		protected IDTM_ItemProvider AxisProvider => new AxisFinder_ByItemsOverlayng(ItemsProvider, _tr.Tr);
		

		protected virtual void OnEntitiesSelected(ObjectIdCollection objs)
		{
			// A single selected entity is checked in a short transaction to see whether it is an
			// axis. If it is, the items along it are gathered instead of the selection itself.
			if (objs.Count == 1)
			{
				_tr.StartTransaction();
				RENMEVIO_Axis axis = RENMEVIO_EntityFactory.Create(objs[0], _tr.Tr) as RENMEVIO_Axis;
				_tr.CommitTransaction();
				if (axis != null)
				{
					FindItemsToSelection(objs[0]);
					
					return;
				}
			}

			ItemsProvider = CreateSelector(objs);
		}

	}
}
