/*
 * Contract for profile drawers that expose their labels as a list of MText entities.
 */
using System.Collections.Generic;

using ZwSoft.ZwCAD.DatabaseServices;

namespace RENMEVIO.Profile
{
    public interface ILabelsDrawer
    {
        List<MText> Labels { get; }
    }
}
