/*
 * Base class for drawers of single profile elements. Subclasses create entities and raise
 * ItemDrawn, and the handler subscribed in the constructor stores each entity's id in Items.
 * TransformBy moves all recorded entities together. AllignVertical transforms them and then
 * reports the lowest Y of the new bounding box through VerticalAlligned.
 */
using System;
using DTM.Model;
using DTM.Profile;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;

namespace RENMEVIO.Profile
{
    /// <summary>
    /// bazowa klasa rysowania elementów profilu
    /// </summary>
    public abstract class ProfileItem_Drawer_base : IProfileItem_Drawer
    {
        /// <summary>
        /// Raised by subclasses for each entity they create; TransformBy moves only ids recorded
        /// through this event.
        /// </summary>
        protected EventHandler<EntityEventArgs> ItemDrawn;
        public EventHandler<EventArgs> DrawComplete;
        public EventHandler<double> VerticalAlligned;
        protected BlockTableRecord Definition;
        protected Transaction tr;
        protected DrawProfileLog log;
        protected IProfileConfig config;

        public abstract void Draw();

        public abstract Extents3d? BBox { get; }

        public ObjectIdCollection Items { get; } = new ObjectIdCollection();

        protected ProfileItem_Drawer_base(BlockTableRecord def, Transaction t, IProfileConfig cfg, DrawProfileLog l)
        {
            Definition = def;
            tr = t;
            log = l;
            config = cfg;
            // Subscribed here so that every drawer records its entities without extra code in
            // subclasses.
            ItemDrawn += AddToAllDrawnItems;
        }

        public virtual void TransformBy(Matrix3d matrix)
        {
            new Entities(Items).TransformBy(matrix, tr);
        }

        public virtual void AllignVertical(Matrix3d matrix)
        {
            TransformBy(matrix);
            var box = BBox;
            // With no bounding box the entities are still moved, but VerticalAlligned is not
            // raised.
            if (!box.HasValue)
            {
                return;
            }
            // Listeners receive the minimum Y of the transformed bounding box.
            VerticalAlligned?.Invoke(this, box.Value.MinPoint.Y);
        }

        private void AddToAllDrawnItems(object sender, EntityEventArgs e)
        {
            Items.Add(e.entity.ObjectId);
        }
    }
}
