// Stand-in for ZWCAD: the application services (ZwSoft.ZwCAD.ApplicationServices and .Core): documents, their command
// events, the Idle event and the system variables, all in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;

namespace ZwSoft.ZwCAD.ApplicationServices
{
    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public static class Application
    {
        public static DocumentCollection DocumentManager => Core.Application.DocumentManager;
    }

    public sealed class CommandEventArgs : EventArgs
    {
        internal CommandEventArgs(string globalCommandName)
        {
            GlobalCommandName = globalCommandName;
        }

        // Upper case, without the "_" / "." prefixes.
        public string GlobalCommandName { get; }
    }

    public sealed class DocumentCollectionEventArgs : EventArgs
    {
        internal DocumentCollectionEventArgs(Document document)
        {
            Document = document;
        }

        public Document Document { get; }
    }

    /// <summary>
    /// LockDocument locks nothing in this stub and Dispose does nothing, unlike ZWCAD, where the
    /// document stays locked until the lock is disposed.
    /// </summary>
    public sealed class DocumentLock : IDisposable
    {
        internal DocumentLock()
        {
        }

        public void Dispose()
        {
        }
    }

    public sealed class TransactionManager : DatabaseServices.TransactionManager
    {
        internal TransactionManager(Database db)
            : base(db)
        {
        }
    }

    public sealed class Document
    {
        internal Document(Database db)
        {
            Database = db;
            Editor = new Editor(this);
            TransactionManager = new TransactionManager(db);
        }

        public Database Database { get; }

        public Editor Editor { get; }

        public TransactionManager TransactionManager { get; }

        public DocumentLock LockDocument() => new DocumentLock();

        public event CommandEventHandler CommandWillStart;

        public event CommandEventHandler CommandEnded;

        public event CommandEventHandler CommandCancelled;

        internal void OnCommandWillStart(string name) => CommandWillStart?.Invoke(this, new CommandEventArgs(name));

        internal void OnCommandEnded(string name) => CommandEnded?.Invoke(this, new CommandEventArgs(name));

        internal void OnCommandCancelled(string name) => CommandCancelled?.Invoke(this, new CommandEventArgs(name));
    }

    public sealed class DocumentCollection : IEnumerable
    {
        private readonly List<Document> _documents = new List<Document>();
        private Document _active;

        internal DocumentCollection()
        {
        }

        public Document MdiActiveDocument => _active;

        public event DocumentCollectionEventHandler DocumentCreated;

        public event DocumentCollectionEventHandler DocumentActivated;

        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        public IEnumerator GetEnumerator() => _documents.ToList().GetEnumerator();

        internal IReadOnlyList<Document> Documents => _documents;

        // A new document becomes the active one before DocumentCreated, then DocumentActivated follows.
        internal void Add(Document document)
        {
            _documents.Add(document);
            _active = document;
            HostApplicationServices.WorkingDatabase = document.Database;
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(document));
            Activate(document, true);
        }

        internal void Activate(Document document, bool force = false)
        {
            if (document == null || !_documents.Contains(document) || (!force && document == _active))
            {
                return;
            }
            _active = document;
            HostApplicationServices.WorkingDatabase = document.Database;
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(document));
        }

        internal void Close(Document document)
        {
            if (!_documents.Contains(document))
            {
                return;
            }
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(document));
            _documents.Remove(document);
            if (_active == document)
            {
                _active = null;
                if (_documents.Count > 0)
                {
                    Activate(_documents[_documents.Count - 1]);
                }
                else
                {
                    HostApplicationServices.WorkingDatabase = null;
                }
            }
        }
    }
}

namespace ZwSoft.ZwCAD.ApplicationServices.Core
{
    public static class Application
    {
        /// <summary>
        /// Only these four system variables exist in this stub, so any other name throws
        /// InvalidInput on get and on set; ZWCAD knows its full set of system variables.
        /// </summary>
        private static readonly Dictionary<string, object> Variables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            ["PICKBOX"] = (short)3,
            ["OSMODE"] = 4133,
            ["FILEDIA"] = 1,
            ["DIMBLK"] = "",
        };

        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();

        public static event EventHandler Idle;

        // Raised again while handlers were added during it: the host is still idle after they ran.
        internal static void RaiseIdle()
        {
            var raised = new HashSet<Delegate>();
            while (Idle != null && Idle.GetInvocationList().Count(raised.Add) > 0)
            {
                Idle.Invoke(null, EventArgs.Empty);
            }
        }

        public static object GetSystemVariable(string name)
        {
            if (name == null || !Variables.TryGetValue(name, out var value))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            return value;
        }

        public static void SetSystemVariable(string name, object value)
        {
            if (name == null || !Variables.TryGetValue(name, out var old))
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            object converted;
            try
            {
                converted = old is string ? Convert.ToString(value, CultureInfo.InvariantCulture) ?? "" : Convert.ChangeType(value, old.GetType(), CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {
                throw new Runtime.Exception(Runtime.ErrorStatus.InvalidInput);
            }
            if (string.Equals(name, "DIMBLK", StringComparison.OrdinalIgnoreCase))
            {
                var block = ((string)converted).Trim();
                if (block.Length > 0)
                {
                    EnsureArrowBlock(block);
                }
                converted = block;
            }
            Variables[name] = converted;
        }

        private static Database ActiveDatabase => DocumentManager.MdiActiveDocument?.Database ?? HostApplicationServices.WorkingDatabase;

        // Setting DIMBLK to an arrowhead name ("_NONE", "_DOT", ...) creates its block definition if the drawing lacks it.
        private static void EnsureArrowBlock(string name)
        {
            var db = ActiveDatabase;
            if (db == null)
            {
                return;
            }
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                if (!blocks.Has(name))
                {
                    blocks.UpgradeOpen();
                    var record = new BlockTableRecord { Name = name };
                    blocks.Add(record);
                    tr.AddNewlyCreatedDBObject(record, true);
                }
                tr.Commit();
            }
        }
    }
}
