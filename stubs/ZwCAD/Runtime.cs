// Stand-in for ZWCAD: ZwSoft.ZwCAD.Runtime (command registration, the wrapper base classes, error codes, the runtime exception).
using System;
using System.Collections.Generic;

namespace ZwSoft.ZwCAD.Runtime
{
    [Flags]
    public enum CommandFlags
    {
        Modal = 0,
        Transparent = 1,
        UsePickSet = 2,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
            : this(globalName, CommandFlags.Modal)
        {
        }

        /// <summary>
        /// The flags argument is ignored and no Flags property keeps it, unlike the ZWCAD
        /// attribute, which stores the command flags for the host.
        /// </summary>
        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
        }

        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        /// <summary>
        /// Only Initialize is declared here, while the ZWCAD interface also requires Terminate.
        /// </summary>
        void Initialize();
    }

    // Root of the wrappers. Dispose is harmless on database-resident objects.
    public abstract class DisposableWrapper : MarshalByRefObject, IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }
            _disposed = true;
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public class RXObject : DisposableWrapper
    {
        private static readonly Dictionary<Type, RXClass> Classes = new Dictionary<Type, RXClass>();

        // One RXClass per managed type, so callers may compare them with == and !=.
        public static RXClass GetClass(Type t)
        {
            if (t == null)
            {
                return null;
            }
            lock (Classes)
            {
                if (!Classes.TryGetValue(t, out var c))
                {
                    c = new RXClass(t);
                    Classes[t] = c;
                }
                return c;
            }
        }
    }

    public sealed class RXClass : RXObject
    {
        internal RXClass(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        internal string Name => "AcDb" + Type.Name;

        public override string ToString() => Name;
    }

    public enum ErrorStatus
    {
        OK = 0,
        NotApplicable = 2,
        InvalidInput = 3,
        UnknownHandle = 13,
        NullObjectPointer = 15,
        NullObjectId = 16,
        KeyNotFound = 22,
        InvalidIndex = 24,
        AlreadyInDb = 26,
        InvalidExtents = 30,
        WrongObjectType = 34,
        WrongDatabase = 35,
        IllegalReplacement = 39,
        FilerError = 53,
        FileAccessError = 72,
        WasErased = 80,
        NoDatabase = 96,
        DuplicateRecordName = 97,
        EntityInBlock = 113,
        UninitializedObject = 140,
        FileNotFound = 270,
        FileAlreadyExists = 271,
    }

    public class Exception : System.Exception
    {
        public Exception(ErrorStatus errorStatus)
            : base("e" + errorStatus)
        {
            ErrorStatus = errorStatus;
        }

        public Exception(ErrorStatus errorStatus, string message)
            : base(message)
        {
            ErrorStatus = errorStatus;
        }

        public Exception(string message)
            : base(message)
        {
            ErrorStatus = ErrorStatus.NotApplicable;
        }

        public ErrorStatus ErrorStatus { get; }
    }

    public enum LispDataType
    {
        Text = 5005,
        Point3d = 5009,
    }
}
