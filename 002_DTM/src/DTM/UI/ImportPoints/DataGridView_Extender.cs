/*
 * Extension methods that set up and fill a point-import grid. InitPointsColumns must run first: it
 * creates the named columns that Display, DisplayDescriptions and FindColumn look up by name. It
 * also attaches three static handlers that together let the layer combo column accept values the
 * user types in. Display adds one row per point, and DisplayDescriptions then writes into those
 * same rows by index, so the two are called in that order.
 */
using DTM.Model;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DTM.UI.ImportPoints
{
    public static class DataGridView_Extender
    {
        public static EventHandler<DataGridViewColumnEventArgs> InitLayers;

        /// <summary>
        /// A second call on the same grid adds another set of columns and subscribes each handler
        /// again. The handlers are static and shared by every grid set up this way.
        /// </summary>
        public static void InitPointsColumns(this DataGridView data)
        {
            data.Columns.Add("Nr", "nr");
            data.Columns.Add("X", "x");
            data.Columns.Add("Y", "y");
            data.Columns.Add("Z", "z");
            data.Columns.Add("Description", "Opis/Kod");

            var layers = new LayersComboColumn();
            layers.HeaderText = "_warstwa";
            layers.Name = "Layer";
            layers.ValueType = typeof(string);

            data.Columns.Add(layers);

            // Typed layer values need all three handlers. The editing combo accepts free text,
            // validation adds that text to the column's items, and a failed commit does not throw.
            data.EditingControlShowing += EditingControlShowing;
            data.DataError += OnDataError;
            data.CellValidating += OnCellValidating;

        }

        private static void EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e)
        {
            if (e.Control is ComboBox comboBox)
            {
                // Switching the combo to DropDown lets the user type a layer that is not yet in
                // the items, and autocomplete suggests matches from the existing items.
                comboBox.DropDownStyle = ComboBoxStyle.DropDown;
                comboBox.AutoCompleteMode = AutoCompleteMode.SuggestAppend;
                comboBox.AutoCompleteSource = AutoCompleteSource.ListItems;
            }
        }

        private static void OnDataError(object sender, DataGridViewDataErrorEventArgs e)
        {
            // Only commit failures that carry an exception are silenced. Errors in other contexts
            // keep the grid's default handling.
            if (e.Exception != null && e.Context == DataGridViewDataErrorContexts.Commit)
            {
                e.ThrowException = false;
            }
        }

        private static void OnCellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            var dgv = sender as DataGridView;
            // The column is taken from CurrentCell, which during validation is the cell being
            // left.
            if (dgv.CurrentCell.OwningColumn is DataGridViewComboBoxColumn comboCol)
            {
                var newValue = e.FormattedValue?.ToString();
                // Example: typing "road" when the items hold only "0" adds "road" to the column's
                // items, so it becomes a choice in every row, and stores it in the cell. Empty or
                // null text is left alone.
                if (!string.IsNullOrEmpty(newValue) && !comboCol.Items.Contains(newValue))
                {
                    comboCol.Items.Add(newValue);
                    dgv.CurrentCell.Value = newValue;
                }
            }
        }

        public static void Display(this DataGridView data, List<Model.Point> points)
        {
            points.ForEach(p =>
            {
                data.Display(p);
            });
        }

        public static void Display(this DataGridView data, Model.Point point)
        {
            var row = data.Rows.Add();
            data["Nr", row].Value = point.Nr;
            data["X", row].Value = point.X;
            data["Y", row].Value = point.Y;
            // The Z column shows the point's H value.
            data["Z", row].Value = point.H;
            // New rows start on layer "0".
            data["Layer", row].Value = "0";
        }

        public static void DisplayDescriptions(this DataGridView data, List<String> Descriptions)
        {
            // Description i goes into row i counting from the top, so the rows must already exist,
            // for example from Display. Rows beyond the list's count keep their current text.
            for (var i = 0; i < Descriptions.Count; ++i)
            {
                data["Description", i].Value = Descriptions[i];
            }
        }

        public static int FindColumn(this DataGridView grid, string v)
        {
            foreach (DataGridViewColumn col in grid.Columns)
            {
                // CompareTo makes a culture-sensitive comparison, not an ordinal one. The first
                // matching column wins, and -1 means no column has that name.
                if (col.Name.CompareTo(v) == 0)
                {
                    return col.Index;
                }
            }
            return -1;
        }
    }
}
