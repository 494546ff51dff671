/*
 * Inserts one block reference per DTM point into the active space, then runs a chain of handlers
 * on each inserted block. The constructor subscribes these handlers in order: record the block id,
 * set the point layer, mark it as a DTM point, store the point in the repository, scale the block
 * and fill its attributes. All database work uses the transaction given to the constructor.
 */
using System;
using System.Collections.Generic;

using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;

using DTM.Model;
using DTM.Services;
using DTM.UI.ImportPoints;

using ZWLibrary;
using RENMEVIO.Model;
using RENMEVIO.Services;
using RENMEVIO.UI;

namespace RENMEVIO.ImportPoints
{
    public partial class PointsDrawer
    {
        public PointsDrawer(ImportPoints_draw_cfg cfg, Transaction t, ImportPointsLog l)
        {
            config = cfg;
            tr = t;
            log = l;
            this.PointInserted += AddToDrawn;
            this.PointInserted += SetLayer;
            this.PointInserted += MarkAsDTMPoint;
            this.PointInserted += AddToRepo;
            this.PointInserted += Scale;
            this.PointInserted += FillAttributes;
            // The selector is static, so each new drawer replaces the generator shared by all
            // instances.
            colorSelector = new RandomColorLightGenerator();
        }

        private void SetLayer(object sender, PointEventArgs e)
        {
            string layerName = PointBuilder.TAG;
            // Only a newly created layer gets a colour; an existing layer keeps its own.
            if (!Layers.Has(layerName, tr))
                Layer.GetOrCreate(layerName).Color = colorSelector.Color;

            e.entity.Layer = layerName;
        }

        private void Scale(object sender, PointEventArgs e)
        {
            var block = e.entity as BlockReference;
            
            // Scales about the insertion point, so with PointSize 2 the block doubles in size
            // while its position stays put.
            block.TransformBy(Matrix3d.Scaling(config.PointSize, block.Position));
        }

        protected static IColorSelector colorSelector;
        ImportPoints_draw_cfg config;
        Transaction tr;
        ImportPointsLog log;

        public EventHandler DrawComplete;
        public ObjectIdCollection Drawn { get; set; } = new ObjectIdCollection();

        public void Draw(List<Point> Points)
        {
            Points.ForEach((Point p) => { this.Draw(p); });
            // Raised once after the whole list, with a null sender and null arguments.
            DrawComplete?.Invoke(null, null);
        }

        public void Draw(Point Point)
        {
            var block = new BlockReference(Position(Point), Definition);

            IBlockInserter inserter = new BlockInserter(block, Parent, tr);

            var error = inserter.Insert();
            // A failed insert is logged and no handler runs, so the point never reaches Drawn or
            // the repository.
            if (error != ErrorStatus.OK) { log.Error(error); return; }

            PointInserted?.Invoke(null, new PointEventArgs(Point, block, ref tr));
        }

        private Point3d Position(Point px)
        {
            var pos = px.ToZWPoint3d();
            // When set, the point keeps its elevation; otherwise it is flattened, e.g. (10, 20, 5)
            // becomes (10, 20, 0).
            if(config.H_FromAttribute)
            {
                return pos;
            }
            else
            {
                return new Point3d(pos.X, pos.Y, 0);
            }
        }

        ObjectId _definition;
        ObjectId Definition
        {
            get
            {
                // After a successful import the definition is cached, so later points reuse it.
                if (_definition.IsNull == false) return _definition;

                var db = HostApplicationServices.WorkingDatabase;

                var importer = new BlockImporter();
                // Plain concatenation, so TemplatesPath needs its trailing separator.
                var template = config.TemplatesPath + config.Point_Template + ".dwg";
                var error = importer.Import(template, db, tr, ref _definition);

                if (error != ErrorStatus.OK)
                {
                    log.FailedToImportTemplate(template, error);
                    return ObjectId.Null;
                }

                return _definition;
            }
        }
        ObjectId Parent => Blocks.ActiveSpace();

        private void FillAttributes(object sender, PointEventArgs e)
        {
            var block = e.entity as BlockReference;
            // A null or empty attribute name in the config skips that attribute.
            if (!string.IsNullOrEmpty(config.H_Attribute))
                block.SetAttribute(config.H_Attribute, e.Point.H.ToString(), tr);

            if (!string.IsNullOrEmpty(config.Number_Attribute))
                block.SetAttribute(config.Number_Attribute, e.Point.Nr, tr);
        }

        private void MarkAsDTMPoint(object sender, PointEventArgs e)
        {
            new PointBuilder(e.Point).Mark(e.entity, e.tr);
        }

        private void AddToRepo(object sender, PointEventArgs e)
        {
            PointsRepo.Add(e.Point);
        }

        private void AddToDrawn(object sender, EntityEventArgs e)
        {
            Drawn.Add(e.entity.ObjectId);
        }
    }
}
