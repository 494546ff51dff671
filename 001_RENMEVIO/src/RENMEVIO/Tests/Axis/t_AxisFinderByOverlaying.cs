/*
 * Checks that the overlay-based axis finder, given three preselected entities of the open drawing,
 * picks the axis whose handle reads ECC. The result is read inside the test transaction, before it
 * commits.
 */
using System;
using DTM.Services;
using RENMEVIO.Model;
using RENMEVIO.Services;
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Tests.Axis
{
    class t_AxisFinderByOverlaying : ZWTests.T_TestCase
    {
        public override void Evaluate()
        {
            startTransaction();

            var finder = new AxisFinder_ByItemsOverlayng(ItemsProvider, tr);
            var selAxis = finder.Item as RENMEVIO_Axis;
            tr.Commit();

            ZWTests.ZWAssert.Equals(selAxis.entity.ObjectId.Handle.ToString(), "ECC");

        }

        /// <summary>
        /// Built anew on each read over the current transaction, so it must only be read after
        /// startTransaction.
        /// </summary>
        private DTM.Model.IDTM_ItemsProvider ItemsProvider
        {
            get
            {
                var ids = new ObjectIdCollection();
                ids.Add(new ZWLibrary.ZWObjectId("1009").Id);
                ids.Add(new ZWLibrary.ZWObjectId("100A").Id);
                ids.Add(new ZWLibrary.ZWObjectId("100B").Id);
                return new PreselectedItems(ids, tr);
            }
        }
    }
}
