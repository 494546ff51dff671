/*
 * Gathers the point import settings. Dialog lists come from ptformat.cfg and
 * ptColumnsSeparators.cfg, and drawing settings come from the first entry of the tab-separated
 * ImportPoints.cfg or else the default. Reader settings are fixed to a space separator, NXYZ
 * column order and a dot decimal mark.
 */
using Library;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Services
{
    public class ImportPoints_dlg_cfg : Config
    {

		public List<string> pointsFormats;
		public List<string> separators;

		public ImportPoints_dlg_cfg():base("ImportPoints_dlg_cfg") { }

	}


	public class ImportPoints_cfg
	{

		public static ImportPoints_cfg Load(string path) { 

			var dlg = new ImportPoints_dlg_cfg();
			// path is joined by plain concatenation, so it needs its trailing directory separator.
			dlg.pointsFormats = Cfg_Reader.Read(path+"ptformat.cfg");
			dlg.separators =Cfg_Reader.Read(path+"ptColumnsSeparators.cfg");
			
			var drawer = new ImportPoints_draw_cfg(new Config_Reader(path + "ImportPoints.cfg","\t").Configs.FirstOrDefault() ?? ImportPoints_draw_cfg.Default);
			var reader = new ImportPoints_reader_cfg();
			reader.ColumnSeparator = " ";
			reader.ColumnsOrder = "NXYZ";
			reader.DecLimiter = ".";

			return new ImportPoints_cfg() { Dialog=dlg,Drawer=drawer,Reader=reader};

			}

		public ImportPoints_dlg_cfg Dialog;
		public ImportPoints_draw_cfg Drawer;
		public ImportPoints_reader_cfg Reader;

	}

}
