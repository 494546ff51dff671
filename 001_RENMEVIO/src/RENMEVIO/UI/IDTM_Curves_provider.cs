/*
 * Contract holding a collection of selected object ids, readable and replaceable.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public interface IDTM_Curves_provider
    {
        ObjectIdCollection Selected { get; set; }
    }
}
