/*
 * Appends a kilometrage label, measured along an axis, to the text of multileader descriptions.
 * The base command is limited to MULTILEADER entities. After its Evaluate, Update walks the chosen
 * items and appends " km " plus the label computed at each description's position on Axis. Items
 * come from objects the user picked, through CreateSelector. They can also come through
 * FindItemsToSelection, which takes every description lying on a chosen polyline axis.
 */
using System;
using Exception = System.Exception;
using DTM.Model;
using RENMEVIO.Commands.SubCommands;
using ZwSoft.ZwCAD.ApplicationServices.Core;
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.EditorInput;
using ZwSoft.ZwCAD.Runtime;
using ZWLibrary;
using RENMEVIO.Model;
using RENMEVIO.Services;

namespace RENMEVIO.Commands
{
    class DescriptionsKilometrage_cmd :
        Kilometrage_base_cmd
    {
        #region life cycle
        [CommandMethod("DTM:DescriptionKm",CommandFlags.UsePickSet)]
        public static void Run()
        {
            var cmd = new DescriptionsKilometrage_cmd();
            if (!cmd.Initialize()) return;
            cmd.Evaluate();
        }

        private DescriptionsKilometrage_cmd()
            : base()
        {
            this.EntitiesSelected += this.OnEntitiesSelected;
            this.AllowedType = "MULTILEADER";
        }
        #endregion

        #region implementaion
        /// <summary>
        /// Any exception from the base workflow or from the labelling is printed instead of
        /// propagating out of the command.
        /// </summary>
        protected override void Evaluate()
        {
            try
            {
                base.Evaluate();
                this.Update();
            }
            catch (Exception ex)
            {
                ZWPrinter.Print(ex.Message);
            }
        }

        protected override string MessageForSelecting
        {
            get
            {
                return texts.get("IDS_DescriptionKilometrage_Select_Prompt");
            }
        }

        private void Update()
        {
            try
            {

                _tr.StartTransaction();
                // Providers that accept a transaction receive the open one, so the items are read
                // and written through it.
                var transactionable = this.ItemsProvider as ITransactionable;
                if (transactionable != null)
                    transactionable.Tr = _tr.Tr;

                var ax = this.Axis;
                foreach (var item in this.ItemsProvider.Items)
                {
                    var descr = item as RENMEVIO_Description;
                    if (descr != null)
                    {
                        var label = (new KilometrageLabelAtPoint(
                            ax,
                            descr.Position,
                            viewScale:1
                            )).Text;
                        // Example: the text "W1" becomes "W1 km " followed by the label.
                        descr.Text = descr.Text + " km " + label;
                    }
                }
            }
            catch (Exception ex)
            {
                ZWPrinter.NewLine();
                ZWPrinter.Print(ex.Message);
            }
            finally
            {
                // The commit runs in finally, so labels added before a failure are kept.
                _tr.CommitTransaction();
            }
        }

        protected override void FindItemsToSelection(ObjectId polyline)
        {
            _tr.StartTransaction();

            try
            {
                var selected = new ObjectIdCollection();
                var ax = RENMEVIO.Model.RENMEVIO_EntityFactory.Create(polyline, _tr.Tr)
                    as RENMEVIO.Model.RENMEVIO_Axis;
                // When the id is not an axis, the provider is left unchanged and finally still
                // commits.
                if (ax == null) return;

                (new RENMEVIO.Model.AllDescriptions(_tr.Tr))
                    .Descriptions.ForEach((DTM.Model.IDescription desc) =>
                    {
                        var pnt = ax.GetClosestPoint(desc.Position);
                        if (!pnt.HasValue) return;
                        // Only descriptions within 0.01 of the axis in plan are taken, and Z is
                        // ignored. Example: a description 0.005 away is selected, while one 0.02
                        // away is not.
                        if (pnt.Value.Distance2D(desc.Position) < 0.01)
                        {
                            selected.Add((desc as RENMEVIO_Description).entity.ObjectId);
                        }
                    });

                this.ItemsProvider = new SelectedDescriptions(
                    selected, 
                    OpenMode.ForRead
                    );
            }
            finally
            {
                _tr.CommitTransaction();
            }
        }

        /// <summary>
        /// User-picked objects are opened for write, unlike the read mode used for descriptions
        /// found along an axis.
        /// </summary>
        internal override IDTM_ItemsProvider CreateSelector(ObjectIdCollection objs)
        {
            return new SelectedDescriptions(
                objs, 
                OpenMode.ForWrite
                );
        }

        #endregion
    }
}
