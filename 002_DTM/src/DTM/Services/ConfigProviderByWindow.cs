/*
 * A modal WinForms dialog that edits the X and Y scale factors of an IProfileConfig in place. The
 * factors are shown as scale denominators. On Load, labels come from ITextProvider, and both
 * combos are filled from ScalesList.Scales and preselected from the current factors. Selection
 * handlers then write 1/denominator back into Config. Initialize shows the dialog and reports
 * whether it closed with OK.
 */
namespace DTM.Services
{
    using System;
    using System.Windows.Forms;
    using System.Collections.Generic;
    using DTM.Model;
    using Library;
    using System.ComponentModel;

    public class ConfigProviderByWindow : Form, IProfileConfigProvider
    {
        private ITextProvider Texts;

        private IContainer components;
        private ComboBox XScale_combo;
        private Label XScale_label;
        private Label YScale_label;
        private ComboBox YScale_combo;
        private Label TextSize_label;
        private Button OK_button;
        private Button Close_btn;

        public ConfigProviderByWindow(IProfileConfig defaults, ITextProvider txts)
        {
            InitializeComponent();
            Config = defaults;
            Texts = txts;
        }

        public IProfileConfig Config { get; set; }

        /// <summary>
        /// Returns true only when ShowDialog yields OK, which OK_button produces through its
        /// DialogResult. Closing the window any other way returns false, and Config may still hold
        /// factors already changed by selections.
        /// </summary>
        public bool Initialize()
        {
            StartPosition = FormStartPosition.CenterParent;

            if (ShowDialog() == DialogResult.OK)
            {
                return true;
            }
            return false;
        }

        private void Close_btn_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OK_button_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Setting DataSource and SelectedValue during OnLoad raises SelectedValueChanged. The
        /// handlers ignore those events until this flag is set, so only selections made after
        /// loading write into Config.
        /// </summary>
        private bool StateIsLoaded = false;

        private void OnLoad(object sender, EventArgs e)
        {
            InitLabels();
            
            var data = ScalesList.Scales;
            var dane = new List<KeyValuePair<int, string>>();
            // Each entry pairs a scale denominator, from ScaleConverter.ScaleDenominator, as the
            // key with the scale string as the text shown to the user.
            data.ForEach(s => { dane.Add(new KeyValuePair<int, string>(ScaleConverter.ScaleDenominator(s), s)); });

            // Factors are inverted and truncated to denominators. For example, XFactor 0.001 gives
            // 1000, which must equal one of the list keys for the preselection to match.
            var xScale = (int)(1 / Config.XFactor);
            var yScale = (int)(1 / Config.YFactor);

            this.XScale_combo.DisplayMember = "Value";
            this.XScale_combo.ValueMember = "Key";
            // Each combo gets its own list copy, because two ComboBoxes bound to the same list
            // instance share one currency position and would change selection together.
            this.XScale_combo.DataSource = new List<KeyValuePair<int, string>>(dane);
            this.XScale_combo.SelectedValue = xScale;

            this.YScale_combo.DisplayMember = "Value";
            this.YScale_combo.ValueMember = "Key";
            this.YScale_combo.DataSource = new List<KeyValuePair<int, string>>(dane);
            this.YScale_combo.SelectedValue = yScale;

            StateIsLoaded = true;
        }

        private void InitLabels()
        {
            this.Text = Texts.get("IDS_Profile_Config_DialogHeader");
            this.XScale_label.Text = Texts.get("IDS_Profile_Config_XScale_label");
            this.YScale_label.Text = Texts.get("IDS_Profile_Config_YScale_label");
            this.TextSize_label.Text = Texts.get("IDS_Profile_Config_TextSizeScale_label");
            this.OK_button.Text = Texts.get("IDS_Profile_Config_OK_label");
        }

        private void OnXValueSelected(object sender, EventArgs e)
        {
            if (!StateIsLoaded) return;
            var scaled = (int)XScale_combo.SelectedValue;
            // Converts back to a factor. For example, picking denominator 500 stores XFactor
            // 0.002.
            Config.XFactor = 1 / (double)scaled;
        }

        private void OnYValueSelected(object sender, EventArgs e)
        {
            if (!StateIsLoaded) return;
            var scaled = (int)YScale_combo.SelectedValue;
            Config.YFactor = 1 / (double)scaled;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout with the Y row above the X row, wires both SelectedValueChanged
        /// handlers and OnLoad, and creates Close_btn hidden and disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.XScale_combo = new ComboBox();
            this.XScale_label = new Label();
            this.YScale_label = new Label();
            this.YScale_combo = new ComboBox();
            this.TextSize_label = new Label();
            this.OK_button = new Button();
            this.Close_btn = new Button();
            this.SuspendLayout();
            // 
            // XScale_combo
            // 
            this.XScale_combo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.XScale_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.XScale_combo.FormattingEnabled = true;
            this.XScale_combo.Location = new System.Drawing.Point(132, 41);
            this.XScale_combo.Name = "XScale_combo";
            this.XScale_combo.Size = new System.Drawing.Size(165, 21);
            this.XScale_combo.TabIndex = 0;
            this.XScale_combo.SelectedValueChanged += new EventHandler(this.OnXValueSelected);
            // 
            // XScale_label
            // 
            this.XScale_label.AutoSize = true;
            this.XScale_label.Location = new System.Drawing.Point(12, 44);
            this.XScale_label.Name = "XScale_label";
            this.XScale_label.Size = new System.Drawing.Size(45, 13);
            this.XScale_label.TabIndex = 1;
            this.XScale_label.Text = "_skalaX";
            // 
            // YScale_label
            // 
            this.YScale_label.AutoSize = true;
            this.YScale_label.Location = new System.Drawing.Point(12, 15);
            this.YScale_label.Name = "YScale_label";
            this.YScale_label.Size = new System.Drawing.Size(45, 13);
            this.YScale_label.TabIndex = 3;
            this.YScale_label.Text = "_skalaY";
            // 
            // YScale_combo
            // 
            this.YScale_combo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.YScale_combo.DropDownStyle = ComboBoxStyle.DropDownList;
            this.YScale_combo.FormattingEnabled = true;
            this.YScale_combo.Location = new System.Drawing.Point(132, 12);
            this.YScale_combo.Name = "YScale_combo";
            this.YScale_combo.Size = new System.Drawing.Size(165, 21);
            this.YScale_combo.TabIndex = 2;
            this.YScale_combo.SelectedValueChanged += new EventHandler(this.OnYValueSelected);
            // 
            // TextSize_label
            // 
            this.TextSize_label.AutoSize = true;
            this.TextSize_label.Location = new System.Drawing.Point(12, 69);
            this.TextSize_label.Name = "TextSize_label";
            this.TextSize_label.Size = new System.Drawing.Size(87, 13);
            this.TextSize_label.TabIndex = 5;
            this.TextSize_label.Text = "_wielkoscTekstu";
            // 
            // OK_button
            // 
            this.OK_button.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.OK_button.DialogResult = DialogResult.OK;
            this.OK_button.Location = new System.Drawing.Point(222, 102);
            this.OK_button.Name = "OK_button";
            this.OK_button.Size = new System.Drawing.Size(75, 23);
            this.OK_button.TabIndex = 6;
            this.OK_button.Text = "Dalej";
            this.OK_button.UseVisualStyleBackColor = true;
            this.OK_button.Click += new EventHandler(this.OK_button_Click);
            // 
            // Close_btn
            // 
            this.Close_btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.Close_btn.DialogResult = DialogResult.Cancel;
            this.Close_btn.Enabled = false;
            this.Close_btn.Location = new System.Drawing.Point(141, 102);
            this.Close_btn.Name = "Close_btn";
            this.Close_btn.Size = new System.Drawing.Size(75, 23);
            this.Close_btn.TabIndex = 7;
            this.Close_btn.Text = "Anuluj";
            this.Close_btn.UseVisualStyleBackColor = true;
            this.Close_btn.Visible = false;
            this.Close_btn.Click += new EventHandler(this.Close_btn_Click);
            // 
            // ConfigProviderByWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(316, 137);
            this.Controls.Add(this.Close_btn);
            this.Controls.Add(this.OK_button);
            this.Controls.Add(this.TextSize_label);
            this.Controls.Add(this.YScale_label);
            this.Controls.Add(this.YScale_combo);
            this.Controls.Add(this.XScale_label);
            this.Controls.Add(this.XScale_combo);
            this.Name = "ConfigProviderByWindow";
            this.Text = "_ustawienia rysowania profilu";
            this.Load += new EventHandler(this.OnLoad);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
