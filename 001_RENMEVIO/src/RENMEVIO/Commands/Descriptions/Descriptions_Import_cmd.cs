/*
 * Imports point descriptions from a spreadsheet and draws them at the matching points. Evaluate
 * opens a file dialog, and once the file can be read, DataFileSelected runs Import. Import reads a
 * mapping of group to (point number to content), looks up each number in PointsRepo and builds one
 * entity per match using that group's config. Every created entity goes through ItemCreated, which
 * puts it on a layer for its group and records it. ImportComplete then reports the count.
 * Initialize loads the config file that supplies the header tags and the settings for each group.
 */
using System;
using Exception = System.Exception;
using System.IO;
using System.Windows.Forms;
using Library;
using System.Collections.Generic;
using System.Linq;
using ZWLibrary;
using DTM.Model;
using DTM.Services;
using RENMEVIO.Services;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Commands
{
	public class Descriptions_Import_cmd : Description_Draw_cmd
	{
		[CommandMethod("DTM:ImportDescriptions")]
		public new static void Run()
		{
			Descriptions_Import_cmd c = new Descriptions_Import_cmd();

			if (!c.Initialize()) return;

			c.Evaluate();
		}

		private Descriptions_Import_cmd()
		{
			ItemCreated += SetLayer;
			ItemCreated += AddToCreated;
			DataFileSelected += Import;
			ImportComplete += DisplaySummary;
		}

		private void PrintContent(object sender, EntityEventArgs e)
		{
			ZWPrinter.NewLine();
			ZWPrinter.Print((e.entity as MLeader).MText.Contents);
		}

		protected EventHandler<FileSelectedEventArgs> DataFileSelected;
		protected EventHandler<int> ImportComplete;

		private static Import_Descriptions_Config config { get; set; }

		Configs Configs { get; set; }
		protected override bool Initialize()
		{
			if (!base.Initialize()) return false;
			
			Config_Reader reader = new Config_Reader(configPath, "=");
			Configs = reader.Configs;
			// Uses the section named Config if it exists and the default otherwise, so a config
			// file without that section still yields header tags.
			config = new Import_Descriptions_Config(Configs.Get("Config").FirstOrDefault() ?? Import_Descriptions_Config.Default);

			return true;
		}

		private static string configPath
		{
			get { return RENMEVIO_Application.AppDataPath + "ImportDescriptions.cfg"; }
		}


		private string DescriptionGroupName = "";
		protected override void Evaluate()
		{
			AskForDataFile();
		}

		private void Import(object sender, FileSelectedEventArgs e)
		{
			try
			{
				// Header tags are comma-separated and are not trimmed. For example, "A,B" gives
				// two tags, A and B, while "A, B" gives A and " B".
				var DescriptionByCode = new ExcelDescriptions(e.Path, config.DesctiptionHeaderTag.Split(',').ToList()).CodeToContentMapper;

				// An empty mapping returns before any transaction starts, so no summary appears.
				if (DescriptionByCode.Count == 0) return;

				_tr.StartTransaction();
				
				var pointsRepo = new PointsRepo();

				foreach (var group in DescriptionByCode)
				{
					// Kept in a field because SetLayer, reached through ItemCreated inside
					// CreateDescription, builds the layer name from the current group.
					DescriptionGroupName = group.Key;
					// A group without its own config section falls back to an empty Config.
					Config specificConfig = Configs.Get(DescriptionGroupName).FirstOrDefault() ?? new Config("");
					foreach (var item in group.Value)
					{
						string nr = item.Key;
						string content = item.Value;
						Point? find = pointsRepo.Get(nr);
						// Numbers that have no stored point are skipped without a message.
						if (find.HasValue) 
							CreateDescription(new Description(content, find.Value), specificConfig);
					}
				}
				
				_tr.CommitTransaction();

				// entities holds every entity that AddToCreated recorded during this command, so
				// the count equals the number of descriptions created.
				ImportComplete?.Invoke(null, entities.Count);

			}
			catch (Exception ex)
			{
				ZWPrinter.NewLine();
				ZWPrinter.Print(ex.Message);
				ZWPrinter.NewLine();
				ZWPrinter.Print("Inner: " + ex.InnerException?.Message);
				ZWPrinter.NewLine();
				ZWPrinter.Print("Stack: " + ex.StackTrace);

				if (ex.InnerException != null)
				{
					ZWPrinter.NewLine();
					ZWPrinter.Print("Inner Stack: " + ex.InnerException.StackTrace);
				}

				// The open transaction is disposed without a commit, which discards the entities
				// created so far. The exception is then rethrown after logging.
				_tr.Tr?.Dispose();
				throw;
			}
		}

		List<Entity> entities { get; } = new List<Entity>();

		void AskForDataFile()
		{
			OpenFileDialog ofd = new OpenFileDialog();
				ofd.DefaultExt = ".xlsx";
				ofd.Title = texts.get("IDS_Descriptions_getFile_header");

			if (ofd.ShowDialog() != DialogResult.OK) return;
			
			// Tries a read-only open again and again until it succeeds or the user cancels, so a
			// file locked by another program can be closed and the import continued.
			while (true)
			{
				try
				{
					 File.Open(ofd.FileName, FileMode.Open, FileAccess.Read).Close();
					break;
				}
				catch (Exception)
				{
					if (MessageBox.Show(texts.get("IDS_Descriptions_fileLocked_error"), "", MessageBoxButtons.RetryCancel, MessageBoxIcon.Question) == DialogResult.Cancel) return;
				}
			}

			DataFileSelected?.Invoke(null, new FileSelectedEventArgs(ofd.FileName));
			}

		void CreateDescription(IDescription description, Config cfg)
		{
			DescriptionBuilder creator = new DescriptionBuilder(cfg, _tr.Tr);
			var entity = creator.Create(description);
			Transaction tr = _tr.Tr;

			ItemCreated?.Invoke(this, new EntityEventArgs(entity, ref tr));
		}

		void AddToCreated(object sender, EntityEventArgs e)
		{
			entities.Add(e.entity);
		}

		string layerName => LayernamePrefix + "_" + DescriptionGroupName;
		protected string LayernamePrefix => RENMEVIO_Description.LayernamePrefix;
		void SetLayer(object sender, EntityEventArgs args)
		{
			// The group's layer is created only when the check reports it missing, and later
			// entities in the same group reuse it. For example, prefix P and group G give layer
			// P_G.
			if(!layerName.Has(_tr.Tr)) layerProvider.GetOrCreate(layerName);
			
			args.entity.Layer = layerName;
		}


		void DisplaySummary(object sender, int e)
		{
			// A count of zero shows no message.
			if (e > 0)
			{
				MessageBox.Show(texts.get("IDS_Descriptions_importsummary_message") + e.ToString(), "",
					MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
			}
		}
	}
}
