using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // Puts a new block reference into a drawing.
    public interface IBlockInserter
    {
        ErrorStatus Insert();
    }
}
