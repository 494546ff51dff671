using System;
using ZwSoft.ZwCAD.Runtime;

namespace ZWLibrary
{
    // The status of a drawing step that failed.
    public class ErrorArgs : EventArgs
    {
        public ErrorArgs(ErrorStatus status) => Status = status;

        public ErrorStatus Status { get; }
    }
}
