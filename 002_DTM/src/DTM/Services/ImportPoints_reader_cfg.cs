/*
 * Holds the point-import reader settings and a helper that reads a file as a list of lines.
 */
using Library;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DTM.Services
{  
    public class ImportPoints_reader_cfg : Config
    {
        public ImportPoints_reader_cfg()
            :base("ImportPoints_reader_cfg ")
        {

        }
        
        public string DecLimiter
        {
            get
            {
                // DecLimiter is stored in the underlying Config section.
                return AsString("DecLimiter");
            }
            set
            {
                Set("DecLimiter", value);               
            }
        }


        /// <summary>
        /// ColumnSeparator and ColumnsOrder are plain properties kept on the object only, outside
        /// the key/value store.
        /// </summary>
        public string ColumnSeparator { get; set; }

        public  string ColumnsOrder { get; set; }
    }

    public class Cfg_Reader
    {
        public static List<string> Read(string path)
        {
            // A missing file gives an empty list instead of throwing.
            if (!File.Exists(path)) return new List<string>();

            return File.ReadAllLines(path).ToList();       
        }
    }
}
