/*
 * Applies drawing decorations to entities through a composite. Decorator is the base type with a
 * single Decorate step. Decorators runs a list of decorators in the order they were added, raises
 * start and completion events around the run, and stops at the first status that is not OK. Two
 * concrete decorators set the linetype: one loads a named linetype from a file when the drawing
 * lacks it, and the other sets continuous. Drawn reports the ids that the decorators produced.
 */
using System;
using System.Collections.Generic;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;

namespace RENMEVIO.Services.Decorators
{
    public abstract class Decorator
    {
        public ObjectId Space;
        /// <summary>
        /// The composite raises this before any child runs, passing the entity and the transaction.
        /// </summary>
        public EventHandler<EntityEventArgs> DecorationWillStart;
        public EventHandler<EntityEventArgs> DecorationComplete;

        /// <summary>
        /// The transaction is passed by ref, so a decorator can replace it; the composite hands the
        /// same reference to each child in turn, so later children see any replacement.
        /// </summary>
        public abstract ErrorStatus Decorate(Entity entity, ref Transaction tr);
        /// <summary>
        /// The base reports nothing drawn, returning a new empty collection on every read.
        /// </summary>
        public virtual ObjectIdCollection Drawn => new ObjectIdCollection();

        public virtual ErrorStatus OnDrawComplete() { return ErrorStatus.OK; }


    }
    public class Decorators : Decorator
    {
        protected List<Decorator> _decorators = new List<Decorator>();

        public override ErrorStatus Decorate(Entity entity, ref Transaction tr)
        {
            // Fired before the loop, so listeners see the entity before any child has changed it.
            DecorationWillStart?.Invoke(this, new EntityEventArgs(entity, ref tr));
            foreach (Decorator d in this._decorators)
            {
                if (d.Drawn != null && this.Drawn != null)
                {
                    this.Drawn.Add(d.Drawn);
                }
                ErrorStatus es = d.Decorate(entity, ref tr);
                // The first failing child stops the chain and its status is returned unchanged.
                // DecorationComplete is then not raised, and changes made by the earlier children
                // stay on the entity.
                if (es != ErrorStatus.OK)
                    return es;
            }
            DecorationComplete?.Invoke(this, new EntityEventArgs(entity, ref tr));
            return ErrorStatus.OK;
        }

        public void Add(Decorator d)
        {
            this._decorators.Add(d);
        }

        /// <summary>
        /// Merges the children's ids in child order, dropping duplicates and invalid ids. For
        /// example, children that drew {A, B} and {B, C} give {A, B, C}.
        /// </summary>
        public override ObjectIdCollection Drawn
        {
            get
            {
                ObjectIdCollection drawn = new ObjectIdCollection();
                for (int i = 0; i < this._decorators.Count; i++)
                {
                    foreach (ObjectId id in this._decorators[i].Drawn)
                    {
                        if (!drawn.Contains(id) && id.IsValid)
                        {
                            drawn.Add(id);
                        }
                    }
                }
                return drawn;
            }
        }
    }

    class DeLinetype : Decorator
    {
        string lineTypeName;
        string linetypesLocation;

        public DeLinetype(string LtName, string ltPath)
        {
            lineTypeName = LtName;
            linetypesLocation = ltPath;
        }

        /// <summary>
        /// Looks the linetype up in the active document's table. If it is missing, the linetype is
        /// loaded from the file and the same table object is queried again. A null id is returned
        /// when the linetype is still absent.
        /// </summary>
        public ObjectId LT(ref Transaction tr)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            LinetypeTable lt = tr.GetObject(db.LinetypeTableId, OpenMode.ForRead) as LinetypeTable;
            if (lt.Has(lineTypeName))
            {
                return lt[lineTypeName];
            }
            else
            {
                db.LoadLineTypeFile(lineTypeName, linetypesLocation);
                if (lt.Has(lineTypeName))
                {
                    return lt[lineTypeName];
                }
            }
            return ObjectId.Null;
        }

        public override ErrorStatus Decorate(Entity entity, ref Transaction tr)
        {
            // The assigned id is null when the linetype could not be found or loaded, and OK is
            // returned either way.
            entity.LinetypeId = this.LT(ref tr);
            return ErrorStatus.OK;
        }
    }

    class DeLinetypeContinous : Decorator
    {
        public override ErrorStatus Decorate(Entity entity, ref Transaction tr)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            Database db = doc.Database;
            // The continuous linetype comes from the active document's database, not from the
            // entity's own database.
            entity.LinetypeId = db.ContinuousLinetype;
            return ErrorStatus.OK;
        }
    }
}
