namespace ZWLibrary
{
    // Logger that writes to the ZWCAD command line, for the DTM logs (Library.Logger) and for Transactionable (IZWLogger).
    public class Logger_Command : Library.Logger, IZWLogger
    {
        public override void Print(string message) => ZWPrinter.Print(message);
    }
}
