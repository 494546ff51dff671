/*
 * Modal dialog that lets the user pick one string from a fixed list and exposes the choice in
 * Selected once the dialog closes with OK. The combo is list-only, so the user cannot type other
 * values. defaultValue is preselected when it is given.
 */
using Library;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace DTM.UI.KWordSelector
{
    public class KWordSelectorByDlg : Form
    {
        private List<String> texts;
        private ITextProvider txts;
        private string defaultValue;
        public String Selected;

        private IContainer components;
        private ComboBox Values;
        private Button OK;

        public KWordSelectorByDlg(ITextProvider txts, String header, List<String> values, string defaultValue)
        {
            this.txts = txts;
            this.texts = values;
            this.defaultValue = defaultValue;
            // The controls must exist before the options and labels are filled, so
            // InitializeComponent runs first.
            InitializeComponent();
            InitializeOptions();
            InitLabels();
            Text = header;
            StartPosition = FormStartPosition.CenterParent;
        }

        private void InitLabels()
        {
            OK.Text = txts.get("IDS_KWordSelector_OK_label");
        }

        private void InitializeOptions()
        {
            texts.ForEach(t =>
           {
               Values.Items.Add(t);
           });
            if (!string.IsNullOrEmpty(this.defaultValue))
                Values.SelectedItem = this.defaultValue;
        }

        private void btnNext_Click(object sender, EventArgs e)
        {
            // Without a selection the warning is shown and the dialog stays open, so Selected is
            // set only when the dialog closes with OK.
            if (Values.SelectedItem != null)
            {
                Selected = Values.SelectedItem.ToString();
                DialogResult = DialogResult.OK;
                Close();
            }
            else
            {
                MessageBox.Show(txts.get("IDS_KWordSelector_NoSelection_prompt"), txts.get("IDS_Error"),
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            Values = new ComboBox();
            OK = new Button();
            SuspendLayout();

            Values.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Values.DropDownStyle = ComboBoxStyle.DropDownList;
            Values.FormattingEnabled = true;
            Values.Location = new System.Drawing.Point(12, 12);
            Values.Name = "Values";
            Values.Size = new System.Drawing.Size(177, 21);
            Values.TabIndex = 0;

            OK.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            OK.Location = new System.Drawing.Point(114, 39);
            OK.Name = "OK";
            OK.Size = new System.Drawing.Size(75, 23);
            OK.TabIndex = 1;
            OK.Text = "_ok";
            OK.UseVisualStyleBackColor = true;
            OK.Click += btnNext_Click;

            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(200, 75);
            Controls.Add(OK);
            Controls.Add(Values);
            Name = "KWordSelectorByDlg";
            Text = "KWordSelectorByDlg";
            ResumeLayout(false);
        }
    }
}
