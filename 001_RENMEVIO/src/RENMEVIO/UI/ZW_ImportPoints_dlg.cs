/*
 * Windows Forms point-import dialog that specializes ImportPoints_dlg for this CAD host. It lists
 * the attribute tags of a named point block, first importing the block's template drawing if the
 * drawing lacks it. When Draw fires, it draws the points in a transaction kept in the tr property.
 * Handlers run for each inserted point to set its layer and fill its attributes from the dialog's
 * choices.
 */
using System;
using System.Collections.Generic;
using RENMEVIO.ImportPoints;
using DTM.Services;
using DTM.UI;
using ZwSoft.ZwCAD.Runtime;
using ZwSoft.ZwCAD.DatabaseServices;
using Library;
using ZWLibrary;
using RENMEVIO.Model;
using System.Windows.Forms;
using DTM.UI.ImportPoints;

namespace RENMEVIO.UI
{
    public class ZW_ImportPoints_dlg: ImportPoints_dlg
    {
        public EventHandler<ErrorStatus> ErrorOcured;

        public ZW_ImportPoints_dlg(ITextProvider txts, ImportPoints_dlg_cfg cfg, ImportPoints_reader_cfg reader, ImportPoints_draw_cfg drawer, ImportPoints_dlg_mem m):
            base(txts, cfg, reader, drawer, m, new ImportPointsLog(new ZWLibrary.Logger_Command()))
            {
            Draw += OnDraw;
                ErrorOcured += OnError;
            } 


        /// <summary>
        /// Returns the tags of the block's AttributeDefinitions. The template path is TemplatesPath
        /// + Block + ".dwg" joined as is. The list is empty if the block is absent and cannot be
        /// imported.
        /// </summary>
        public override List<string> DescriptionAttributes(string Block)
        {
			var result = new List<string>();

			Database db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.StartTransaction();
			ObjectId block_id = ObjectId.Null;
			try
            {
                if (ZWLibrary.Blocks.Has(Block) == false)
                {
					var importer = new ZWLibrary.BlockImporter();
					var template = drawer_cfg.TemplatesPath + Block + ".dwg";
					var status = importer.Import(template, db, tr, ref block_id);
                    if(status != ErrorStatus.OK)
                        log.FailedToImportTemplate(template, status);
				}

				if (ZWLibrary.Blocks.ByName(Block, tr) != null)
				{
					foreach (var id in ZWLibrary.Blocks.ByName(Block, tr).GetAttributes(tr))
					{
						var attr = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
						if (attr != null)
							result.Add(attr.Tag);
					}
				}

				tr.Commit();
            }
            finally
            {
                tr.Dispose();
            }
            return result;
		}

        /// <summary>
        /// DescriptionAttributes and OnDraw each replace this. SetAttributes reads it, so
        /// attributes are written in the transaction of the draw in progress.
        /// </summary>
        private Transaction tr { get; set; }

        private void OnDraw(object sender, PointsEventArgs e)
        {
			Database db = HostApplicationServices.WorkingDatabase;
			tr = db.TransactionManager.StartTransaction();
			try
			{
				var drawer = new PointsDrawer(draw_cfg, tr, log);

				drawer.PointInserted += SetLayer;
				drawer.PointInserted += SetAttributes;
				drawer.DrawComplete += ZoomAll;
				drawer.DrawComplete += DisplaySummary;
				drawer.Draw(Points);

				tr.Commit();
			}
			finally
			{
				tr.Dispose();
			}
		}

        private void ZoomAll(object sender, EventArgs e)
        {
            ZWLibrary.Zoom.Extends();
        }

        private void DisplaySummary(object sender, EventArgs e)
        {
            System.Windows.Forms.MessageBox.Show(texts.get("IDS_Points_Import_summary"), "",
                    System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
        }

		/// <summary>
		/// A point with no layer name from LayerOf keeps the layer the drawer gave it. Otherwise,
		/// the named layer is created if it is missing.
		/// </summary>
		private void SetLayer(object sender, PointEventArgs e)
		{
			string layer_name = LayerOf(e.Point);
			if (String.IsNullOrEmpty(layer_name))
				return;

			var layer = ZWLibrary.Layer.GetOrCreate(layer_name);
			e.entity.Layer = layer.Name;
		}

		private void SetAttributes(object sender, PointEventArgs e)
		{
			// Box i sends a point's i-th attribute value to the block attribute tag chosen in it.
			// Boxes with nothing selected or the first entry selected are skipped.
			for (int i = 0; i < attributesComboBoxes.Count; i++)
			{                
				if (attributesComboBoxes[i].SelectedItem == null)
					continue;

				if (attributesComboBoxes[i].SelectedIndex == 0)
					continue;

				string key = attributesComboBoxes[i].SelectedItem.ToString();
				string value = AttributeOf(e.Point, i);

                var ent = e.entity as BlockReference;
                ent.SetAttribute(key, value, tr);
			}
		}

		private void OnError(object sender, ErrorStatus e)
		{
			log.Error(e.ToString());
		}

	}
}
