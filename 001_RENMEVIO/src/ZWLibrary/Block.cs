using ZwSoft.ZwCAD.DatabaseServices;

namespace ZWLibrary
{
    // One inserted block (a BlockReference) and its attributes.
    public class Block
    {
        public Block(BlockReference br) => Reference = br;

        public BlockReference Reference { get; }

        public void SetAttributeValue(string tag, string value, Transaction tr) => Reference.SetAttribute(tag, value, tr);
    }
}
