/*
 * Toggles labeling with the DTM:List command: when OnPointOverReactor reports that it runs,
 * LabelingReactor is terminated; otherwise LabelingReactor is started.
 */
using RENMEVIO.UI;
using ZwSoft.ZwCAD.Runtime;

namespace RENMEVIO.Commands
{
    public class DTM_Item_List_cmd : DTM_Item_base_cmd
    {
        [ZwSoft.ZwCAD.Runtime.CommandMethod("DTM:List")]
        public static void DTM_List()
        {
            if (OnPointOverReactor.Runs)
            {
                LabelingReactor.Terminate();
                return;
            }

            LabelingReactor.Initialize();
        }
    }
}
