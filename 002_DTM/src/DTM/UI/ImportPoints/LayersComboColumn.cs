/*
 * Combo column used for the grid's layer column, sized to fill the remaining width.
 */
using System.Windows.Forms;

namespace DTM.UI.ImportPoints
{
    public class LayersComboColumn : DataGridViewComboBoxColumn
    {
        public static string AsCode = "_jakKod";

        public LayersComboColumn()
        {
            AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
        }
    }
}
