/*
 * Base for the point commands, giving them the import dialog memory read from Import_dlg.mem in
 * user app data, or a default instance when that file is absent.
 */
using Library;
using DTM.Model;
using DTM.Services;
using DTM.UI;
using ZWLibrary;

using RENMEVIO.Model;
using RENMEVIO.ImportPoints;

namespace RENMEVIO.Commands
{
    public class Point_cmd : DTM_cmd_base
    {
        protected ImportPoints_dlg_mem Mem
        {
            get
            {
                string filepath = RENMEVIO_Application.UserAppData + "Import_dlg.mem";
                if (System.IO.File.Exists(filepath))
                    return ImportPoints_dlg_mem.Load(filepath);
                return new ImportPoints_dlg_mem();
            }
        }
    }
}
