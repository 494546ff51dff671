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
        Redraw = 4,
        NoPerspective = 8,
        NoMultiple = 16,
        NoTileMode = 32,
        NoPaperSpace = 64,
        NoOem = 256,
        Undefined = 512,
        InProgress = 1024,
        Defun = 2048,
        NoNewStack = 0x10000,
        NoInternalLock = 0x20000,
        DocReadLock = 0x80000,
        DocExclusiveLock = 0x100000,
        Session = 0x200000,
        Interruptible = 0x400000,
        NoHistory = 0x800000,
        NoUndoMarker = 0x1000000,
        NoBlockEditor = 0x2000000,
    }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName)
            : this(globalName, CommandFlags.Modal)
        {
        }

        public CommandMethodAttribute(string globalName, CommandFlags flags)
        {
            GlobalName = globalName;
            Flags = flags;
        }

        public string GlobalName { get; }

        public CommandFlags Flags { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();

        void Terminate();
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

        public virtual object Clone() => MemberwiseClone();
    }

    public sealed class RXClass : RXObject
    {
        internal RXClass(Type type)
        {
            Type = type;
        }

        internal Type Type { get; }

        internal string Name => "AcDb" + Type.Name;

        public override object Clone() => this;

        public override string ToString() => Name;
    }

    public enum ErrorStatus
    {
        OK = 0,
        NotImplementedYet = 1,
        NotApplicable = 2,
        InvalidInput = 3,
        AmbiguousInput = 4,
        AmbiguousOutput = 5,
        OutOfMemory = 6,
        BufferTooSmall = 7,
        InvalidOpenState = 8,
        EntityInInactiveLayout = 9,
        HandleExists = 10,
        NullHandle = 11,
        BrokenHandle = 12,
        UnknownHandle = 13,
        HandleInUse = 14,
        NullObjectPointer = 15,
        NullObjectId = 16,
        NullBlockName = 17,
        ContainerNotEmpty = 18,
        NullEntityPointer = 20,
        IllegalEntityType = 21,
        KeyNotFound = 22,
        DuplicateKey = 23,
        InvalidIndex = 24,
        DuplicateIndex = 25,
        AlreadyInDb = 26,
        OutOfDisk = 27,
        DeletedEntry = 28,
        NegativeValueNotAllowed = 29,
        InvalidExtents = 30,
        InvalidAdsName = 31,
        InvalidSymbolTableName = 32,
        InvalidKey = 33,
        WrongObjectType = 34,
        WrongDatabase = 35,
        ObjectToBeDeleted = 36,
        InvalidDwgVersion = 37,
        AnonymousEntry = 38,
        IllegalReplacement = 39,
        EndOfObject = 40,
        EndOfFile = 41,
        IsReading = 42,
        IsWriting = 43,
        NotOpenForRead = 44,
        NotOpenForWrite = 45,
        NotThatKindOfClass = 46,
        InvalidBlockName = 47,
        MissingDxfField = 48,
        DuplicateDxfField = 49,
        InvalidDxfCode = 50,
        InvalidResBuf = 51,
        BadDxfSequence = 52,
        FilerError = 53,
        MustFirstAddBlockToDb = 58,
        CannotNestBlockDefs = 59,
        DwgNotRecoverable = 61,
        DwgNeedsAFullSave = 69,
        FileLockedByZWCAD = 71,
        FileAccessError = 72,
        FileSystemErr = 73,
        InvalidFileExtension = 74,
        WasErased = 80,
        WasOpenForWrite = 83,
        WasOpenForRead = 84,
        WasNotOpenForWrite = 85,
        WasOpenForNotify = 86,
        WasOpenForUndo = 87,
        WasNotifying = 88,
        CannotBeErasedByCaller = 90,
        NotInDatabase = 95,
        NoDatabase = 96,
        DuplicateRecordName = 97,
        InvalidLayer = 103,
        EntityInBlock = 113,
        InvalidObjectId = 120,
        UninitializedObject = 140,
        NotTopTransaction = 165,
        NoActiveTransactions = 166,
        NotInBlock = 170,
        UserBreak = 180,
        UndefinedLineType = 190,
        RegappIdNotFound = 200,
        OnLockedLayer = 210,
        NoDocument = 220,
        LockViolation = 230,
        NotFromThisDocument = 240,
        InvalidContext = 250,
        FileNotFound = 270,
        FileAlreadyExists = 271,
        FileExists = 272,
        FileSharingViolation = 273,
        InvalidObject = 280,
        ObjectIsReferenced = 290,
        NotSupportedInDwgApi = 300,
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
        None = 5000,
        Double = 5001,
        Point2d = 5002,
        Int16 = 5003,
        Angle = 5004,
        Text = 5005,
        ObjectId = 5006,
        SelectionSet = 5007,
        Orientation = 5008,
        Point3d = 5009,
        Int32 = 5010,
        Void = 5014,
        ListBegin = 5016,
        ListEnd = 5017,
        DottedPair = 5018,
        Nil = 5019,
        T_atom = 5021,
    }
}
