/*
 * Base for tagging drawing entities as typed items through extended data stored under the
 * application name. Subclasses supply ItemTag. Mark saves the data buffer, which begins with the
 * application name and an "ItemTag=<tag>" string, and subclasses may append further entries.
 * IsMarked checks an entity for this builder's tag, and the static TypeTag reads back whatever tag
 * an entity carries.
 */
using DTM.Model;
using DTM.Services;
using System;
using ZWLibrary;
using RENMEVIO.Model;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    public abstract class DTM_Item_builder
    {
        protected abstract string ItemTag();
        internal virtual void Mark(Entity entity,Transaction tr)
        {
            // A null entity is ignored, so callers can pass the result of an "as" cast directly.
            if (entity is null) return;
            XData.Save(entity, data, RENMEVIO_Application.Name,tr);
        }
        protected virtual ResultBuffer data
        {
            get
            {
                // The application name must be the first entry, because extended data is grouped
                // under its registered application.
                var rb = new ResultBuffer
                    (new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataRegAppName), RENMEVIO_Application.Name));
                rb.Add(new TypedValue(Convert.ToInt32(DxfCode.ExtendedDataAsciiString), "ItemTag=" + ItemTag()));
                return rb;
            }
        }
        public virtual bool IsMarked(Entity entity, Transaction tr)
        {
            // Returns false when the entity carries no data for the application, or when none of
            // its strings contains this builder's tag.
            var rb = XData.Get(entity, RENMEVIO_Application.Name);
            if (rb is null) return false;

            if (!IsTypeTagged(rb)) return false;

            return true;
        }
        public virtual bool IsMarked(ObjectId id)
        {
            // Opens and disposes a short transaction of its own for callers that hold only an id.
            // Nothing is written, so it is never committed.
            using (var tr = HostApplicationServices.WorkingDatabase.TransactionManager.StartTransaction())
            {

                var entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                return IsMarked(entity, tr);
            }
        }
        protected bool IsTypeTagged(ResultBuffer rb)
        {
            var items = rb.GetEnumerator();
            while (items.MoveNext())
            {
                if (items.Current.TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                {
                    // Matching is by substring. Any ASCII entry containing the tag counts; for
                    // example, "ItemTag=RENMEVIO_Edge" matches the tag "RENMEVIO_Edge".
                    if (items.Current.Value.ToString().Contains(ItemTag()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static string TypeTag(ObjectId id, Transaction tr)
        {
            try
            {
                var entity = tr.GetObject(id, OpenMode.ForRead) as Entity;
                var rb = XData.Get(entity, RENMEVIO_Application.Name);
                if (rb is null) return "";
                var items = rb.GetEnumerator();
                while (items.MoveNext())
                {
                    if (items.Current.TypeCode == (short)DxfCode.ExtendedDataAsciiString)
                    {
                        var data = items.Current.Value.ToString();
                        if (data.StartsWith("ItemTag"))
                        {
                            // Only an entry that splits into exactly two parts is accepted.
                            // "ItemTag=A" gives "A", while "ItemTag=A=B" has three parts and is
                            // skipped.
                            var bits = data.Split('=');
                            if (bits.Length == 2)
                            {
                                return bits[1];
                            }
                        }
                    }
                }
                return "";
            }
            catch (Exception)
            {
                // Any failure, such as an id that cannot be opened, gives the same empty string as
                // an untagged entity.
                return "";
            }
        }
    }
}
