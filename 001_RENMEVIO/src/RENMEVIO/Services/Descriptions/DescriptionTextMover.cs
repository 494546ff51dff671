/*
 * Moves the text of description multileaders by one displacement vector while keeping each
 * leader's dogleg pointed toward the moved text. Update opens every item's entity for write in the
 * given transaction and adjusts it. Displacement, Transaction and Items must be set before calling
 * Update.
 */
using DTM.Model;
using System.Collections.Generic;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Geometry;
using RENMEVIO.Model;

namespace RENMEVIO.Services.Descriptions
{
    class DescriptionTextMover : IDescriptionUpdater
    {
        public Vector3d Displacement { get; internal set; }
        public Transaction Transaction { get; internal set; }
        public List<IDTM_Item> Items { get; internal set; }

        public void Update()
        {
            // Every item is cast to a description whose entity is opened as a multileader.
            foreach (RENMEVIO_Description item in this.Items)
            {
                Update(Transaction.GetObject(item.entity.ObjectId, OpenMode.ForWrite) as MLeader);
            }
        }

        public void Update(MLeader mLeader)
        {
            int index = 0;
            // Only the first leader line is handled. Its leader index is what SetDogleg needs.
            int mleaderIndex = mLeader.GetLeaderIndex(index);
            Point3d oldFirstvertex = mLeader.GetFirstVertex(index);
            Point3d oldTextLocation = mLeader.TextLocation;
            Point3d newTextLocation = oldTextLocation + this.Displacement;

            //textDirection - Stores the normalized vector of the default text direction. it points from left to right when viewed from default viewing direction
            Vector3d textDirection;
            Point3d newTextCenter;
            using (MText mText = mLeader.MText)
            {
                textDirection = mText.Direction.GetNormal();
                Extents3d extents = mText.GeometricExtents;
                // This is the centre of the text's current box moved by the same displacement,
                // which is where the text centre will end up.
                newTextCenter = extents.MinPoint + ((extents.MaxPoint - extents.MinPoint) * 0.5) + this.Displacement;
            }

            Vector3d dogleg1 = newTextCenter - oldFirstvertex;
            // The dogleg points along the text direction when the moved text centre lies ahead of
            // the first vertex, and the opposite way otherwise. For example, with direction
            // (1,0,0), the vertex at x=0 and the new centre at x=-4, the dot product is -4, so the
            // dogleg points along -x.
            Vector3d doglegDir = (dogleg1.DotProduct(textDirection)) >= 0 ? textDirection : -textDirection;

            mLeader.SetDogleg(mleaderIndex, doglegDir);
            mLeader.TextLocation = newTextLocation;
            // Marks the graphics as modified so the leader is redrawn with its new text position
            // and dogleg.
            mLeader.RecordGraphicsModified(true);
        }
    }
}
