/*
 * Moves a cross-section block's profile lines and vertical lines vertically so the drawing matches
 * a new base level. It then rewrites the base-level attribute. The shift comes from the difference
 * between the new level and the old one parsed from the block's attribute, times the vertical
 * scale factor read from the block's attributes, times 100. Lines inside the block definition and
 * the block's attribute references are processed in the same way, and then the block is flagged
 * for redraw.
 */
using DTM.Model;
using RENMEVIO.Model;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    internal class CrossectionBaseLevelSetter : Crossection_updater_base
    {
        double BaseLevel { get; set; }

        public CrossectionBaseLevelSetter(double baseLevel, ObjectId reference, Transaction tr) : base(reference, tr)
        {
            BaseLevel = baseLevel;
        }

        internal override void Evalute()
        {
            // The definition's entities are walked first, followed by the attribute references on
            // the insert.
            var r = (Tr.GetObject(Blok.BlockTableRecord, OpenMode.ForWrite) as BlockTableRecord).GetEnumerator();
            while (r.MoveNext())
            {
                Update(r.Current);
            }

            foreach (ObjectId item in Blok.AttributeCollection)
            {
                Update(item);
            }
            // The insert is upgraded to write before the attribute decorator runs and the graphics
            // are flagged as modified.
            Blok.UpgradeOpen();
            // The attribute is only rewritten when some attribute definition's prompt contains
            // "@BaseLevel".
            if (!string.IsNullOrEmpty(LevelTag))
            {
                new RENMEVIO.Crossections.DeBaseLevelAttribute(new FixedEntityProvider(Blok), BaseLevel, Tr).Decorate();
            }
            Blok.RecordGraphicsModified(true);
        }

        private void Update(RENMEVIO_Entity dtm_item)
        {
            // Only profile lines and vertical lines move; other entity kinds are left as they are.
            switch (dtm_item)
            {
                case RENMEVIO_CrossectionProfileLine il:
                {
                    Update(il);
                    break;
                }
                case RENMEVIO_CrossectionVerticalLine il:
                {
                    Update(il);
                    break;
                }
            }
        }



        /// <summary>
        /// delta and v are recomputed on every access, so they read the attributes again each time.
        /// </summary>
        private double delta => BaseLevel - this.OldBaseLevel;

        /// <summary>
        /// Example: old level 100, new level 102 and factor 1 give delta 2, so v = (0, -200, 0).
        /// </summary>
        private Vector3d v => -Vector3d.YAxis * delta * YScaleFactor * 100;

        private void Update(RENMEVIO_CrossectionProfileLine dtm_item)
        {
            // A profile line is moved as a whole by v.
            dtm_item.entity.TransformBy(Matrix3d.Displacement(v));
        }
        private void Update(RENMEVIO_CrossectionVerticalLine dtm_item)
        {
            var p = dtm_item.entity as ZwSoft.ZwCAD.DatabaseServices.Polyline;
            // For a vertical line, only vertex 0 is moved, so the line is stretched rather than
            // moved.
            p.SetPointAt(0, (p.StartPoint + v).As2D());
        }
        
        private void Update(ObjectId id)
        {
            RENMEVIO_Entity item = RENMEVIO_EntityFactory.Create(id, Tr, OpenMode.ForWrite);
            if (item == null) return;
            Update(item);
        }

        private string LevelTag { get
            {                
                
                foreach (var id in Definition.GetAttributes(Tr))
                {
                    var atdef = Tr.GetObject(id,OpenMode.ForRead) as AttributeDefinition;
                    // The first definition whose prompt contains the marker decides the tag.
                    if (atdef.Prompt.Contains("@BaseLevel")) return atdef.Tag;
                }
                return "";
            } 
        }

        private double OldBaseLevel
        {
            get
            {
                foreach (var id in Definition.GetAttributes(Tr))
                {
                    var atdef = Tr.GetObject(id, OpenMode.ForRead) as AttributeDefinition;
                    if (atdef.Prompt.Contains("@BaseLevel"))
                    {
                        var text = Blok.GetAttribute(atdef.Tag, Tr).TextString;
                        if (text.Contains("="))
                        {
                            return double.Parse(text.Split('=')[1], System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                }

                return 0.0;
                
            }
        }

        /// <summary>
        /// Looked up in order: a frame Y attribute, then any attribute whose tag contains
        /// "SKALAPIONOWA", then 1.0 as the default.
        /// </summary>
        public double YScaleFactor
        {
            get
            {
                var atiId = Blok.AttributeCollection;
                foreach (ObjectId item in atiId)
                {
                    RENMEVIO_Entity cr_item = RENMEVIO_EntityFactory.Create(item, Tr, OpenMode.ForWrite);
                    if (cr_item is RENMEVIO_CrossectionFrameYAttribute cfrA)
                    {
                        return DTM.Services.ScaleConverter.ToScaleFactor((cfrA.entity as AttributeReference).TextString);
                    }
                }

                foreach (ObjectId item in atiId)
                {
                    var att = Tr.GetObject(item, OpenMode.ForRead) as AttributeReference;
                    if (att.Tag.Contains("SKALAPIONOWA"))
                    {
                        return DTM.Services.ScaleConverter.ToScaleFactor(att.TextString);
                    }
                }

                return 1.0;     
            }
        }

    }
}
