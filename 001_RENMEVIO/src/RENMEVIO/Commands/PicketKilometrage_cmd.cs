/*
 * Exports point kilometrage labels to a text file. The points come either from the selected block
 * references or from every point that lies on a chosen axis. Once ItemsProvider is set, the user
 * picks a save path, and Data computes a label for each point against the resolved axis. Each line
 * holds a point number and its label, sorted by kilometrage value.
 */
using DTM.Model;
using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.UI;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Library;
using Action = System.Action;

namespace RENMEVIO.Commands
{
	
	internal class PicketKilometrage_cmd : Kilometrage_base_cmd
	{
		[CommandMethod("DTM:PicketKm", CommandFlags.UsePickSet)]
		public new static void Run()
		{
			PicketKilometrage_cmd c = new PicketKilometrage_cmd();
			
			if (!c.Initialize()) return;

			c.Evaluate();
		}

		PicketKilometrage_cmd()
		{
			EntitiesSelected += OnEntitiesSelected;
			PointsSelected += AskForFile;
			FileSelected += SaveData;
			// Limits the prompt to block references, and the by-axis keyword switches this to
			// POLYLINE.
			AllowedType = "INSERT";
		}

		protected override void FindItemsToSelection(ObjectId polyline)
		{
			_tr.StartTransaction();
			ObjectIdCollection selectedPoints = new ObjectIdCollection();
			PointsOnAxis axisPoints = new PointsOnAxis(polyline, _tr.Tr);
			Services.Points.AllPoints ap = new Services.Points.AllPoints(_tr.Tr);
			
			// Each point on the axis is matched to its drawing entity, and points without an
			// entity are dropped.
			axisPoints.Items.ForEach(i =>
			{
				var p = ap.Get((Point)i);
				if (p != null) selectedPoints.Add(p.entity.ObjectId);
			});

			ItemsProvider = new SelectedPoints(selectedPoints);
			_tr.CommitTransaction();
		}

		protected override void OnEntitiesSelected(ObjectIdCollection objs)
		{
			base.OnEntitiesSelected(objs);
			
			// No save dialog opens unless the selection step set a provider.
			if(ItemsProvider == null) return;
			
			PointsSelected?.Invoke();
		}

		protected Action PointsSelected;
		void AskForFile()
		{
			var dlg = new SaveFileDialog()
			{
				DefaultExt = ".txt",
				Filter = "Pliki tekstowe (*.txt)|*.txt|Pliki CSV (*.csv)|*.csv|Wszystkie pliki (*.*)|*.*",
				FilterIndex = 1,
				AddExtension = true,
				OverwritePrompt = true,
				RestoreDirectory = true
			};

			if (dlg.ShowDialog() == DialogResult.OK)
			{
				FileSelected?.Invoke(dlg.FileName);
			}
		}

		protected System.Action<string> FileSelected;

		void SaveData(string path)
		{
			var data = Data;
			// Data returns null when computing the labels failed, and then no file is written.
			if (data != null) System.IO.File.WriteAllLines(path, data);
		}

		List<string> Data
		{
			get
			{
				List<string> data = new List<string>();

				try
				{
					_tr.StartTransaction();

					(ItemsProvider as SelectedPoints).Tr = _tr.Tr;

					var axis = Axis;

					var labelsByNr = new Dictionary<string, string>();

					foreach (var item in ItemsProvider.Items)
					{
						switch (item)
						{
							case Point p:
								// Keyed by point number, so if a number appears twice, the last
								// label wins.
								labelsByNr[p.Nr] = new KilometrageLabelAtPoint(axis, p, 1).Text;
								break;
						}
					}

					// Sorting removes + and parses with the invariant culture, so a label such as
					// 1+250.5 sorts as 1250.5. A label that cannot be parsed throws here and makes
					// Data null.
					data = labelsByNr
						.OrderBy(kvp => double.Parse(kvp.Value.Replace("+", ""), System.Globalization.CultureInfo.InvariantCulture))
						.Select(kvp => kvp.Key + " " + kvp.Value)
						.ToList();
				}
				catch (System.Exception e)
				{
					ZWLibrary.ZWPrinter.NewLine();
					ZWLibrary.ZWPrinter.Print(e.Message);
					data = null;
				}
				finally
				{
					// The transaction is committed in every case, including after a failure.
					_tr.CommitTransaction();
				}

				return data;
			}
		}

		internal override IDTM_ItemsProvider CreateSelector(ObjectIdCollection objs) => new SelectedPoints(objs);
	}
}
