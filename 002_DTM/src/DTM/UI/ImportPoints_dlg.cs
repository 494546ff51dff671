/*
 * Loads a delimited text file of points, shows its fields in a grid, and lets the user give each
 * column a role (X, Y, Z, number, layer) through combo boxes that float above the grid. Choosing a
 * file reads its lines into Data. A separator is then detected from the first line, and the grid,
 * header combos and attribute combos are rebuilt around it. Header choices drive validation, which
 * enables drawing once the file exists and both X and Y columns are chosen. Drawing turns the grid
 * into points and keeps each point's grid row for later layer and attribute lookups. Separator,
 * size, column order, path and template are kept in the shared memory object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using DTM.UI.ImportPoints;
using DTM.Services;
using Library;

namespace DTM.UI
{
    public class ImportPoints_dlg : Form
    {
        protected ITextProvider texts;
        private ImportPoints_dlg_mem mem;
        private ImportPoints_dlg_cfg dialog_cfg;
        private ImportPoints_reader_cfg reader_cfg;
        protected ImportPoints_draw_cfg drawer_cfg;
		private System.ComponentModel.IContainer components;
		private Button close_btn;
		private Button draw_btn;
		private ComboBox columnsSeparator_list;
		private Label columnsSeparator_label;
		private GroupBox format_group;
		private Label size_edit;
		private GroupBox dataPath_group;
		private Button _file_btn;
		private TextBox dataFilePath_edit;
		private ToolTip ErrorTooltip;
		private NumericUpDown pointSize;
		private GroupBox columns_group;
		private GroupBox data_group;
		private DataGridView data;
		private ComboBox templates_list;
		private Label format_label;
		private GroupBox groupBox1;
		private Label label1;

        public ImportPointsLog log;

		/// <summary>
		/// Raw lines of the loaded file, one entry per line; every grid rebuild splits these again,
		/// and an empty list leaves the grid untouched.
		/// </summary>
		public List<string> Data = new List<string>();
	    /// <summary>
	    /// Combo i sits above grid column i and is disposed and recreated on every rebuild; its
	    /// position in this list is the column index used for layer tracking.
	    /// </summary>
	    protected List<ComboBox> headerComboBoxes = new List<ComboBox>();
	    /// <summary>
	    /// Unlike header combos, these survive rebuilds; only surplus ones beyond the new column
	    /// count are disposed.
	    /// </summary>
	    protected List<ComboBox> attributesComboBoxes = new List<ComboBox>();
        /// <summary>
        /// Grid column chosen as the layer column, or -1 when none; reset on each rebuild.
        /// </summary>
        private int _layerColumn = -1;
        /// <summary>
        /// Grid row index for each imported point, parallel to Points, so entry k locates Points[k]
        /// in the grid.
        /// </summary>
        private List<int> _rows = new List<int>();
        /// <summary>
        /// Path whose contents are now in Data; lets a cancelled file dialog skip reloading.
        /// </summary>
        private string _loadedPath;

        public System.EventHandler<InvalidInputInControlEventArgs> InvalidInput;
        public System.EventHandler<PointsEventArgs> Draw;
        public List<DTM.Model.Point> Points;

        public ImportPoints_dlg(
            ITextProvider txts, 
            ImportPoints_dlg_cfg dlg_config, 
            ImportPoints_reader_cfg r_cfg, 
            ImportPoints_draw_cfg d_cfg, 
            ImportPoints_dlg_mem m, ImportPointsLog l)
        {
            log = l;
            texts = txts;
            dialog_cfg = dlg_config;
            mem = m;
            reader_cfg = r_cfg;
            drawer_cfg = d_cfg;
			InitializeComponent();
			// Load chain: a selected file fires DataLoaded, which detects a separator and fires
			// ColumnsSeparatorSelected, which rebuilds the grid.
			DataFileSelected += OnFileSelected;
			DataLoaded += OnDataLoaded;
			ColumnsSeparatorSelected += OnColumnsSeparatorSelected;
			PointTemplateSelected += UpdateDescriptionAttributes;
			// Each invalid input paints its control and shows the message in a tooltip, in
			// subscription order.
			InvalidInput += SetControlWarningBackground;
			InvalidInput += OnControlValidationMessge; 
			InputValidated += EnableDraw; 
            StartPosition = FormStartPosition.CenterParent;
            // Subscribed through the type rather than an instance, so Dispose removes it to let
            // this form be released.
            DataGridView_Extender.InitLayers += AddDefaultLayers;
            LayerSelected += OnLayerSelected;

            // Stays disabled until IsValid passes and raises InputValidated.
            draw_btn.Enabled = false;
		}

		protected System.EventHandler<FileSelectedEventArgs> DataFileSelected;
		protected System.Action DataLoaded;
		protected System.Action FormatUpdated;
		protected System.Action InputValidated;
        protected System.EventHandler<string> ColumnsSeparatorSelected;
		protected System.EventHandler<string> PointTemplateSelected;
        protected System.EventHandler<int> LayerSelected;
				

		void EnableDraw()
		{
			draw_btn.Enabled = true;
		}

        private void ValidateComboInput(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            // Index 0 is the prompt entry of Headers, so only a real role clears the warning
            // colour; validation then rechecks all combos.
            if( combo.SelectedIndex != 0 )
            {
                combo.BackColor = Color.White;
            }
            IsValid();
        }

        private void CheckIfLayerSelected(object sender, EventArgs e)
        {
            ComboBox combo = (ComboBox)sender;
            // Index 5 is the layer entry of Headers. Choosing it records this combo's column;
            // giving the recorded layer column another role sends -1. Example: column 3 set to
            // layer gives _layerColumn 3, then column 3 set to Z resets it to -1.
            if( combo.SelectedIndex == 5) //"Warstwa"
            {
                LayerSelected?.Invoke(null, headerComboBoxes.IndexOf(combo));
            }
            else if (headerComboBoxes.IndexOf(combo) == _layerColumn)
            {
                LayerSelected?.Invoke(null, -1);
            }
        }

        private void PositionHeaderComboBoxes()
        {
            if (headerComboBoxes == null)
                return;
            // The combos are children of the form, so grid header rectangles are moved into form
            // coordinates through screen space and shifted by the horizontal scroll. Example: grid
            // client left 80 on screen, form client left 0 and a scroll of 30 give xOffset 50. The
            // row sits 24 pixels above the grid's client top.
            Rectangle gridRect = data.RectangleToScreen(data.ClientRectangle);
            Rectangle formRect = RectangleToScreen(this.ClientRectangle);
            int xOffset = gridRect.Left - formRect.Left - data.HorizontalScrollingOffset;
            int yOffset = gridRect.Top - formRect.Top - 24;
            // Expects one combo per grid column; columns scrolled fully out of view report zero
            // width and their combos are hidden, and visible ones are inset one pixel on each
            // side.
            for (int i = 0; i < data.Columns.Count; i++)
            {
                if (data.Columns[i].Visible)
                {
                    Rectangle headerRect = data.GetColumnDisplayRectangle(i, true);
                    if (headerRect.Width > 0)
                    {
                        headerComboBoxes[i].Location = new Point(xOffset + headerRect.Left + 1, yOffset + 1);
                        headerComboBoxes[i].Width = headerRect.Width - 2;
                        headerComboBoxes[i].Visible = true;
                    }
                    else
                    {
                        headerComboBoxes[i].Visible = false;
                    }
                }
            }
        }

        private void HeaderComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            var combo = sender as ComboBox;
            // Tag holds the column index given at creation; the grid column is renamed to the
            // chosen role text.
            int colIndex = (int)combo.Tag;
            string selectedValue = combo.SelectedItem?.ToString();
            data.Columns[colIndex].Name = selectedValue;
        }

        private void OnFileSelected(object sender, FileSelectedEventArgs e)
        {
            // Uses the text box path, not the event's file name, so a typed path is what gets
            // loaded; an empty or missing path leaves Data and the grid as they were.
            if( string.IsNullOrEmpty(DataFilePath))
            {
                return;
            }
            if( ! System.IO.File.Exists(DataFilePath))
            {
                return;
            }
            Data = UserFile.ReadByLines(DataFilePath);
            _loadedPath = DataFilePath;
            DataLoaded?.Invoke();
        }

        private void SetControlWarningBackground(object sender, InvalidInputInControlEventArgs e)
        {
            e.control.BackColor = Color.OrangeRed;
        }

        private void OnControlValidationMessge(object sender, InvalidInputInControlEventArgs e)
        {
            ErrorTooltip.Show(e.Message, e.control);
        }

		private void OnLoad(object sender, EventArgs e)
		{
            // InitValues must come before LoadMem, because restoring the separator index needs the
            // list's items already bound.
            InitValues();
            InitLabels();
			LoadMem();
		}

		protected virtual void InitValues()
		{
            var separators_data_source = new BindingSource();
            separators_data_source.DataSource = dialog_cfg.separators;
            columnsSeparator_list.DataSource = separators_data_source;
		}
		private void InitPointTemplatesList()
		{		
            // Template names are the .dwg files in the templates folder without extension; the
            // remembered template is reselected if it is among them.
            var point_templates = System.IO.Directory.EnumerateFiles(drawer_cfg.TemplatesPath, "*.dwg").Select(
                (path) => System.IO.Path.GetFileNameWithoutExtension(path)).ToList();
            var source = new BindingSource();
            source.RaiseListChangedEvents = false;
            source.DataSource = point_templates;
			this.templates_list.DataSource = source;
            templates_list.SelectedItem = mem.Template;
		}

        private void AddDefaultLayers(object sender, DataGridViewColumnEventArgs e)
		{
           // Seeds each new layer column with layer "0" and the column's code entry.
           var lc = e.Column as LayersComboColumn;
           lc.Items.Add("0");
           lc.Items.Add(LayersComboColumn.AsCode);
		}

		private void InitLabels()
		{
			this.Text = texts.get("IDS_Import_Dialog_Label");
            dataPath_group.Text = texts.get("IDS_Import_DataPathGroup_Label");
            columns_group.Text = texts.get("IDS_Import_ColumnsGroup_Label");
            columnsSeparator_label.Text = texts.get("IDS_Import_ColumnsSeparator_Label");
            data_group.Text = texts.get("IDS_Import_DataGroup_Label");
            format_group.Text = texts.get("IDS_Import_FormatGroup_Label");
            format_label.Text = texts.get("IDS_Import_FormatTemplate_Label");
            size_edit.Text = texts.get("IDS_Import_Size_Label");
            draw_btn.Text = texts.get("IDS_Draw");
            close_btn.Text = texts.get("IDS_Close");
		}

		private void close_btn_Click(object sender, EventArgs e)
		{
            // Size, separator, column order and path are written to memory here; the template is
            // stored when it is chosen.
            SaveMem();
			Close();
		}

		private void draw_btn_Click(object sender, EventArgs e)
		{
            // Validation runs again because the path or header choices may have changed since the
            // button was enabled.
            if( ! IsValid())
            {
                return;
            }

		    // The importer builds points from the grid; its Rows are kept so LayerOf and
		    // AttributeOf can find each point's row.
		    var importer = new ImportPointsFromDataGrid(data);
		    importer.Import();
		    this.Points = importer.Points;
		    _rows = importer.Rows;
			Draw?.Invoke(null, new PointsEventArgs(this.Points));
		}

        string DataFilePath
        {
            get { return dataFilePath_edit.Text; }
        }

        string ColumnSeparator
        {
            get 
            {
                string col_sep_txt = columnsSeparator_list.SelectedItem.ToString();
                // The space keyword is matched against upper-cased text, the tab keyword as is;
                // any other entry is used literally, such as ";".
                if( col_sep_txt.ToUpper() == texts.get("IDS_Space_Kword" ))
                {
                    return " ";
                }
                else if( col_sep_txt == texts.get("IDS_TAB_Kword"))
                {
                    return "\t";
                }
                return col_sep_txt; 
            }
        }

        public bool IsValid()
        {
            bool valid = true;
            try
            {
                // An empty path fails both file checks, so both messages are raised. Missing X or
                // Y fails without a message, and any exception returns false without raising
                // InputValidated.
                if (string.IsNullOrEmpty(dataFilePath_edit.Text))
                {
                    InvalidInput?.Invoke(null, new InvalidInputInControlEventArgs(dataFilePath_edit, texts.get("IDS_EmptyFilePath_Error")));
                    valid = false;
                }
                if (!System.IO.File.Exists(dataFilePath_edit.Text))
                {
                    InvalidInput?.Invoke(null, new InvalidInputInControlEventArgs(dataFilePath_edit, texts.get("IDS_NoExistingFile_Error")));
                    valid = false;
                }
                if (!AtleastXYHeadersSelected)
                {
                    valid = false;
                }
                if (valid)
                {
                    InputValidated?.Invoke();
                }
            }
            catch (Exception)
            {
                return false;
            }
            return valid;
        }

        bool AtleastXYHeadersSelected
        {
            get
            {
                // Compares with the literal "X" and "Y", the untranslated entries of Headers; the
                // same role chosen twice still counts.
                bool x = false;
                bool y = false;
                foreach (var combo in headerComboBoxes)
                {
                    if (combo.SelectedItem?.ToString() == "X")
                    {
                        x = true;
                    }
                    if (combo.SelectedItem?.ToString() == "Y")
                    {
                        y = true;
                    }
                }
                return x && y;
            }
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextBox control = sender as TextBox;
            if (control == null)
            {
                return;
            }
            if (!string.IsNullOrEmpty(control.Text))
            {
                control.BackColor = SystemColors.Window;
            }
        }

        private void LoadMem()
        {
            // Size is restored only when strictly above the minimum, and separator index 0 is
            // never restored. Setting the index fires SelectedValueChanged, which rebuilds the
            // grid once Data holds lines.
            if (mem.size > pointSize.Minimum)
            {
                pointSize.Value = mem.size;
            }
            if (columnsSeparator_list.Items.Count > mem.separatorIndex && mem.separatorIndex > 0)
            {
                columnsSeparator_list.SelectedIndex = mem.separatorIndex;
            }
        }

        protected void SaveMem()
        {
            mem.size = pointSize.Value;
            mem.separatorIndex = columnsSeparator_list.SelectedIndex;
            // Stored as the colon-joined header texts built by selectedColumnsOrder.
            mem.ColumnsOrder = this.selectedColumnsOrder;
            mem.path = this.dataFilePath_edit.Text;
        }

        public ImportPoints_dlg_mem Mem()
        {
            return mem;
        }

        private void _file_btn_Click(object sender, EventArgs e)
        {
            using OpenFileDialog openFileDialog = new OpenFileDialog();
            // Opens in the folder of the last saved path.
            if (!string.IsNullOrEmpty(mem.path))
            {
                openFileDialog.InitialDirectory = System.IO.Path.GetDirectoryName(mem.path);
            }
            openFileDialog.Filter = "Pliki TXT i CSV (*.txt;*.csv)|*.txt;*.csv|" +
                                    "Pliki tekstowe (*.txt)|*.txt|" +
                                    "Pliki CSV (*.csv)|*.csv";
            openFileDialog.FilterIndex = 1;
            // On cancel, nothing happens if the text box still holds the loaded path; otherwise
            // the event still fires and OnFileSelected loads whatever path the text box holds.
            if (openFileDialog.ShowDialog() == DialogResult.OK)
            {
                this.dataFilePath_edit.Text = openFileDialog.FileName;
            }
            else if (DataFilePath == _loadedPath)
            {
                return;
            }
			DataFileSelected?.Invoke(null, new FileSelectedEventArgs(openFileDialog.FileName));
        }

		public virtual ImportPoints_draw_cfg draw_cfg
		{
			get 
			{
				// Copies the chosen template name and point size into drawer_cfg and returns it; a
				// template must be selected, or ToString on a null SelectedItem throws.
				ImportPoints_draw_cfg result = this.drawer_cfg;
				result.Point_Template = this.templates_list.SelectedItem.ToString();
				result.PointSize = (double)this.pointSize.Value;
				return result;
			}
		}

        private void OnLayerSelected(object sender, int e)
        {
            _layerColumn = e;
        }

        protected string LayerOf(DTM.Model.Point point)
        {
            // With no layer column chosen, every point has layer "".
            if (_layerColumn == -1)
            {
                return "";
            }
            // The point must come from the last import so its index in Points maps through _rows
            // to a grid row.
            var index = _rows[this.Points.IndexOf(point)];
            var lcell = data[_layerColumn, index];
            if (lcell == null)
                return "";
            if (lcell.Value == null)
                return "";
            return lcell.Value.ToString();
        }

        protected string AttributeOf(DTM.Model.Point point, int column)
        {            
            // A point not in Points or a negative column yields "" before any grid access.
            var index = this.Points.IndexOf(point);
            if (index < 0 || column < 0)
            {
                return "";
            }
            index = _rows[index];
            if( data[column, index].Value == null )
            {
                return "";
            }
            return data[column, index].Value.ToString();
        }

        void OnColumnSeparatorValueChanged(object sender, EventArgs e)
        {
            // A separator the user picks overrides the detected one and rebuilds the grid.
            reader_cfg.ColumnSeparator = ColumnSeparator;
            DisplayData();
        }

        void OnDataLoaded()
        {
            if (Data.Count == 0)
                return;
            // Only the first line decides the separator, which is then pushed through
            // ColumnsSeparatorSelected to rebuild the grid.
            var sep_detector = new ColumnsSeparatorDetector();
            var separator = sep_detector.Detect(Data[0]);

            ColumnsSeparatorSelected?.Invoke(null, separator);
        }

		private void DisplayData()
		{
			if (Data.Count == 0)
				return;
            // Everything tied to the old columns is cleared first, and _layerColumn is reset
            // before loadColumnsMem can set it again. Attribute combos are created before the
            // template list is bound, so a template selection made there can fill them.
            data.Rows.Clear();
            data.Columns.Clear();
            headerComboBoxes.ForEach(c => { this.Controls.Remove(c); c.Dispose(); });
            headerComboBoxes.Clear();
            _layerColumn = -1;

            createColumns();
            loadColumnsMem();
            createAttibutesCombos();
            InitPointTemplatesList();
			Data.ForEach(s => {
                DisplayDataRow(s);});
		}

		private void createColumns()
		{
			// Column count is that of the widest line, so shorter lines leave trailing cells
			// empty.
			for (int i = NumberOfDataColumns,j=0; j<i; j++)
			{
				CreateColumn(j);
			}
			label1.Text = texts.get("IDS_PointDlg_meaning_label");
		}

		private void CreateColumn(int i)
		{
            // Columns start named by index and are renamed when a role is chosen.
            data.Columns.Add(i.ToString(), i.ToString());
			CreateHeaderCombo(i);
		}

        protected string[] Headers
        {
            get
            {
                // Positions matter elsewhere: 0 is the prompt, 1 to 3 are X, Y and Z, 4 is the
                // number and 5 the layer. Each access builds a new array with fresh text lookups.
                return new string[] { texts.get("IDS_Select_label"),
									"X", "Y", "Z",
									texts.get("IDS_Number_label"),
                                    texts.get("IDS_Layer_label"),
								};
            }
        }

		private void CreateHeaderCombo(int i)
		{
			var combo = new ComboBox();
			combo.Items.AddRange(Headers);
			combo.DropDownStyle = ComboBoxStyle.DropDownList;
            combo.Width = data.Columns[i].Width;
            combo.Tag = i;
            // Only the first Headers.Length columns preselect the prompt; later ones start with no
            // selection. This runs before handlers attach, so it triggers no validation or layer
            // tracking.
            if (i < Headers.Length)
				combo.SelectedIndex = 0;
			combo.SelectedIndexChanged += new EventHandler(HeaderComboBox_SelectedIndexChanged);
            combo.SelectedIndexChanged += new EventHandler(ValidateComboInput);
            combo.SelectedIndexChanged += new EventHandler(CheckIfLayerSelected);
            // combo parented by the form, insted of the grid
            this.Controls.Add(combo);
            // because of this:
            combo.BringToFront();
            // we need to manage its position when the grid view scrolls
            headerComboBoxes.Add(combo);
		}

        private int NumberOfDataColumns
        {
            get
            {
                int result = 0;
                // Runs of separators are collapsed by splitting without empty entries and
                // rejoining, then split again; each character of the separator string acts as a
                // separator. Example with ";": "1;;2;3" becomes "1;2;3", three fields, and the
                // largest count over all lines is returned.
                char[] separator = reader_cfg.ColumnSeparator.ToArray();
                Data.ForEach(s => {
                    s = string.Join(reader_cfg.ColumnSeparator, s.Split(separator, StringSplitOptions.RemoveEmptyEntries));
                    var line = s.Split(separator);
                    if (line.Length > result)
                        result = line.Length;
                });
                return result;
            }
        }

		private void loadColumnsMem()
		{
			// Restores each column's role from text such as "X:Y:Z"; entries past the combo count
			// or not among its items are skipped. Setting SelectedItem fires the combo's handlers,
			// so a restored layer choice sets _layerColumn again.
			var combos_txt = mem.ColumnsOrder.Split(':').ToList();
			for(int i = 0; i < combos_txt.Count && i < headerComboBoxes.Count; i++)
			{
				if( headerComboBoxes[i].Items.Contains(combos_txt[i]) )
					headerComboBoxes[i].SelectedItem = combos_txt[i];
			}
		}

		private string selectedColumnsOrder
		{
			get
			{
                // Example: combos showing X, Y and the prompt give "X:Y:" followed by the prompt
                // text; a combo with no selection adds empty text.
                if (headerComboBoxes.Count == 0)
                {
                    return "";
                }
				string txt = "";
				for(int i = 0; i < headerComboBoxes.Count - 1; i++)
				{
					txt += headerComboBoxes[i].SelectedItem;
					txt += ":";
				}
				txt += headerComboBoxes[headerComboBoxes.Count - 1].SelectedItem;
				return txt;
			}
		}

		private void DisplayDataRow(string s)
		{
            // Collapses separators the same way as NumberOfDataColumns, so each row's fields line
            // up with the counted columns. Header combos are repositioned before each row is
            // added.
            s = string.Join(reader_cfg.ColumnSeparator, s.Split(reader_cfg.ColumnSeparator.ToArray(), StringSplitOptions.RemoveEmptyEntries));
            List<string> line = s.Split(reader_cfg.ColumnSeparator.ToArray()).ToList();
            PositionHeaderComboBoxes();
            int index = data.Rows.Add();
			for(int i = 0; i < line.Count; i++)
			{
				data[i, index].Value = line[i];
			}
		}

        private void createAttibutesCombos()
        {
            // Disposes attribute combos past the new column count, then creates any missing ones.
            // Example: 5 existing and 3 columns dispose indices 4 and 3; 2 existing and 4 columns
            // create 2 and 3.
            for (int i = attributesComboBoxes.Count - 1; i >= NumberOfDataColumns; i--)
            {
                attributesComboBoxes[i].Dispose();
                attributesComboBoxes.RemoveAt(i);
            }
            for (int i = NumberOfDataColumns,
                    j = attributesComboBoxes.Count; j < i; j++)
            {
                createAttibutesCombo(j);
            }
            PositionAttributesComboBoxes();
        }

        private void createAttibutesCombo(int i)
        {
            var combo = new ComboBox();
            combo.DropDownStyle = ComboBoxStyle.DropDownList;
            // Starts empty; items arrive when a template is chosen.
            combo.Width = data.Columns[i].Width;
            combo.Tag = i;
            // combo parented by the form, insted of the grid
            this.Controls.Add(combo);
            // because of this:
            combo.BringToFront();
            // we need to manage its position when the grid view scrolls
            attributesComboBoxes.Add(combo);
        }

        private void PositionAttributesComboBoxes()
        {
            if (attributesComboBoxes == null)
                return;
            Rectangle gridRect = data.RectangleToScreen(data.ClientRectangle);
            Rectangle formRect = RectangleToScreen(this.ClientRectangle);
            int xOffset = gridRect.Left - formRect.Left - data.HorizontalScrollingOffset;
            // Same placement as the header combos, but 67 pixels above the grid's client top.
            int yOffset = gridRect.Top - formRect.Top - 67;
            for (int i = 0; i < data.Columns.Count; i++)
            {
                if (data.Columns[i].Visible)
                {
                    Rectangle headerRect = data.GetColumnDisplayRectangle(i, true);
                    if (headerRect.Width > 0)
                    {
                        attributesComboBoxes[i].Location = new Point(xOffset + headerRect.Left + 1, yOffset + 1);
                        attributesComboBoxes[i].Width = headerRect.Width - 2;
                        attributesComboBoxes[i].Visible = true;
                    }
                    else
                    {
                        attributesComboBoxes[i].Visible = false;
                    }
                }
            }
        }

        void OnColumnsSeparatorSelected(object sender, string txt)
        {
            // Detected separator replaces the reader setting and the grid is rebuilt from Data.
            reader_cfg.ColumnSeparator = txt;
            DisplayData();
        }

        void OnPointTemplateSelected(object sender, EventArgs e)
		{
			// Remembers the template and forwards its name so the attribute combos are refilled
			// for it.
			string txt = (sender as ComboBox).SelectedItem.ToString();
            mem.Template = txt;
			PointTemplateSelected?.Invoke(null, txt);
		}

        void UpdateDescriptionAttributes(object sender, string e)
        {
            var attribs = DescriptionAttributes(e);
            // The missing entry goes first, so index 0 of every attribute combo means no
            // attribute; clearing the items drops any earlier choice.
            attribs.Insert(0, texts.get("IDS_PointDlg_missing"));
            foreach (var combo in attributesComboBoxes)
            {
                combo.Items.Clear();
                combo.Items.AddRange(attribs.ToArray());
            }
        }

        public virtual List<string> DescriptionAttributes(string block)
        {            
            // This default ignores the block name and always offers the same four attributes;
            // overrides may supply a list per template.
            return new List<string> { "Nr", "H", "X", "Y" };
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
                // components is created in InitializeComponent, so a disposing call also removes
                // the layer subscription.
                DataGridView_Extender.InitLayers -= AddDefaultLayers;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Grid has no row or column headers; header and attribute combos are laid over it in code,
        /// and pointSize allows two decimal places.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.close_btn = new System.Windows.Forms.Button();
            this.draw_btn = new System.Windows.Forms.Button();
            this.columnsSeparator_list = new System.Windows.Forms.ComboBox();
            this.columnsSeparator_label = new System.Windows.Forms.Label();
            this.format_group = new System.Windows.Forms.GroupBox();
            this.format_label = new System.Windows.Forms.Label();
            this.templates_list = new System.Windows.Forms.ComboBox();
            this.pointSize = new System.Windows.Forms.NumericUpDown();
            this.size_edit = new System.Windows.Forms.Label();
            this.dataPath_group = new System.Windows.Forms.GroupBox();
            this._file_btn = new System.Windows.Forms.Button();
            this.dataFilePath_edit = new System.Windows.Forms.TextBox();
            this.ErrorTooltip = new System.Windows.Forms.ToolTip(this.components);
            this.columns_group = new System.Windows.Forms.GroupBox();
            this.data_group = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.data = new System.Windows.Forms.DataGridView();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.format_group.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pointSize)).BeginInit();
            this.dataPath_group.SuspendLayout();
            this.columns_group.SuspendLayout();
            this.data_group.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.data)).BeginInit();
            this.SuspendLayout();
            // 
            // close_btn
            // 
            this.close_btn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.close_btn.Location = new System.Drawing.Point(580, 537);
            this.close_btn.Name = "close_btn";
            this.close_btn.Size = new System.Drawing.Size(99, 23);
            this.close_btn.TabIndex = 1;
            this.close_btn.Text = "_zamknij";
            this.close_btn.UseVisualStyleBackColor = true;
            this.close_btn.Click += new System.EventHandler(this.close_btn_Click);
            // 
            // draw_btn
            // 
            this.draw_btn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.draw_btn.Location = new System.Drawing.Point(449, 537);
            this.draw_btn.Name = "draw_btn";
            this.draw_btn.Size = new System.Drawing.Size(101, 23);
            this.draw_btn.TabIndex = 0;
            this.draw_btn.Text = "_rysuj";
            this.draw_btn.UseVisualStyleBackColor = true;
            this.draw_btn.Click += new System.EventHandler(this.draw_btn_Click);
            // 
            // columnsSeparator_list
            // 
            this.columnsSeparator_list.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.columnsSeparator_list.FormattingEnabled = true;
            this.columnsSeparator_list.Location = new System.Drawing.Point(148, 19);
            this.columnsSeparator_list.Name = "columnsSeparator_list";
            this.columnsSeparator_list.Size = new System.Drawing.Size(69, 21);
            this.columnsSeparator_list.TabIndex = 3;
            this.columnsSeparator_list.SelectedValueChanged += new System.EventHandler(this.OnColumnSeparatorValueChanged);
            // 
            // columnsSeparator_label
            // 
            this.columnsSeparator_label.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.columnsSeparator_label.AutoSize = true;
            this.columnsSeparator_label.Location = new System.Drawing.Point(7, 27);
            this.columnsSeparator_label.Name = "columnsSeparator_label";
            this.columnsSeparator_label.Size = new System.Drawing.Size(94, 13);
            this.columnsSeparator_label.TabIndex = 4;
            this.columnsSeparator_label.Text = "_separator kolumn";
            // 
            // format_group
            // 
            this.format_group.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.format_group.Controls.Add(this.format_label);
            this.format_group.Controls.Add(this.templates_list);
            this.format_group.Controls.Add(this.pointSize);
            this.format_group.Controls.Add(this.size_edit);
            this.format_group.Location = new System.Drawing.Point(13, 474);
            this.format_group.Name = "format_group";
            this.format_group.Size = new System.Drawing.Size(676, 52);
            this.format_group.TabIndex = 4;
            this.format_group.TabStop = false;
            this.format_group.Text = "_format";
            // 
            // format_label
            // 
            this.format_label.AutoSize = true;
            this.format_label.Location = new System.Drawing.Point(6, 20);
            this.format_label.Name = "format_label";
            this.format_label.Size = new System.Drawing.Size(53, 13);
            this.format_label.TabIndex = 7;
            this.format_label.Text = "_template";
            // 
            // templates_list
            // 
            this.templates_list.FormattingEnabled = true;
            this.templates_list.Location = new System.Drawing.Point(171, 17);
            this.templates_list.Name = "templates_list";
            this.templates_list.Size = new System.Drawing.Size(149, 21);
            this.templates_list.TabIndex = 0;
            this.templates_list.SelectedValueChanged += new System.EventHandler(this.OnPointTemplateSelected);
            // 
            // pointSize
            // 
            this.pointSize.DecimalPlaces = 2;
            this.pointSize.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.pointSize.Location = new System.Drawing.Point(474, 18);
            this.pointSize.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
            this.pointSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.pointSize.Name = "pointSize";
            this.pointSize.Size = new System.Drawing.Size(135, 20);
            this.pointSize.TabIndex = 4;
            this.pointSize.Value = new decimal(new int[] {
            1,
            0,
            0,
            131072});
            // 
            // size_edit
            // 
            this.size_edit.AutoSize = true;
            this.size_edit.Location = new System.Drawing.Point(346, 21);
            this.size_edit.Name = "size_edit";
            this.size_edit.Size = new System.Drawing.Size(86, 13);
            this.size_edit.TabIndex = 6;
            this.size_edit.Text = "_wielkosc znaku";
            // 
            // dataPath_group
            // 
            this.dataPath_group.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataPath_group.Controls.Add(this._file_btn);
            this.dataPath_group.Controls.Add(this.dataFilePath_edit);
            this.dataPath_group.Location = new System.Drawing.Point(12, 12);
            this.dataPath_group.Name = "dataPath_group";
            this.dataPath_group.Size = new System.Drawing.Size(433, 51);
            this.dataPath_group.TabIndex = 8;
            this.dataPath_group.TabStop = false;
            this.dataPath_group.Text = "_plik danych";
            // 
            // _file_btn
            // 
            this._file_btn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this._file_btn.Location = new System.Drawing.Point(396, 17);
            this._file_btn.Name = "_file_btn";
            this._file_btn.Size = new System.Drawing.Size(31, 23);
            this._file_btn.TabIndex = 6;
            this._file_btn.Text = "...";
            this._file_btn.UseVisualStyleBackColor = true;
            this._file_btn.Click += new System.EventHandler(this._file_btn_Click);
            // 
            // dataFilePath_edit
            // 
            this.dataFilePath_edit.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataFilePath_edit.Location = new System.Drawing.Point(9, 19);
            this.dataFilePath_edit.Name = "dataFilePath_edit";
            this.dataFilePath_edit.Size = new System.Drawing.Size(381, 20);
            this.dataFilePath_edit.TabIndex = 5;
            this.dataFilePath_edit.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // columns_group
            // 
            this.columns_group.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.columns_group.Controls.Add(this.columnsSeparator_list);
            this.columns_group.Controls.Add(this.columnsSeparator_label);
            this.columns_group.Location = new System.Drawing.Point(463, 12);
            this.columns_group.Name = "columns_group";
            this.columns_group.Size = new System.Drawing.Size(225, 51);
            this.columns_group.TabIndex = 9;
            this.columns_group.TabStop = false;
            this.columns_group.Text = "_format danych";
            // 
            // data_group
            // 
            this.data_group.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.data_group.Controls.Add(this.label1);
            this.data_group.Controls.Add(this.data);
            this.data_group.Location = new System.Drawing.Point(13, 111);
            this.data_group.Name = "data_group";
            this.data_group.Size = new System.Drawing.Size(676, 357);
            this.data_group.TabIndex = 10;
            this.data_group.TabStop = false;
            this.data_group.Text = "_zestawienie danych do importu";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 18);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(13, 13);
            this.label1.TabIndex = 12;
            this.label1.Text = "_";
            // 
            // data
            // 
            this.data.AllowDrop = true;
            this.data.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.data.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.data.ColumnHeadersVisible = false;
            this.data.Location = new System.Drawing.Point(67, 38);
            this.data.Name = "data";
            this.data.RowHeadersVisible = false;
            this.data.Size = new System.Drawing.Size(600, 313);
            this.data.TabIndex = 11;
            // 
            // groupBox1
            // 
            this.groupBox1.Location = new System.Drawing.Point(13, 69);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(675, 42);
            this.groupBox1.TabIndex = 11;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Wybierz elementy opisujące punkty";
            // 
            // ImportPoints_dlg
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(700, 572);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.data_group);
            this.Controls.Add(this.columns_group);
            this.Controls.Add(this.dataPath_group);
            this.Controls.Add(this.format_group);
            this.Controls.Add(this.draw_btn);
            this.Controls.Add(this.close_btn);
            this.Name = "ImportPoints_dlg";
            this.Text = "ImportPoints_dlg";
            this.Load += new System.EventHandler(this.OnLoad);
            this.format_group.ResumeLayout(false);
            this.format_group.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pointSize)).EndInit();
            this.dataPath_group.ResumeLayout(false);
            this.dataPath_group.PerformLayout();
            this.columns_group.ResumeLayout(false);
            this.columns_group.PerformLayout();
            this.data_group.ResumeLayout(false);
            this.data_group.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.data)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
