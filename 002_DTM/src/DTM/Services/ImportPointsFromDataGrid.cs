/*
 * Turns the rows of a grid into points by reading the columns headed X, Y, Z and Numer. Import
 * appends each usable point to Points and its grid row index to Rows, so the two lists stay
 * parallel. Neither list is cleared, so a second call adds duplicates.
 */
using DTM.Model;
using DTM.UI.ImportPoints;
using System.Collections.Generic;
using System.Globalization;

namespace DTM.Services
{
    public class ImportPointsFromDataGrid : IPoints_Importer, IPoints_Provider
    {
        System.Windows.Forms.DataGridView data;
        public List<Point> Points { get; set; }= new List<Point>();
        public List<int> Rows { get; } = new List<int>();
        /// <summary>
        /// Only a dot is accepted as the decimal mark, so "12,5" fails to parse.
        /// </summary>
        NumberFormatInfo format = new NumberFormatInfo() { NumberDecimalSeparator = "." };
        public ImportPointsFromDataGrid(System.Windows.Forms.DataGridView data)
        {
            this.data = data;

        }


        public void Import() {

            foreach (System.Windows.Forms.DataGridViewRow row in data.Rows)
            {
                var r = Import(row);
                if (r != null) { Points.Add(r.Value); Rows.Add(row.Index); }
            }
            
        }

        Point? Import(System.Windows.Forms.DataGridViewRow row)
        {
            try
            {
                var srx = ValueOf(row, "X");
                var sry = ValueOf(row, "Y");

                // A row missing X or Y, or with either one unparsable, yields no point; any
                // exception while reading a row also skips it.
                if (srx == null || sry == null) return null;
                if (double.TryParse(srx.ToString(), NumberStyles.Float, format, out var x) == false ||
                    double.TryParse(sry.ToString(), NumberStyles.Float, format, out var y) == false)
                    return null;

                var p = new Point(x,y, z(row), "");

                var nr = ValueOf(row, "Numer");
                if (nr != null) { p.Nr = nr.ToString(); }

                return p;
            }
            catch { return null; }


        }

        object ValueOf(System.Windows.Forms.DataGridViewRow row, string header) {
            var columnIdx = data.FindColumn(header);
            // A grid without the column gives null, which is handled like an empty cell.
            if (columnIdx < 0) { return null; }
            return row.Cells[columnIdx].Value;
        }

        double z(System.Windows.Forms.DataGridViewRow row) {
            var zS = ValueOf(row, "Z");
            // Height defaults to 0 when the Z column or value is missing or unparsable.
            if (zS == null) { return 0; }
            if (double.TryParse(zS.ToString(), NumberStyles.Float, format, out var d) == false){
                return 0;
            }
            return d;
        }

        
    }


}
