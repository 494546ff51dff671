/*
 * Moves the listed entities onto a named layer, remembers each original layer, and locks that
 * layer; UnDecorate reverses this. Hooks run in subscription order. On Decorate the transaction is
 * saved, the layer is found or created, the entities are moved, and the layer is locked before
 * commit. On UnDecorate the layer is reopened and unlocked, each entity's layer is restored, and
 * the layer is erased before commit.
 */
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public class EntitiesTemplLocker : EntitesDecorator
    {
        private string LayerName{ get; }
        /// <summary>
        /// Maps each entity id to its original layer name; UnDecorate looks ids up here, so
        /// Decorate must have run first on the same instance, or the lookup throws
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<ObjectId, string> StateMem = new Dictionary<ObjectId, string>();

        public EntitiesTemplLocker(string layerName, List<ObjectId> items):base(items)
        {
            LayerName = layerName;
            TransactionStarted += SaveTransaction;
            TransactionStarted += InitTempLayer;
            DecorateWillBeCommit += LockLayer;
            UnDecorateTransactionStarted += UnLockTempLayer;
            UnDecorateWillBeCommit += EraseTempLayer;
        }

        private void SaveTransaction(Transaction tr)
        {
            _tr = tr;
        }
        Transaction _tr { get; set; }

        public override void Decorate()
        {
            // Cleared so a second Decorate does not keep entries from an earlier run.
            StateMem.Clear();
            base.Decorate();
        }

        private void LockLayer()
        {
            tmplay.IsLocked = true;
        }
        private LayerTableRecord tmplay { get; set; }
        private void InitTempLayer(Transaction tr)
        {
            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForRead) as LayerTable;
            if (lt.Has(LayerName))
            {
                // An existing layer is reused and opened for write so that LockLayer can set
                // IsLocked.
                tmplay= tr.GetObject(lt[LayerName], OpenMode.ForWrite) as LayerTableRecord;
                return;
            }
            tmplay = new LayerTableRecord();
            tmplay.Name = LayerName;
            // The table was opened for read, so it must be upgraded before a record can be added.
            lt.UpgradeOpen();
            lt.Add(tmplay);
            tr.AddNewlyCreatedDBObject(tmplay, true);
        }

        protected override void Decorate(Entity ent)
        {
            StateMem[ent.ObjectId] = ent.Layer;
            ent.Layer = LayerName;
        }

        protected override void UnDecorate(Entity ent)
        {
            ent.Layer = StateMem[ent.ObjectId];
        }

        private void UnLockTempLayer(Transaction tr)
        {
            var lt = tr.GetObject(db.LayerTableId, OpenMode.ForWrite) as LayerTable;
            // The layer is reopened in the current transaction so its lock flag can be changed
            // within it.
            tmplay = tr.GetObject(lt[LayerName], OpenMode.ForWrite) as LayerTableRecord;
            if(tmplay != null)
                tmplay.IsLocked = false;
        }

        private void EraseTempLayer()
        {
            if (tmplay != null)
                tmplay.Erase();
        }
    }
}
