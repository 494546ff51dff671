/*
 * Dialog for configuring a drawing profile in a property grid, backed by a Profile_dlg_mem that
 * holds the template path, profile config, items and chosen attributes. A lazily built
 * ProfileConfiguratorWrapper is the object the grid edits, and subclasses can feed it through
 * Select or UpdateAttributes. Template selection runs through two delegates, AskForTemplate and
 * then TemplatePathSelected, each wired to a default handler. On Continue, the wrapper's
 * attributes, config and items are copied into Mem before the dialog closes. Attributes can also
 * be saved to and loaded from a .cfg file's Data section.
 */
using DTM.UI.Atrybuty_Wrapper;
using Library;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DTM.Model;
using DTM.Services;
using DTM.Services.Profile;

namespace DTM.UI
{
    public class Profile_dlg : Form, IProfileConfigProvider
    {
        public Services.Profile.Profile_dlg_mem Mem;

        private IContainer components;
        private PropertyGrid Attributes;
        private Button SelectTemplate_btn;
        private Button Continue_btn;
        private Button Import_Attributes_btn;
        private Button Export_Attributes_btn;
        protected Button newProfil_btn;
        protected Button SelectProfileItems_btn;

        /// <summary>
        /// Config and Atrybuty forward to Mem, so they depend on the constructor having set Mem.
        /// </summary>
        public IProfileConfig Config {
            get {
                return Mem.Config;
            }
            set {
                Mem.Config = value;
            }
        }

        public WybraneAtrybuty Atrybuty {
            get {
                return Mem.Atrybuty;
            }
        }

        public virtual string DefaultTemplatesPath { get; set; } = "";

        protected ITextProvider Texts;

        /// <summary>
        /// InitializeComponent must come first because the later steps touch its controls. The base
        /// CanBeContinued is false, so RefreshContinuability leaves Continue disabled unless a
        /// subclass overrides it.
        /// </summary>
        public Profile_dlg(Services.Profile.Profile_dlg_mem mem, ITextProvider txts, string attributesLabel) {
            InitializeComponent();
            Texts = txts;
            InitControls();
            AskForTemplate += SelectTemplate;
            TemplatePathSelected += SetTemplatePath;
            Mem = mem;
            IsContinueBtnEnabled = false;
            AttributesLabel = attributesLabel;
            RefreshContinuability();
        }

        private void SetTemplatePath(string path) {
            Mem.TemplatePath = path;
        }

        private string AttributesLabel { get; }

        private void InitControls() {
            Attributes.PropertySort = PropertySort.Categorized;
            Attributes.ToolbarVisible = false;
        }

        public virtual bool Initialize() {
            return true;
        }

        public Action AskForTemplate;
        public Action AskForEdge;
        protected virtual IAtrybutProvider Attribs(string templateBlockName) {
            return null;
        }

        private void SelectTemplate_btn_Click(object sender, EventArgs e) {
            AskForTemplate?.Invoke();
        }

        public Action<string> TemplatePathSelected;

        /// <summary>
        /// Default AskForTemplate handler. If the file dialog is cancelled, the template stays
        /// unchanged. Otherwise the chosen path goes to every TemplatePathSelected handler,
        /// including SetTemplatePath, which stores it in Mem.
        /// </summary>
        protected virtual void SelectTemplate() {
            var dlg = new OpenFileDialog() {
                Title = Texts.get("IDS_Profile_SelectTemplate_Header"),
                DefaultExt = Texts.get("IDS_Profile_SelectTemplate_defaultExtension"),
                InitialDirectory = DefaultTemplatesPath
            };

            if (dlg.ShowDialog() != DialogResult.OK) {
                return;
            }

            TemplatePathSelected?.Invoke(dlg.FileName);
        }

        private void ProfileConfiguratorWrapper_ItemSelect(int arg1, string arg2) {
            AskForEdge?.Invoke();
        }

        private void Continue_btn_Click(object sender, EventArgs e) {
            SaveMem();

            // Reading ProfilItems builds the wrapper if it does not exist yet. Null items end the
            // dialog with Cancel, although the settings were still saved.
            if (ProfilItems == null) DialogResult = DialogResult.Cancel;
            else DialogResult = DialogResult.OK;

            Close();
        }

        private void SaveMem() {
            // Nothing is saved unless the grid currently shows the wrapper, which Select puts
            // there.
            var atrybuty = Attributes.SelectedObject as ProfileConfiguratorWrapper;
            if (atrybuty == null) return;

            // Mem's attributes are not cleared first; each selected key is set in turn.
            foreach (var attrib in atrybuty.SelectedAttributes.Atrybuty) {
                Mem.Atrybuty.Set(attrib.Key, attrib.Value);
            }
            Mem.Update(atrybuty.ProfileConfig);
            Mem.Update(ProfilItems);
        }

        protected virtual void Profile_dlg_Load(object sender, EventArgs e) {
            // Raises TemplatePathSelected with the remembered path on load, so subscribers react
            // as if it had just been chosen. It is raised even when the path is empty or null.
            TemplatePathSelected?.Invoke(Mem.TemplatePath);
        }

        /// <summary>
        /// The wrapper is built once, on first access, from Mem's config and items, so Mem must be
        /// set before any use. Its item-select event is passed to EdgeSelectedWithCallback together
        /// with the setItem callback.
        /// </summary>
        protected ProfileConfiguratorWrapper profileConfiguratorWrapper {
            get {
                if (wrapper == null) {

                    wrapper = new ProfileConfiguratorWrapper(null, Mem.Config, Mem.ProfilItems, AttributesLabel);

                    wrapper.PropertyGridRefresh += () => {
                        Attributes.Refresh();
                    };
                    wrapper.ItemSelect += (int index, string name, Action<object> setItem) => {
                        EdgeSelectedWithCallback(setItem);
                    };
                    // Re-evaluates the Continue button now that the wrapper and its items exist.
                    RefreshContinuability();
                }
                return wrapper;
            }
        }

        protected ProfileConfiguratorWrapper wrapper;

        public IProfileItems ProfilItems {
            get {
                return profileConfiguratorWrapper.Items;
            }
        }

        public virtual bool IsContinueBtnEnabled {
            get {
                return Continue_btn.Enabled;
            }

            set {
                Continue_btn.Enabled = value;
            }
        }

        protected void RefreshContinuability() {
            IsContinueBtnEnabled = CanBeContinued;
        }

        /// <summary>
        /// A get-only auto-property without an initializer, so the base returns false; subclasses
        /// override it to enable Continue.
        /// </summary>
        public virtual bool CanBeContinued { get; }

        protected virtual void EdgeSelectedWithCallback(Action<object> setItemCallback) {
        }

        /// <summary>
        /// TypeDescriptor.Refresh drops the cached property descriptors for the wrapper. Clearing
        /// SelectedObject before setting it back forces the grid to rebuild, even though the
        /// instance is the same.
        /// </summary>
        protected void Select(IAtrybutProvider attribs, IProfileConfig defaults, IProfileItems drawItems) {
            profileConfiguratorWrapper.Atrybuty = attribs;
            profileConfiguratorWrapper.ProfileConfig = defaults;
            profileConfiguratorWrapper.Items = drawItems;

            TypeDescriptor.Refresh(profileConfiguratorWrapper);
            Attributes.SelectedObject = null;
            Attributes.SelectedObject = profileConfiguratorWrapper;
        }

        protected void SelectorRefresh() {
            Attributes.Refresh();
        }

        protected virtual void ImportAttributes() {
            var dlg = new OpenFileDialog() {
                Title = Texts.get("IDS_Profile_SelectAttributes_Header"),
                DefaultExt = ".cfg",
                InitialDirectory = DefaultAttributesMemPath
            };
            if (dlg.ShowDialog() != DialogResult.OK) return;
			var reader = new Config_Reader(dlg.FileName,"=");

			// Only the first Data section is read, and a file without one changes nothing. Each
			// key=value pair becomes an attribute, matching what ExportAttributes writes.
			if (reader.Configs.Get("Data").Count == 0) return;
			var cfg = reader.Configs.Get("Data")[0];
			var attrs = new WybraneAtrybuty();

			var conv=new ConfigToDictionary(cfg);

			foreach (var a in conv.AsDictionary) {
				attrs.Set(a.Key, a.Value);
			}

            profileConfiguratorWrapper.ApplyAttributeValues(attrs);
        }

        /// <summary>
        /// Replaces only the attribute provider and refreshes the grid in place, without
        /// reselecting the object the way Select does.
        /// </summary>
        protected virtual void UpdateAttributes(IAtrybutProvider Attribs) {

            profileConfiguratorWrapper.Atrybuty = Attribs;
            TypeDescriptor.Refresh(profileConfiguratorWrapper);
            Attributes.Refresh();
        }

        private void ExportAttributes() {
            var attrs = profileConfiguratorWrapper.Atrybuty;
            var dlg = new SaveFileDialog() {
                Title = Texts.get("IDS_Profile_SelectAttributes_Header"),
                Filter = "Pliki konfiguracyjne (*.cfg)|*.cfg",
                DefaultExt = "cfg",
                InitialDirectory = DefaultAttributesMemPath
            };
            if (dlg.ShowDialog() != DialogResult.OK)
                return;
            var saver = new Config_Saver(dlg.FileName);

            var cfg = new Config("Data");

            // Each attribute's Tag becomes a key and its Values.Text the value, in a section named
            // Data that ImportAttributes reads back.
            attrs.Atrybuts.ForEach(a => {
                cfg.Set(a.Tag, a.Values.Text);
            });

            saver.Save(cfg);

        }

        public string DefaultAttributesMemPath { get; set; }

        private void Import_Attributes_btn_Click(object sender, EventArgs e) {
            ImportAttributes();
        }

        private void Export_Attributes_btn_Click(object sender, EventArgs e) {
            ExportAttributes();
        }

        private void newProfil_btn_Click(object sender, EventArgs e) {
            ClearSelectedItems();
        }

        /// <summary>
        /// Clears the wrapper's selected items, then refreshes the grid and the Continue button to
        /// match.
        /// </summary>
        private void ClearSelectedItems() {
            wrapper.ClearSelected();
            SelectorRefresh();
            RefreshContinuability();
        }

        private void SelectProfileItems_btn_Click(object sender, EventArgs e) {
            AskForEdges();
        }

        /// <summary>
        /// Base hook for the # button; it does nothing unless a subclass overrides it.
        /// </summary>
        protected virtual void AskForEdges() {

        }

        protected override void Dispose(bool disposing) {
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// AcceptButton makes Enter trigger Continue, and Load is wired here so the saved template
        /// path is raised when the dialog opens.
        /// </summary>
        private void InitializeComponent() {
            Attributes = new PropertyGrid();
            SelectTemplate_btn = new Button();
            Continue_btn = new Button();
            Import_Attributes_btn = new Button();
            Export_Attributes_btn = new Button();
            newProfil_btn = new Button();
            SelectProfileItems_btn = new Button();
            SuspendLayout();

            Attributes.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Attributes.Location = new System.Drawing.Point(12, 12);
            Attributes.Name = "Attributes";
            Attributes.PropertySort = PropertySort.NoSort;
            Attributes.Size = new System.Drawing.Size(472, 509);
            Attributes.TabIndex = 0;

            SelectTemplate_btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            SelectTemplate_btn.Location = new System.Drawing.Point(345, 527);
            SelectTemplate_btn.Name = "SelectTemplate_btn";
            SelectTemplate_btn.Size = new System.Drawing.Size(96, 23);
            SelectTemplate_btn.TabIndex = 1;
            SelectTemplate_btn.Text = "Wybierz szablon";
            SelectTemplate_btn.UseVisualStyleBackColor = true;
            SelectTemplate_btn.Click += SelectTemplate_btn_Click;

            Continue_btn.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            Continue_btn.Location = new System.Drawing.Point(447, 527);
            Continue_btn.Name = "Continue_btn";
            Continue_btn.Size = new System.Drawing.Size(75, 23);
            Continue_btn.TabIndex = 4;
            Continue_btn.Text = "Rysuj";
            Continue_btn.UseVisualStyleBackColor = true;
            Continue_btn.Click += Continue_btn_Click;

            Import_Attributes_btn.Location = new System.Drawing.Point(490, 76);
            Import_Attributes_btn.Name = "Import_Attributes_btn";
            Import_Attributes_btn.Size = new System.Drawing.Size(32, 23);
            Import_Attributes_btn.TabIndex = 5;
            Import_Attributes_btn.Text = "<-";
            Import_Attributes_btn.UseVisualStyleBackColor = true;
            Import_Attributes_btn.Click += Import_Attributes_btn_Click;

            Export_Attributes_btn.Location = new System.Drawing.Point(490, 105);
            Export_Attributes_btn.Name = "Export_Attributes_btn";
            Export_Attributes_btn.Size = new System.Drawing.Size(32, 23);
            Export_Attributes_btn.TabIndex = 6;
            Export_Attributes_btn.Text = "->";
            Export_Attributes_btn.UseVisualStyleBackColor = true;
            Export_Attributes_btn.Click += Export_Attributes_btn_Click;

            newProfil_btn.Location = new System.Drawing.Point(490, 43);
            newProfil_btn.Name = "newProfil_btn";
            newProfil_btn.Size = new System.Drawing.Size(32, 23);
            newProfil_btn.TabIndex = 7;
            newProfil_btn.Text = "*";
            newProfil_btn.UseVisualStyleBackColor = true;
            newProfil_btn.Click += newProfil_btn_Click;

            SelectProfileItems_btn.Location = new System.Drawing.Point(490, 225);
            SelectProfileItems_btn.Name = "SelectProfileItems_btn";
            SelectProfileItems_btn.Size = new System.Drawing.Size(32, 23);
            SelectProfileItems_btn.TabIndex = 8;
            SelectProfileItems_btn.Text = "#";
            SelectProfileItems_btn.UseVisualStyleBackColor = true;
            SelectProfileItems_btn.Click += SelectProfileItems_btn_Click;

            AcceptButton = Continue_btn;
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new System.Drawing.Size(534, 559);
            Controls.Add(SelectProfileItems_btn);
            Controls.Add(newProfil_btn);
            Controls.Add(Export_Attributes_btn);
            Controls.Add(Import_Attributes_btn);
            Controls.Add(Continue_btn);
            Controls.Add(SelectTemplate_btn);
            Controls.Add(Attributes);
            Name = "Profile_dlg";
            Text = "Profile_dlg";
            Load += Profile_dlg_Load;
            ResumeLayout(false);
        }
    }
}
