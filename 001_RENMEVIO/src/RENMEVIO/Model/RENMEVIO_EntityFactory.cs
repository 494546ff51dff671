/*
 * Builds the typed wrapper that matches an entity's type tag. Each overload ends in the
 * three-argument one. That overload reads the tag through DTM_Item_builder.TypeTag in the given
 * transaction, compares it with each known tag, and constructs the first matching wrapper with the
 * same transaction and open mode. An empty or unknown tag yields null, so callers filter by type.
 */
using DTM.Model;
using System;
using ZWLibrary;
using ZwSoft.ZwCAD.DatabaseServices;

using RENMEVIO.Services;

namespace RENMEVIO.Model
{
    public class RENMEVIO_EntityFactory
    {

        /// <summary>
        /// creates RENMEVIO_Item based on type of entity in id
        /// </summary>
        /// <param name="id">id of entity</param>
        /// <remarks>opened in the active transaction; without one, in a transaction of its own that is closed at once, so only its type may be used</remarks>
        public static RENMEVIO_Entity Create(ObjectId id)
        {
            var top = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.TransactionManager.TopTransaction;
            // Reuses the active document's top transaction when one is open, so the wrapper stays
            // usable for the caller.
            if (top != null) return Create(id, top, OpenMode.ForRead);

            var t = new Transactionable(null);
            t.StartTransaction();

            var e = Create(id, t.Tr, OpenMode.ForRead);

            t.CommitTransaction();
            
            return e;

        }

        public static RENMEVIO_Entity Create(ObjectId id, Transaction tr)
        {
            // Read-only open for callers that already hold a transaction.
            return Create(id, tr, OpenMode.ForRead);

        }

        public static RENMEVIO_Entity Create(ObjectId id, Transaction tr, OpenMode mode)
        {
            var tag = DTM_Item_builder.TypeTag(id, tr);

            // Entities without a tag, or with an empty one, are not wrapped.
            if (String.IsNullOrEmpty(tag)) return null;
            
            if (tag == AxisBuilder.TAG) return new RENMEVIO_Axis(id, tr, mode);
            if (tag == EdgeBuilder.TAG) return new RENMEVIO_Edge(id, tr, mode);
            if (tag == DescriptionBuilder.TAG) return new RENMEVIO_Description(id, tr, mode);
            if (tag == PointBuilder.TAG) return new RENMEVIO_Point(id, tr, mode);

            if (tag == CrossSectionAxisBuilder.TAG) return new RENMEVIO_CrossectionAxis(id, tr, mode);
            if (tag == CrossSectionBuilder.TAG) return new RENMEVIO_Crossection(id, tr, mode);
            if (tag == CrossectionProfileLineBuilder.TAG) return new RENMEVIO_CrossectionProfileLine(id, tr, mode);
            if (tag == CrossectionLabelBuilder.TAG) return new RENMEVIO_CrossectionLabel(id, tr, mode);
            if (tag == CrossectionHorizontalLineBuilder.TAG) return new RENMEVIO_CrossectionHorizontalLine(id, tr, mode);
            if (tag == CrossectionVerticalLineBuilder.TAG) return new RENMEVIO_CrossectionVerticalLine(id, tr, mode);
            if (tag == CrossectionFrameBuilder.TAG) return new RENMEVIO_CrossectionFrame(id, tr, mode);
            if (tag == CrossectionFrameXAttributeBuilder.TAG) return new RENMEVIO_CrossectionFrameXAttribute(id, tr, mode);
            if (tag == CrossectionFrameYAttributeBuilder.TAG) return new RENMEVIO_CrossectionFrameYAttribute(id, tr, mode);

            // These two tags are plain strings rather than builder constants; both map to wrappers
            // that have no members beyond their constructors.
            if (tag == "RENMEVIO_profile_HLine") return new RENMEVIO_OtherCurve(id, tr, mode);
            if (tag == "RENMEVIO_profile_Format") return new RENMEVIO_Format(id, tr, mode);

            // Tags not listed above also give null, the same result as a missing tag.
            return null;


        }


    }

}
