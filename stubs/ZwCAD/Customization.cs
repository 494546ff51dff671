// Stand-in for ZWCAD: ZwSoft.ZwCAD.Customization; the plug-in only names MacroRoot in using aliases.
namespace ZwSoft.ZwCAD.Customization
{
    public class MacroRoot
    {
    }
}
