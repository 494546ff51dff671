/*
 * Contract for anything that supplies a colour through a read-only property.
 */
using ZwSoft.ZwCAD.Colors;

namespace RENMEVIO.UI
{
    public interface IColorSelector
    {
        Color Color { get; }
    }
}
