namespace ZWLibrary
{
    // A place to report messages to (Logger_Command: the ZWCAD command line).
    public interface IZWLogger
    {
        void Print(string message);
    }
}
