/*
 * Inserts a frame block at the origin into the given cross-section block definition, first
 * importing the frame definition from a template drawing when the current drawing lacks it.
 * Decorate reads FrameDef, which finds the block by the name under config key "Template" or
 * imports it into the active document's database within the shared transaction. If the import
 * fails, es keeps the error, Decorate logs the template path with it and Frame stays unset;
 * otherwise es takes the insert result.
 */
using DTM.Profile;
using Library.Decorable;
using Library;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;

namespace RENMEVIO.Crossections
{
    internal class AddDrawingFrame : IDecorable, IEntityProvider
    {
        public BlockReference Frame { get; set; }
        
        private BlockTableRecord przekrojDef;
        private Transaction tr;
        private Config config;
        private DrawProfileLog log;
        public ErrorStatus es;

        public AddDrawingFrame(BlockTableRecord definition, Transaction t, Config cfg, DrawProfileLog l)
        {
            przekrojDef     = definition;
            tr              = t; 
            config          = cfg;
            log             = l;
        }

        public void Decorate()
        {
            // FrameDef is computed on every read, so this check and the insert below each repeat
            // the lookup.
            if (this.FrameDef == null)
            {
                log.Print($"! {this.frameTemplatePath} {this.es}");
                return;
            }
            Frame = new BlockReference(Point3d.Origin, this.FrameDef.ObjectId);
            this.es = new BlockInserter(Frame, this.przekrojDef.ObjectId, tr).Insert();
        }

        private BlockTableRecord FrameDef {
            get
            {
                if (Blocks.Has(this.BlockDefName))
                {
                    return Blocks.ByName(this.BlockDefName);
                }
            
                BlockImporter bImp = new BlockImporter();
                ObjectId oId = new ObjectId();
                Database curDb = Core.Application.DocumentManager.MdiActiveDocument.Database;
                var res = bImp.Import(this.frameTemplatePath, curDb, tr, ref oId);
                
                if (res != ErrorStatus.OK)
                {
                    this.es = res;
                    return null;
                }
                return Blocks.ByName(this.BlockDefName);
            }
        }
        public string BlockDefName => config.AsString("Template");
        /// <summary>
        /// No separator is added after TemplatesPath, so it must end with one; a name "A3" gives
        /// TemplatesPath + "Crossections\A3.dwg".
        /// </summary>
        public string frameTemplatePath => RENMEVIO_Application.TemplatesPath + "Crossections"+ "\\" + this.BlockDefName + ".dwg";

        public Entity Entity => this.Frame;

        public ObjectId ObjectId => this.Entity.ObjectId;
    }
}
