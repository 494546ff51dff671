/*
 * Contract holding one selected object id that callers can read or replace.
 */
using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.UI
{
    public interface IDTM_Curve_provider
    {
        ObjectId Selected { get; set; }
    }
}
