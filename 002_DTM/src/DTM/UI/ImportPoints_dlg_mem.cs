/*
 * Remembers import dialog settings in a Config section named ImportPoints_dlg_mem. Each property
 * reads and writes one key and falls back to a default when that key is absent. Load reads a
 * settings file and wraps its first section, or builds fresh defaults if the file has none. Save
 * writes the wrapped section back to a file.
 */
using System;
using System.Linq;
using Library;

namespace DTM.UI
{
    public class ImportPoints_dlg_mem
    {
        private Config _cfg = new Config("ImportPoints_dlg_mem");

        public Decimal size
        {
            get
            {
                // The 2.5 default applies only to a Config that lacks the key, such as one
                // returned by Load. A new instance from the parameterless constructor stores 1 and
                // so reports 1.
                if (!_cfg.Has("size")) return 2.5M;
                // The value is stored as a double and converted to and from decimal on each read
                // and write.
                return (Decimal)_cfg.AsDouble("size", 0d);
            }
            set { _cfg.Set("size", (double)value); }
        }

        public Int32 formatIndex
        {
            get
            {
                if (!_cfg.Has("formatIndex")) return 0;
                return _cfg.AsInt("formatIndex");
            }
            set { _cfg.Set("formatIndex", value); }
        }

        public Int32 separatorIndex
        {
            get
            {
                if (!_cfg.Has("separatorIndex")) return 0;
                return _cfg.AsInt("separatorIndex");
            }
            set { _cfg.Set("separatorIndex", value); }
        }

        public string path
        {
            get
            {
                if (!_cfg.Has("path")) return "";
                return _cfg.AsString("path");
            }
            set { _cfg.Set("path", value); }
        }

        public String ColumnsOrder
        {
            get
            {
                if (!_cfg.Has("ColumnsOrder")) return "";
                return _cfg.AsString("ColumnsOrder");
            }
            set { _cfg.Set("ColumnsOrder", value); }
        }

        public String Template
        {
            get
            {
                if (!_cfg.Has("Template")) return "";
                return _cfg.AsString("Template");
            }
            set { _cfg.Set("Template", value); }
        }

        /// <summary>
        /// Writes these defaults into the new section so that they get saved. path and Template
        /// stay unset and read back as empty strings.
        /// </summary>
        public ImportPoints_dlg_mem()
        {
            size = 1;
            formatIndex = 0;
            separatorIndex = 0;
            ColumnsOrder = "";
        }

        public ImportPoints_dlg_mem(Config cfg)
        {
            _cfg = cfg;
        }

        public static ImportPoints_dlg_mem Load(String memPath)
        {
            var reader = new Config_Reader(memPath, "=");
            // A null or empty section list falls back to defaults, and any sections after the
            // first are ignored.
            if (reader.Configs != null && reader.Configs.Count > 0)
            {
                return new ImportPoints_dlg_mem(reader.Configs.First());
            }
            else return new ImportPoints_dlg_mem();
        }

        public static void Save(ImportPoints_dlg_mem mem, String path)
        {
            var saver = new Config_Saver(path);
            saver.Save(mem._cfg);
        }
    }
}
