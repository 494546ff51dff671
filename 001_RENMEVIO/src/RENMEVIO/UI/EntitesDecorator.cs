/*
 * Applies and reverts a per-entity change over a list of object ids, each pass inside one
 * transaction on the drawing's database. Subclasses supply the per-entity step. They may also
 * attach hooks that run right after the transaction starts and just before it commits, so they can
 * prepare or finish shared objects within that same transaction.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public abstract class EntitesDecorator
    {
        protected List<ObjectId> Items;
        protected Action<Transaction> TransactionStarted;
        protected Action DecorateWillBeCommit;

        protected Action<Transaction> UnDecorateTransactionStarted;
        protected Action UnDecorateWillBeCommit;


        protected abstract void Decorate(Entity ent);
        protected abstract void UnDecorate(Entity ent);
        /// <summary>
        /// Captured once, from the document active at construction; later calls keep using that
        /// database even if another drawing becomes active.
        /// </summary>
        protected Database db { get; } = ZwSoft.ZwCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
        public EntitesDecorator(List<ObjectId> items)
        {
            Items = items;
        }

        public virtual void Decorate()
        {
            // A null or empty list starts no transaction, so none of the hooks run either.
            if (Items == null || Items.Count == 0)
                return;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                TransactionStarted?.Invoke(tr);
                Items.ForEach(id =>
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                    Decorate(ent);
                });
                // Runs before Commit so whatever the hook changes is committed together with the
                // entity changes.
                DecorateWillBeCommit?.Invoke();
                tr.Commit();
            }
        }

        public void UnDecorate()
        {
            if (Items == null || Items.Count == 0)
                return;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                UnDecorateTransactionStarted?.Invoke(tr);
                Items.ForEach(id =>
                {
                    Entity ent = tr.GetObject(id, OpenMode.ForWrite) as Entity;
                    UnDecorate(ent);
                });
                UnDecorateWillBeCommit?.Invoke();
                tr.Commit();
            }
        }
    }
}
