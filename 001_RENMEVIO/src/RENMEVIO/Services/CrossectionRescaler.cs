/*
 * Stretches a cross-section block horizontally by the ratio of the target scale to the base scale,
 * and leaves Y values unchanged. Evalute walks the entities of the block definition and shifts the
 * X coordinates of profile items only. It then handles the attributes on the reference itself.
 * Attributes identified as frame X attributes are rewritten through DeAnyAttribute with a
 * ScaleToText built from the new scale. Nested block references are moved in X, and each one also
 * causes the frame X attributes across the definition to be rewritten.
 */
using DTM.Model;
using System;
using Library.Decorable;
using RENMEVIO.Crossections;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Services
{
    class CrossectionRescaler : Crossection_updater_base
    {
        double scaleFactor;
        double NewXScale;

        public CrossectionRescaler(double baseScale, double targetScale, ObjectId reference,Transaction tr) : base (reference, tr)
        {
            // The ratio is applied to X coordinates. For example, a base of 100 and a target of 50
            // give 0.5, so a vertex at X=10 moves to X=5.
            scaleFactor = targetScale / baseScale;
            NewXScale = targetScale;
        }

        internal override void Evalute()
        {
            // These ids belong to the shared block definition, so the change shows in every
            // reference that uses this definition.
            var items = Definition.GetEnumerator();
            while (items.MoveNext())
            {
                ObjectId id = items.Current;
                // Any exception for one entity is swallowed, so the remaining entities of the
                // definition are still processed.
                try
                {
                    if (Tr.GetObject(id, OpenMode.ForWrite) is Entity entity)
                    {
                        var item = RENMEVIO_EntityFactory.Create(id, Tr, OpenMode.ForWrite);
                        if (item == null) continue;
                        // Only profile items are scaled; the factory's other item kinds pass
                        // through untouched.
                        if (item is ICrossection_Profile)
                        {
                            Scale(item);
                        }
                    }
                }
                catch (System.Exception)
                {
                }
            }
            // Attribute references belong to the block reference, not the definition, so they need
            // this separate pass.
            var block = Tr.GetObject(Crossection, OpenMode.ForWrite) as BlockReference;
            foreach(ObjectId attribute_id in block.AttributeCollection)
            {
                var item = RENMEVIO_EntityFactory.Create(attribute_id, Tr, OpenMode.ForWrite);
                if (item!=null)
                {
                    scale(item.entity as AttributeReference);
                }
            }
            // Flags the reference for redraw so the edited definition appears on screen.
            block.RecordGraphicsModified(true);
        }

        private void Scale(RENMEVIO_Entity dtm_item)
        {
            Entity entity = dtm_item.entity;
            if (!(entity is null))
            {
                switch (entity)
                {
                    case Polyline pol:
                        scale(pol);
                        break;
                    case MText txt:
                        scale(txt);
                        break;
                    case BlockReference block:
                        scale(block);
                        break;
                    case AttributeReference attribute:
                        scale(attribute);
                        break;
                    default:
                        break;
                }
            }
            dtm_item.entity.RecordGraphicsModified(true);
        }

        /// <summary>
        /// Stretches each vertex in X only. For example, (10, 5) with a factor of 0.5 becomes (5,
        /// 5).
        /// </summary>
        private void scale(Polyline polyline)
        {
            for (int i = 0; i < polyline.NumberOfVertices; i++)
            {
                Point2d point = polyline.GetPoint2dAt(i);
                // Vertices with X below 0.01, such as those on the X=0 line, stay where they are.
                // The left edge of the profile therefore stays fixed.
                if (point.X < 0.01) continue;
                Point2d pt = new Point2d(point.X * scaleFactor, point.Y);
                polyline.SetPointAt(i, pt);
            }
        }
        private void scale(MText txt)
        {
            // Only the insertion point moves; text height and width are not changed.
            txt.Location = new Point3d(txt.Location.X * scaleFactor, txt.Location.Y, txt.Location.Z);
        }

        private void scale(AttributeReference attribute)
        {
            var item = RENMEVIO_EntityFactory.Create(attribute.ObjectId, Tr, OpenMode.ForWrite);
            if (item is null)return;
            // Only frame X attributes get their text replaced; other attribute kinds are ignored.
            switch (item)
            {
                case RENMEVIO_CrossectionFrameXAttribute found:
                    new DeAnyAttribute(new FixedEntityProvider(item.entity), new ScaleToText(NewXScale), Tr).Decorate();
                    break;
                default :
                    break;
            }

        }
        private void scale(BlockReference block)
        {
            // The nested block keeps its own size; only its insertion point shifts in X.
            var oldpos = block.Position;
            block.Position = new Point3d(oldpos.X * scaleFactor, oldpos.Y, oldpos.Z);
            var sourceblok = Tr.GetObject(block.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            // This rescans the outer cross-section definition, not the nested block. For every
            // frame reference found there, it rewrites the X attribute with the new scale.
            var items = Definition.GetEnumerator();
            while (items.MoveNext())
            {
                ObjectId id = items.Current;
                var item = RENMEVIO_EntityFactory.Create(id, Tr, OpenMode.ForWrite);
                if (item == null) continue;
                if (item is RENMEVIO_CrossectionFrame)
                {
                    var refBlock = item.entity as BlockReference;
                    foreach(ObjectId attribute_id in refBlock.AttributeCollection)
                    {
                        var att = RENMEVIO_EntityFactory.Create(attribute_id, Tr, OpenMode.ForWrite);
                        if (att != null)
                        {
                            if (att is RENMEVIO_CrossectionFrameXAttribute)
                            {
                                new DeAnyAttribute(new FixedEntityProvider(att.entity), new ScaleToText(NewXScale),Tr).Decorate();
                            }
                        }
                    }
                }
            }
        }
    }
}
