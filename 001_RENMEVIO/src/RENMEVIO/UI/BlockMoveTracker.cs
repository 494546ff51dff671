/*
 * Watches block references in open drawings and raises BlockMoved when an edit leaves a block at a
 * different Position. Activate hooks the document manager and attaches the database of every open
 * document. Each attached document gets a DocState, held in two dictionaries: one keyed by
 * Document and one keyed by Database, so database events can find their state from the sender. A
 * block's position is captured when it is first opened for modify, compared on the matching
 * modified event, and then dropped. Deactivate, also reached through Dispose, detaches every
 * document and then removes the manager handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using Core = ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.UI
{
    /// <summary>
    /// Detektuje pomeranje blokova u svim otvorenim dokumentima.
    /// 
    /// Rešenje: čuvaj staru poziciju u Dictionary[ObjectId] pri OpenedForModify,
    /// na Modified uporedi i raisuj event.
    /// </summary>
    public class BlockMoveTracker : IDisposable
    {
        /// <summary>
        /// Shared tracker used by the commands below and by PointMoveReactor. Handlers added to
        /// BlockMoved stay attached across Deactivate, because only database and manager
        /// subscriptions are removed.
        /// </summary>
        public static BlockMoveTracker Instance { get; } = new BlockMoveTracker();

        public event Action<BlockMoveEventArgs> BlockMoved;

        public bool IsActive { get; private set; }
        public bool TrackNewDocuments { get; set; } = true;
        public int DocumentCount => _docs.Count;
        /// <summary>
        /// This is a live view of the tracked documents. Enumerating it while documents are
        /// attached or detached throws, so copy it first.
        /// </summary>
        public IEnumerable<Document> Documents => _docs.Keys;

        readonly Dictionary<Document, DocState> _docs = new Dictionary<Document, DocState>();
        /// <summary>
        /// Database-keyed index of the same DocState objects. Database events report the Database
        /// as sender, and StateOf resolves it through this index.
        /// </summary>
        readonly Dictionary<Database, DocState> _byDb = new Dictionary<Database, DocState>();
        bool _collectionSubscribed;
        bool _disposed;

        public void Activate()
        {
            // A second Activate does nothing, so the manager handlers are never subscribed twice.
            if (IsActive) return;
            var dm = Core.Application.DocumentManager;
            dm.DocumentCreated += OnDocumentCreated;
            dm.DocumentActivated += OnDocumentActivated;
            dm.DocumentToBeDestroyed += OnDocumentToBeDestroyed;
            _collectionSubscribed = true;
            // Documents already open are attached here; later ones arrive through DocumentCreated
            // or DocumentActivated.
            foreach (Document doc in dm)
                AttachDocument(doc);
            IsActive = true;
        }

        private void Print(string msg)
        {
            ZWLibrary.ZWPrinter.Print(msg);
        }

        public void Deactivate()
        {
            if (!IsActive) return;
            // Keys are copied with ToList because DetachDocument removes entries from _docs during
            // the loop.
            foreach (var doc in _docs.Keys.ToList())
                DetachDocument(doc);
            if (_collectionSubscribed)
            {
                var dm = Core.Application.DocumentManager;
                dm.DocumentCreated -= OnDocumentCreated;
                dm.DocumentActivated -= OnDocumentActivated;
                dm.DocumentToBeDestroyed -= OnDocumentToBeDestroyed;
                _collectionSubscribed = false;
            }
            IsActive = false;
        }

        void OnDocumentCreated(object sender, DocumentCollectionEventArgs e)
        {
            if (TrackNewDocuments) AttachDocument(e.Document);
        }

        /// <summary>
        /// Activation also attaches. A document created while TrackNewDocuments was false is picked
        /// up the first time it is activated after the flag is back to true. Documents already
        /// tracked are ignored by AttachDocument.
        /// </summary>
        void OnDocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            if (TrackNewDocuments) AttachDocument(e.Document);
        }

        void OnDocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            DetachDocument(e.Document);
        }

        void AttachDocument(Document doc)
        {
            // Null and already tracked documents are skipped, which keeps each database subscribed
            // at most once.
            if (doc == null || _docs.ContainsKey(doc)) return;
            var st = new DocState { Doc = doc, Db = doc.Database };
            st.Db.ObjectOpenedForModify += OnObjectOpenedForModify;
            st.Db.ObjectModified += OnObjectModified;
            _docs[doc] = st;
            _byDb[st.Db] = st;
        }

        void DetachDocument(Document doc)
        {
            if (doc == null || !_docs.TryGetValue(doc, out var st)) return;
            st.Db.ObjectOpenedForModify -= OnObjectOpenedForModify;
            st.Db.ObjectModified -= OnObjectModified;
            // Pending positions are cleared so that a later reattach starts without stale entries.
            st.PendingOldPositions.Clear();
            _byDb.Remove(st.Db);
            _docs.Remove(doc);
        }

        DocState StateOf(object sender)
        {
            // Returns null for events from databases that are not attached, and both handlers then
            // ignore the event.
            if (sender is Database db && _byDb.TryGetValue(db, out var st)) return st;
            return null;
        }

        void OnObjectOpenedForModify(object sender, ObjectEventArgs e)
        {
            try
            {
                var st = StateOf(sender);
                if (st == null) return;
                // Only block references are tracked. If the same block is opened again before
                // ObjectModified, the earlier position is kept, so the event reports where the
                // block stood before the whole edit.
                if (!(e.DBObject is BlockReference bref)) return;
                // čuvaj staru poziciju samo ako je još nema u Dictionary
                if (!st.PendingOldPositions.ContainsKey(bref.ObjectId))
                    st.PendingOldPositions[bref.ObjectId] = bref.Position;
            }
            catch (System.Exception ex) { ZWLibrary.ZWPrinter.Print("[BlockMoveTracker] OpenedForModify: " + ex.Message); }
        }

        void OnObjectModified(object sender, ObjectEventArgs e)
        {
            try
            {
                var st = StateOf(sender);
                if (st == null) return;
                if (!(e.DBObject is BlockReference bref)) return;

                ObjectId id = bref.ObjectId;
                // No pending entry means the open was not seen, for example when the document was
                // attached mid-edit. In that case nothing is raised.
                if (!st.PendingOldPositions.TryGetValue(id, out Point3d oldPos)) return;
                // The entry is removed before the comparison, so the next edit of the same block
                // captures a fresh start even when this edit did not move it.
                st.PendingOldPositions.Remove(id);

                Point3d newPos = bref.Position;  // glavna pozicija, ne INSBASE
                // Changes that keep Position equal within Tolerance.Global raise nothing. A move
                // from (0,0,0) to (5,0,0) passes and is reported with both points.
                if (oldPos.IsEqualTo(newPos, Tolerance.Global)) return;

                OnBlockMoved(st, new BlockMoveEventArgs
                {
                    Document = st.Doc,
                    BlockId = id,
                    BlockName = ResolveName(bref),
                    OldPosition = oldPos,
                    NewPosition = newPos,
                    BlockHandle = bref.Handle
                });
            }
            catch (System.Exception ex) { ZWLibrary.ZWPrinter.Print("[BlockMoveTracker] ObjectModified: " + ex.Message); }
        }

        static string ResolveName(BlockReference bref)
        {
            try
            {
                // Plain references use their own Name. Dynamic ones read the name of the
                // BlockTableRecord behind DynamicBlockTableRecord in a short read transaction, and
                // any failure falls back to bref.Name.
                if (!bref.IsDynamicBlock) return bref.Name;
                using (var tr = bref.Database.TransactionManager.StartTransaction())
                {
                    var btr = (BlockTableRecord)tr.GetObject(bref.DynamicBlockTableRecord, OpenMode.ForRead);
                    string name = btr.Name;
                    tr.Commit();
                    return name;
                }
            }
            catch { return bref.Name; }
        }

        /// <summary>
        /// Raises BlockMoved synchronously, inside the database's ObjectModified callback. st is
        /// passed for overrides and is not used here.
        /// </summary>
        protected virtual void OnBlockMoved(DocState st, BlockMoveEventArgs e)
        {
            BlockMoved?.Invoke(e);
        }

        public void Dispose()
        {
            // Dispose only deactivates and leaves BlockMoved subscribers attached; the flag makes
            // a second call do nothing.
            if (_disposed) return;
            Deactivate();
            _disposed = true;
        }

        public sealed class DocState
        {
            public Document Doc;
            public Database Db;
            /// <summary>
            /// Old positions of blocks opened for modify and not yet reported, keyed by ObjectId.
            /// </summary>
            public readonly Dictionary<ObjectId, Point3d> PendingOldPositions = new Dictionary<ObjectId, Point3d>();
        }
    }

    public class BlockMoveCommands
    {
        [CommandMethod("BLOCKMOVE_TRACK_ON")]
        public void TrackOn()
        {
            var tracker = BlockMoveTracker.Instance;
            // Removing before adding keeps repeated BLOCKMOVE_TRACK_ON runs from stacking the same
            // handler.
            tracker.BlockMoved -= CustomBlockMoveHandler;
            tracker.BlockMoved += CustomBlockMoveHandler;
            tracker.Activate();
        }

        [CommandMethod("BLOCKMOVE_TRACK_OFF")]
        public void TrackOff()
        {
            var tracker = BlockMoveTracker.Instance;
            tracker.BlockMoved -= CustomBlockMoveHandler;
            // Deactivate stops tracking for every subscriber of the shared instance, including
            // PointMoveReactor.UpdateAxis when it is registered.
            tracker.Deactivate();
        }

        public static void CustomBlockMoveHandler(BlockMoveEventArgs e) { }
    }
}
