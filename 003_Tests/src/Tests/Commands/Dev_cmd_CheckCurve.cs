/*
 * Lets the user select objects, opens the first one for write inside a transaction, and prints it
 * when the entity factory yields a curve; the Test_cmd class declares no members.
 */
using ZwSoft.ZwCAD.DatabaseServices;
using ZwSoft.ZwCAD.Runtime;
using RENMEVIO.Commands;
using RENMEVIO.Model;
using RENMEVIO.UI;
using ZWLibrary;

namespace RENMEVIO_Tests.Commands
{
    public class Dev_cmd_CheckCurve : DTM_Item_base_cmd
    {
        [CommandMethod("DTM:dev_CheckLine")]
        public static void Run()
        {
            var command = new Dev_cmd_CheckCurve();
            command.Evaluate();
        }

        protected override void Evaluate()
        {
            var obj = SSGet.Select("Wybierz linie");
            if (obj == null) return;
            _tr.StartTransaction();
            var value = RENMEVIO_EntityFactory.Create(obj[0], _tr.Tr, OpenMode.ForWrite) as RENMEVIO_Curve;
            if (value!= null)
                ZWPrinter.Print($"{value}");
            
            // The transaction is committed whether or not the object is a curve, since only the
            // printing depends on the cast.
            _tr.CommitTransaction();
        }
    }

    class Test_cmd
    {
    }
}
