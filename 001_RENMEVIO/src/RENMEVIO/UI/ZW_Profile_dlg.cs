/*
 * Connects the profile dialog to the CAD drawing. Choosing a template path imports the template
 * block, reads its attribute definitions into the dialog memory and display, and builds a
 * converter from edge kinds to profile item tags. The edge-picking handlers hide the dialog while
 * the user selects curves in the drawing. They then map the chosen axes and edges to profile items
 * through that converter. Each drawing access opens its own transaction on the active document's
 * database and stores it in the tr property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DTM.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZWLibrary;

namespace RENMEVIO.UI
{
    public class ZW_Profile_dlg : DTM.UI.Profile_dlg
    {
        //context
        Transaction tr { get; set; }
        public ZW_Profile_dlg(DTM.Services.Profile.Profile_dlg_mem mem, Library.ITextProvider txts, string attributesLabel) : base(mem, txts, attributesLabel)
        {
            // Multicast handlers run in subscription order: the block is imported before its
            // attributes are read, and the converter is built from the same block after that.
            base.TemplatePathSelected += ImportTemplate;
            base.TemplatePathSelected += DisplayAttributes;
            base.TemplatePathSelected += CreateKindConverter;
        }

        /// <summary>
        /// Reads the template named in Mem rather than the path argument, so it relies on
        /// Mem.TemplateName being set by the time the event fires.
        /// </summary>
        protected void DisplayAttributes(string TemplatePath)
        {
            if (string.IsNullOrEmpty(Mem.TemplateName))
                return;
            string nm = Mem.TemplateName;
            // The using variable and the tr property point to the same transaction; the property
            // keeps referring to it after disposal.
            using (Transaction tr = this.tr = db.TransactionManager.StartTransaction())
            {
                // If the block is missing, the transaction still commits and the dialog display is
                // left unchanged.
                if (Blocks.Has(nm))
                {
                    BlockTableRecord btr = Blocks.ByName(nm, tr);
                    DTM.Model.IAtrybutProvider drawAtrs = new Attributes();
                    DTM.Model.IProfileItems drawItems = new ProfileItems();
                    foreach (ObjectId id in btr.GetAttributes(tr))
                    {
                        AttributeDefinition AttDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                        // A prompt containing @ProfileItem in any letter case marks a profile
                        // item, and Mem stores its default text. Other attributes are stored with
                        // their prompt, and only those not marked Verifiable are shown as editable
                        // attributes.
                        if (AttDef.Prompt.ToUpper().Contains("@ProfileItem".ToUpper()))
                        {
                            AddProfileItem(ref drawItems, AttDef.Tag);
                            Mem.AddAttribute(AttDef.Tag, AttDef.TextString);
                        }
                        else
                        {
                            Mem.AddAttribute(AttDef.Tag, AttDef.Prompt);
                            if (!AttDef.Verifiable)
                            {
                                var drawAttribut = Atrybut_Factory.Create(AttDef.Tag, AttDef.Prompt);
                                drawAtrs.Atrybuts.Add(drawAttribut);
                            }
                        }
                    }
                    // Items saved in memory replace the fresh defaults by name, so earlier choices
                    // survive a template reload.
                    if (Mem.ProfilItems != null)
                    {
                        foreach (DTM.Model.IProfileItem item in drawItems.Items)
                        {
                            DTM.Model.IProfileItem savedItem = Mem.ProfilItems[item.Name];
                            if (savedItem != null)
                                drawItems.Update(savedItem);
                        }
                    }
                    base.Select(drawAtrs, base.Config, drawItems);
                }
                tr.Commit();
            }
        }

        /// <summary>
        /// Virtual so the cross-section dialog can skip adding items; here each tag becomes an item
        /// whose curve collection starts empty.
        /// </summary>
        protected virtual void AddProfileItem(ref IProfileItems drawItems, string tag)
        {
            drawItems.Add(new ProfileItem(tag, CorrespondingCurve(tag)));
        }

        private object CorrespondingCurve(string tag)
        {
            return new List<object>();
        }

        /// <summary>
        /// Lets the user pick curves for one profile item. Curves already assigned to other items
        /// are moved onto a locked temporary layer, and the item's own curves are highlighted. The
        /// dialog is hidden while the user selects, and both changes are reverted after it is shown
        /// again. Each picked curve that fits the item's kind, or that the user accepts anyway, is
        /// passed to the callback as a handle string.
        /// </summary>
        protected override void EdgeSelectedWithCallback(Action<object> setItemCallback)
        {
            var AllItems = wrapper.AllSelectedItems();
            // The callback's Target identifies which profile item is being edited; its own
            // preselected curves are removed from the lock list so they stay selectable.
            var PreSelectedItems = wrapper.GetPreselectedItems(setItemCallback.Target);
            PreSelectedItems.ForEach(id => { if (AllItems.Contains(id)) AllItems.Remove(id); });
            var ItemsToLock = new List<ObjectId>();
            // Stored ids are strings and are converted to ObjectId before the decorators can open
            // them.
            AllItems.ForEach(id => ItemsToLock.Add(new ZWObjectId((string)id).Id));
            EntitiesTemplLocker locker = new EntitiesTemplLocker("RENMEVIO_Temp_Layer", ItemsToLock);
            locker.Decorate();
            var ItemsToHighLight = new List<ObjectId>();
            PreSelectedItems.ForEach(id => ItemsToHighLight.Add(new ZWLibrary.ZWObjectId((string)id).Id));
            EntitiesHighlighter hl = new EntitiesHighlighter(ItemsToHighLight);
            hl.Decorate();
            base.Hide();
            DTM_CurvesSelector_base sel = new DTM_AxisOrEdgeSelector(base.Texts.get("IDS_Profile_SelectEdgeorAxis_prompt"));
            sel.Ask();
            base.Show();
            // Reverted only after Show, so the drawing stays locked and highlighted for the whole
            // selection.
            locker.UnDecorate();
            hl.UnDecorate();
            string selKind = wrapper.KindName(setItemCallback.Target);
            if (sel.Selected != null)
            {
                foreach (ObjectId id in sel.Selected)
                    if (IsValidForThisKind(id, selKind))
                    {
                        setItemCallback.Invoke(id.Handle.ToString());
                    }
                // Refresh happens only when something was selected; a cancelled selection leaves
                // the dialog untouched.
                base.SelectorRefresh();
                base.RefreshContinuability();
            }
        }

        private bool IsValidForThisKind(ObjectId id, string selKind)
        {
            bool IsValid = false;
            using (Transaction tr = this.tr = db.TransactionManager.StartTransaction())
            {
                var entity = RENMEVIO.Model.RENMEVIO_EntityFactory.Create(id, tr, OpenMode.ForRead) as RENMEVIO.Model.RENMEVIO_Curve;
                if (entity != null)
                {
                    switch (entity)
                    {
                        case RENMEVIO.Model.RENMEVIO_CrossectionAxis crossectionAxis:
                            break;
                        case RENMEVIO.Model.RENMEVIO_Axis axis:
                            {
                                string calculatedProfileNameForAxis = edgeKindToProfileNameConverter.Convert("@Axis");
                                if (calculatedProfileNameForAxis == selKind)
                                {
                                    IsValid = true;
                                }
                                break;
                            }
                        case RENMEVIO.Model.RENMEVIO_Edge edge:
                            {
                                string HLabel = edge.Config.AsString("HLabel");
                                string calculatedProfileName = edgeKindToProfileNameConverter.Convert(HLabel);
                                if (calculatedProfileName == selKind)
                                {
                                    IsValid = true;
                                }
                                break;
                            }
                    }
                }
                tr.Commit();
            }
            if (IsValid)
                return IsValid;
            return ConfirmValidity();
        }

        /// <summary>
        /// Returns true only when the user answers Yes in the question box.
        /// </summary>
        private bool ConfirmValidity()
        {
            return (System.Windows.Forms.MessageBox.Show(Texts.get("IDS_Profile_InvalidKind_prompt"),
                Texts.get("IDS_Question"),
                System.Windows.Forms.MessageBoxButtons.YesNo,
                System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes);
        }

        protected override void AskForEdges()
        {
            void chooseEdgeAccordingwithProfile(ObjectId obj)
            {
                using (Transaction tr = this.tr = db.TransactionManager.StartTransaction())
                {
                    var entity = RENMEVIO.Model.RENMEVIO_EntityFactory.Create(obj, tr, OpenMode.ForRead) as RENMEVIO.Model.RENMEVIO_Curve;
                    if (entity != null)
                    {
                        switch (entity)
                        {
                            case RENMEVIO.Model.RENMEVIO_CrossectionAxis crossectionAxis:
                                break;
                            case RENMEVIO.Model.RENMEVIO_Axis axis:                        
                            {
                                string calculatedProfileNameForAxis = edgeKindToProfileNameConverter.Convert("@Axis");
                                if (!string.IsNullOrEmpty(calculatedProfileNameForAxis))
                                    wrapper.Update(calculatedProfileNameForAxis, axis.entity.ObjectId.Handle.ToString());
                                break;
                            }
                            case RENMEVIO.Model.RENMEVIO_Edge edge:
                                {
                                    string HLabel = edge.Config.AsString("HLabel");
                                    string calculatedProfileName = edgeKindToProfileNameConverter.Convert(HLabel);
                                    if (!string.IsNullOrEmpty(calculatedProfileName))
                                        wrapper.Update(calculatedProfileName, edge.entity.ObjectId.Handle.ToString());
                                    break;
                                }
                        }
                    }
                    tr.Commit();
                }
                base.SelectorRefresh();
                base.RefreshContinuability();
            }
            base.Hide();
            DTM_AxisOrEdgeSelector sel = new DTM_AxisOrEdgeSelector(base.Texts.get("IDS_AskForEdges_prompt"));
            sel.ValidCurveSelected += chooseEdgeAccordingwithProfile;
            sel.Ask();
            base.Show();
        }

        interface IEdgeKindToProfileNameConverter
        {
            string Convert(string kind);
        }

        private IEdgeKindToProfileNameConverter edgeKindToProfileNameConverter { get; set; }
        private class EdgeKindToProfileNameConverter : IEdgeKindToProfileNameConverter
        {
            System.Collections.Generic.Dictionary<string, string> atrybuty = new System.Collections.Generic.Dictionary<string, string>();
            public EdgeKindToProfileNameConverter(string BlockName)
            {
                if (string.IsNullOrEmpty(BlockName))
                    return;
                // The transaction only reads, so it is disposed without Commit.
                using (Transaction tr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
                {
                    if (Blocks.Has(BlockName))
                    {
                        BlockTableRecord btr = Blocks.ByName(BlockName, tr);
                        foreach (ObjectId id in btr.GetAttributes(tr))
                        {
                            AttributeDefinition AttDef = tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                            if (AttDef.Prompt.ToUpper().Contains("@ProfileItem".ToUpper()))
                            {
                                this.atrybuty[AttDef.Prompt] = AttDef.Tag;
                            }
                        }
                    }
                }
            }

            public string Convert(string kind)
            {
                foreach (var item in atrybuty)
                {
                    if (item.Key.Contains(kind))
                    {
                        return item.Value;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Rebuilt on each template choice, so conversions always follow the block currently named
        /// in Mem.
        /// </summary>
        private void CreateKindConverter(string path)
        {
            edgeKindToProfileNameConverter = new EdgeKindToProfileNameConverter(Mem.TemplateName);
        }

        /// <summary>
        /// Continuable as soon as any profile item has at least one curve selected.
        /// </summary>
        public override bool CanBeContinued
        {
            get
            {
                if (wrapper == null)
                    return false;
                return wrapper.AllSelectedItems().Count > 0;
            }
        }

        /// <summary>
        /// Read on every access, so it follows whichever drawing is active at the time of the call.
        /// </summary>
        private Database db
        {
            get { return ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database; }
        }
        /// <summary>
        /// Imports the template block from the chosen file into the active database and commits it,
        /// so DisplayAttributes, which runs next, can find the block.
        /// </summary>
        private void ImportTemplate(string path)
        {
            BlockImporter imp = new BlockImporter();
            ObjectId id = ObjectId.Null;
            using (Transaction tr = this.tr = db.TransactionManager.StartTransaction())
            {
                imp.Import(path, db, tr, ref id);
                tr.Commit();
            }
        }
    }
}
