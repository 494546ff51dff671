/*
 * Collects points from every block reference in the active document's model space that carries
 * application data, and appends them to Points. Each call appends again without clearing, so a
 * second Import adds the same points a second time.
 */
using DTM;
using DTM.Model;
using DTM.Services;
using System.Collections.Generic;
using ZWLibrary;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Services
{
    public class PointsImporterFromBlocksInModel : IPoints_Importer, IPoints_Provider
    {
        public List<DTM.Model.Point> Points { get; set; } = new List<DTM.Model.Point>();

        public void Import()
        {
            // The transaction only reads, so it is disposed without a commit.
            using (var tr = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {

                var ms = tr.GetObject(Blocks.ModelSpace(tr), OpenMode.ForRead) as BlockTableRecord;
                var items = ms.GetEnumerator();
                RXClass refclass = RXObject.GetClass(typeof(BlockReference));
                while (items.MoveNext())
                {
                    // Comparing the object class on the id skips other entity types without
                    // opening them.
                    if (items.Current.ObjectClass != refclass) continue;
                    var block = tr.GetObject(items.Current, OpenMode.ForRead) as BlockReference;
                    var p = PointBuilder.Create(block, tr);
                    if (p.HasValue)
                    {
                        Points.Add(p.Value);
                    }
                }
            }
        }
    }
}
