/*
 * Base for commands that change each selected multileader, optionally guided by a base
 * description. Evaluate runs the multi-selector. Subclasses subscribe its event to
 * Update(ObjectId), which opens each picked leader for write, passes it to the abstract Update and
 * commits.
 */
using System.Linq;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using RENMEVIO.Services;

namespace RENMEVIO.Commands
{
    public abstract class DescriptionsFormat_cmd : DTM_Item_base_cmd
    {
        internal LetUserSelectSingleDescription BaseDescriptionSelector;
        internal LetUserSelectManyDescriptions DescriptionsToFormatSelector;

        protected override void Evaluate()
        {
            this.DescriptionsToFormatSelector.Select();
        }

        protected ObjectId Format {
            get { return this.BaseDescriptionSelector.Description;}
        }

        

        protected virtual void Update(ObjectId id)
        {
            using (var tr = this.doc.Database.TransactionManager.StartTransaction())
            {
                var desc = tr.GetObject(id, OpenMode.ForWrite) as MLeader;
                this.Update(desc,tr);
                tr.Commit();
            }
        }

        protected abstract void Update(MLeader mleader,Transaction tr);

        #region helpers

        /// <summary>
        /// Opens the base description read-only through the caller's transaction, so
        /// BaseDescriptionSelector must be set.
        /// </summary>
        protected MLeader source(Transaction tr)
        {
            return tr.GetObject(this.Format, OpenMode.ForRead) as MLeader;
        }

        #endregion
    }
}
