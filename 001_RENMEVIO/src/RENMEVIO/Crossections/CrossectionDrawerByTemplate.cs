/*
 * Draws a crossection from a block template by reusing the template-based profile drawer and
 * changing only the crossection-specific pieces. Setting Axis records the axis handle as a profile
 * item, and the inherited Axis getter reads it back, so the axis must be assigned before Draw.
 * ByOrtho switches every kilometrage calculation to the orthogonal variant, and the kilometrage
 * row uses distance labels. After the inherited Draw finishes, the ProfileDrawn handler marks the
 * inserted block reference as a crossection.
 */
using DTM.Model;
using DTM.Profile;
using System.Collections.Generic;
using RENMEVIO.Model;
using RENMEVIO.Profile;
using RENMEVIO.Services;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

using ZwLib = ZWLibrary;
using DTM.Services;
using ProfileDrawer = RENMEVIO.Profile.ProfileDrawer;

namespace RENMEVIO.Crossections
{
    /// <summary>
    /// Rysuje przekrój
    /// </summary>
    class CrossectionDrawerByTemplate : ProfileDrawerByTemplate, IEntityProvider
    {
        public bool ByOrtho { get; set; }
        internal CrossectionDrawerByTemplate(string templatePath, DrawCrossectionLog log, IProfileConfig cfg, Transaction tr) :
            base(templatePath, log, cfg, tr)
        {
            // Mark runs only after a successful Draw, because the base raises ProfileDrawn with
            // the inserted reference at the end of its try block.
            ProfileDrawn += Mark;
            // Starts empty, so Axis reads as ObjectId.Null until the setter adds an item.
            ProfilItems = new ProfileItems();
        }

        void Mark(Entity e)
        {
            new CrossSectionBuilder().Mark(e, Tr);
        }
        /// <summary>
        /// identyfikatory obiektów osi przekrojów
        /// </summary>
        public override ObjectId Axis
        {
            set
            {
                // The handle is stored as a string inside a one-element list, and the inherited
                // getter converts the first list element back through ZWObjectId.
                ProfilItems.Add(new DTM.Model.ProfileItem(AxisTag, new List<object> { value.Handle.ToString() }));
            }
        }
        /// <summary>
        /// Requires config to be a CrossectionConfig; otherwise the as-cast gives null and reading
        /// the tag throws.
        /// </summary>
        string AxisTag { get { return (config as CrossectionConfig)._AxisTag; } }
        protected override string BlockNamePrefix
        {
            get
            {
                return (config as CrossectionConfig).BlockNamePrefix;
            }
        }
        public Entity Entity { get { return ProfileReference.Entity; } }
        public ObjectId ObjectId { get { return ProfileReference.ObjectId; } }
        /// <summary>
        /// Left empty, so the inherited Insert queues no attribute decorables for crossections.
        /// </summary>
        protected override void InitAttributes()
        {
              
        }
        protected override IProfileItem_Drawer CreateDrawer(RENMEVIO_CrossectionAxis ax, Entity format)
        {
            return new CrossectionProfileDrawer(ax.entity.ObjectId, _definition, Tr, KM_Calculator, config, BaseLevel, log);
        }

        protected override bool isTemplateHorizontalLine(RENMEVIO_Entity e)
        {
            
            return e is RENMEVIO_CrossectionHorizontalLine;
        }

        protected override IKilometrageCalculator KM_Calculator
        {
            get
            {
                // A new calculator is built from the current Axis on every read.
                if (ByOrtho)
                {
                    return new ByOrthoCurve2DKilometrage((new RENMEVIO_Axis(Axis, Tr)));
                }
                return base.KM_Calculator;
            }
        }

        protected override void describeKilometrage()
        {
            // Follows the same flow as the base version but uses DistanceLabelsDrawer. Its Format
            // is set only when the template has an attribute prompted @KMLabel, and it is taken
            // from the MText that spans that attribute's Y.
            LabelsDrawer kd = new DistanceLabelsDrawer(Axis, Definition, Tr, KM_Calculator, config, log, KMLabelsCFG);
            var ad = kd.GetAttributeByPrompt("@KMLabel");
            if (ad != null)
            {
                kd.Format = GetDescriptionTemplate(ad.Position.Y);
            }
            _drawers.Add(kd);
        }
    }
}
