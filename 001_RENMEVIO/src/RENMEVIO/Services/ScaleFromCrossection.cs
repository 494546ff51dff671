/*
 * Reads a scale factor from a cross-section frame block. The constructor opens the block reference
 * in its own transaction and passes each attribute through the entity factory. The text of a frame
 * attribute it recognises is then converted into Scale.
 */
using DTM.Model;
using DTM.Services;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using RENMEVIO.Model;

namespace RENMEVIO.Services
{
    public class ScaleFromCrossection
    {
        public ScaleFromCrossection(ObjectId id)
        {
            using (Transaction tr = Application.DocumentManager.MdiActiveDocument.TransactionManager.StartTransaction())
            {
                BlockReference br = tr.GetObject(id, OpenMode.ForRead) as BlockReference;
                foreach (ObjectId oid in br.AttributeCollection)
                {
                    RENMEVIO_CrossectionFrameXAttribute ca = RENMEVIO_EntityFactory.Create(oid, tr, OpenMode.ForRead) as RENMEVIO_CrossectionFrameXAttribute;
                    // When several attributes match, the last one wins; when none match, Scale
                    // stays 0.
                    if (ca != null)
                    {
                        Scale = ScaleConverter.ToScaleFactor((ca.entity as AttributeReference).TextString);
                    }
                }
                // Only reads are made here, so the transaction ends without a commit.
                tr.Dispose();
            }
        }

        public double Scale { get; set; }
    }
}
