using System;
using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // The block table of the working drawing. Reads go through the transaction in progress (the top one),
    // or through a short transaction of their own when none is open (InTopTransaction); ByName(name) needs one
    // in progress, as the definition it returns must stay open.
    public static class Blocks
    {
        /// <summary>
        /// An empty name gives false without opening a transaction.
        /// </summary>
        public static bool Has(string blockName) =>
            !string.IsNullOrEmpty(blockName) && InTopTransaction(tr => Table(tr).Has(blockName));

        // the block definition named so, open for read in the transaction in progress; null if there is none
        public static BlockTableRecord ByName(string name) => ByName(name, db.TransactionManager.TopTransaction);

        public static BlockTableRecord ByName(string name, Transaction tr)
        {
            if (string.IsNullOrEmpty(name))
                return null;
            var table = Table(tr);
            // A missing name gives null instead of letting the table's indexer throw.
            return table.Has(name) ? tr.GetObject(table[name], OpenMode.ForRead) as BlockTableRecord : null;
        }

        // the space new entities go to (model space, or the current layout)
        public static ObjectId ActiveSpace() => db.CurrentSpaceId;

        public static ObjectId ModelSpace(Transaction tr) => Table(tr)[BlockTableRecord.ModelSpace];

        private static BlockTable Table(Transaction tr) => (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);

        // the work done in the working drawing's transaction in progress (the top one), or, when none is open,
        // in a short transaction of its own, committed when the work succeeds
        internal static T InTopTransaction<T>(Func<Transaction, T> work)
        {
            var top = db.TransactionManager.TopTransaction;
            // Work done in the top transaction leaves committing to whoever opened it.
            if (top != null)
                return work(top);
            using (var tr = db.TransactionManager.StartTransaction())
            {
                // If the work throws, the transaction is disposed without Commit, which aborts it.
                var result = work(tr);
                tr.Commit();
                return result;
            }
        }

        /// <summary>
        /// The working database, which need not be the active document's database.
        /// </summary>
        private static Database db => HostApplicationServices.WorkingDatabase;
    }
}
