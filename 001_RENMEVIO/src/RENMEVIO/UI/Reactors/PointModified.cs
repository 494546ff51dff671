/*
 * Base for reactors that watch a drawing database for changes to point entities and handle those
 * changes when the application goes idle. Enable hooks the database's open-for-modify and modified
 * events to subclass handlers, which queue ids through AddToModified; the first queued id
 * subscribes Application_Idle. On idle, the handler unsubscribes. Inside a document lock and one
 * transaction, it then passes each queued id to WasModified. Finally, Completed clears the queued
 * ids and stored old values. StartToEvaluate and Completed bracket that pass for subclasses.
 */
using System;
using System.Collections.Generic;
using RENMEVIO.Model;
using RENMEVIO.ImportPoints;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.ApplicationServices;
using Application = ZwSoft.ZwCAD.ApplicationServices.Core.Application;


namespace RENMEVIO.UI.Reactors
{
    abstract class PointModified
    {
        protected Database db;
        protected Document doc;
        protected bool idleRegistered = false;
        public Action<string> ErrorOcured;

        protected string POINTBLOCKNAME => "ZWGEO_PT";
        protected Dictionary<ObjectId, string> oldValues = new Dictionary<ObjectId, string>();
        protected HashSet<ObjectId> modified = new HashSet<ObjectId>();

        protected abstract void Db_ObjectOpenedForModify(object sender, ObjectEventArgs e);
        protected abstract void Db_ObjectModified(object sender, ObjectEventArgs e);
        protected void AddToModified(ObjectId objectId)
        {
            modified.Add(objectId);

            // This flag keeps the Idle handler subscribed at most once per cycle, however many ids
            // are queued.
            if (!idleRegistered)
            {
                Application.Idle += Application_Idle;
                idleRegistered = true;
            }
        }
        /// <summary>
        /// Enable does not unhook a database watched earlier. The Initialize methods call Disable
        /// before each switch.
        /// </summary>
        public void Enable(Document document)
        {
            doc = document;
            db = document.Database;

            db.ObjectOpenedForModify += Db_ObjectOpenedForModify;
            db.ObjectModified += Db_ObjectModified;
        }
        public void Disable()
        {
            if (db != null)
            {
                db.ObjectOpenedForModify -= Db_ObjectOpenedForModify;
                db.ObjectModified -= Db_ObjectModified;
            }
        }
        protected virtual void Application_Idle(object sender, EventArgs e)
        {
            Application.Idle -= Application_Idle;
            idleRegistered = false;

            // Values stored for objects that were opened but never modified are dropped here.
            if (modified.Count == 0)
            {
                oldValues.Clear();
                return;
            }

            try
            {
                StartToEvaluate();
                using (doc.LockDocument())

                using (var tr = db.TransactionManager.StartTransaction())
                {
                    foreach (var o in modified)
                    {
                        WasModified(o, tr);
                    }
                    tr.Commit();
                }
            }
            catch (Exception ex)
            {
                // Any exception during the pass is reported through ErrorOcured with its message,
                // and Completed still runs.
                ErrorOcured?.Invoke($"\nBłąd w PointModified: {ex.Message}");
                return;
            }
            finally
            {
                Completed();
            }
        }

        protected virtual void StartToEvaluate()
        { }

        protected virtual void Completed()
        {
            modified.Clear();
            oldValues.Clear();
        }
        protected virtual void WasModified(ObjectId id, Transaction tr)
        {
            if (id.IsErased || !id.IsValid)
                return;

            // For an attribute reference, the owning block reference is resolved. Only objects
            // that belong to a RENMEVIO_Point reach the typed WasModified, which still receives
            // the original entity.
            var itm = RENMEVIO_EntityFactory.Create(tr.GetObject(id, OpenMode.ForRead) is AttributeReference attr ? attr.OwnerId : id, tr);
            if (itm is RENMEVIO_Point == false)
                return;

            Entity ent = tr.GetObject(id, OpenMode.ForRead) as Entity;
            WasModified(ent, tr);
        }

        protected abstract void WasModified(Entity ent, Transaction tr);

    }
}
