/*
 * Imports survey points from delimited text lines. ImportPoint_Txt feeds each line to a
 * TextToPointParser and keeps the parsed Points, plus parallel lists of layer and description for
 * each of them. The parser holds the split columns of the last line in Def, so Layer and
 * Description must be read right after Encode, before the next line is parsed.
 */
namespace DTM.Services
{
    using DTM.Model;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    public class ImportPoint_Txt : IPoints_Importer,IPoints_Provider, IPointsRepo
    {
        TextToPointParser parser;  

        public ImportPoint_Txt(List<string> data,ImportPoints_reader_cfg cfg)
        {
            Data = data;
            parser = new TextToPointParser(cfg.ColumnSeparator,cfg.ColumnsOrder);
        }

        public List<Point> Points { get; set; } = new List<Point>();

        public string NextPointNumber => "*";

        List<string> Data;

        public List<string> Layers = new List<string>();
        public List<string> Codes = new List<string>();

        /// <summary>
        /// Lines that fail to parse are skipped. Layers and Codes grow only together with Points,
        /// so index i in each list refers to the same imported point. Calling Import again appends
        /// the lines a second time.
        /// </summary>
        public void Import()
        {
            foreach (var item in Data)
            {
                var p = Import(item);
                if (p != null) Points.Add((Point)p);
            }
        }

        private Point? Import(string f)
        {
            var re = parser.Encode(f);

            if (re == null) return null;

            Layers.Add(parser.Layer);
            Codes.Add(parser.Description);

            return re;            
        }

        /// <summary>
        /// Returns the first point whose Nr equals code exactly. The projection to Point? lets
        /// FirstOrDefault return null rather than a default Point when nothing matches.
        /// </summary>
        public Point? Get(string code)=>Points.Where(p => p.Nr == code).Select(p => new Point?(p)).FirstOrDefault(  );
    }

    public class TextToPointParser
    {
        private string ColumnSeparator;
        private string ColumnsOrder;
        private List<string> Def;
        private NumberFormatInfo format = new NumberFormatInfo() { NumberDecimalSeparator = "." };

        public TextToPointParser(string columnsSeparator, string format)
        {
            ColumnSeparator = columnsSeparator;
            ColumnsOrder = format;
        }

        public Point? Encode(string f)
        {
            // Every character of ColumnSeparator acts as a separator, and empty entries are kept.
            // Repeated separators therefore shift the columns after them.
            Def = f.Split(ColumnSeparator.ToArray()).ToList();
            try
            {
                // X and Y are required: a missing column or text that does not parse throws, and
                // the catch turns that into a null result. Z is optional.
                return new Point(x,y,z,Nr);
            }
            catch (Exception)
            {
            }
            return null;
        }

        private string Nr => NIndex >= 0 && NIndex < Def.Count ? Def[NIndex] : "";
        public string Description => DIndex >= 0 && DIndex < Def.Count ? Def[DIndex] : "";
        public string Layer => LIndex >= 0 && LIndex < Def.Count ? Def[LIndex] : "";

        /// <summary>
        /// A letter's character position in ColumnsOrder is its column index. For example, order
        /// "NXYZ" with line "P1 100.5 200.25 12" gives Nr "P1", x 100.5, y 200.25 and z 12. The
        /// order string therefore holds one letter per column and no separators, and a missing
        /// letter yields -1.
        /// </summary>
        private int NIndex => ColumnsOrder.IndexOf("N");
        private int XIndex => ColumnsOrder.IndexOf("X");
        private int YIndex => ColumnsOrder.IndexOf("Y");
        private int ZIndex => ColumnsOrder.IndexOf("Z");
        private int DIndex => ColumnsOrder.IndexOf("D");
        private int LIndex => ColumnsOrder.IndexOf("L");

        /// <summary>
        /// Numbers always use "." as the decimal separator, whatever the current culture.
        /// </summary>
        private double x => double.Parse(Def[XIndex], NumberStyles.Float, format);
        private double y => double.Parse(Def[YIndex], NumberStyles.Float, format);
        private double z => Val(ZIndex);

        /// <summary>
        /// An absent column or text that does not parse gives 0 instead of failing.
        /// </summary>
        private double Val(int position)
        {
            if (position >= Def.Count || position < 0) return 0;

            return double.TryParse(Def[position], NumberStyles.Float, format, out double v) ? v : 0;
        }
    }
}
