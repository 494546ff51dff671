/*
 * Base for operations on a single cross-section block reference inside a transaction owned by the
 * caller. Subclasses implement Evalute. They reach the reference through Blok and its block
 * definition through Definition, and both are reopened read-only from Tr on every access.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Services
{
    abstract class Crossection_updater_base
    {
        protected ObjectId Crossection;
        internal abstract void Evalute();
        protected Transaction Tr { get; }
        protected Crossection_updater_base(ObjectId crossecion, Transaction tr)
        {
            Crossection = crossecion;
            Tr = tr;
        }
        protected BlockReference Blok
        {
            get
            {
                return Tr.GetObject(Crossection, OpenMode.ForRead) as BlockReference;
            }
        }
        protected BlockTableRecord Definition
        {
            get
            {
                return Tr.GetObject(Blok.BlockTableRecord, OpenMode.ForRead) as BlockTableRecord;
            }
        }
    }
}
