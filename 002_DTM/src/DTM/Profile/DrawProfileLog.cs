/*
 * Forwards text messages to the Library.Logger given at construction; Error prints only the
 * exception's Message, so the exception type and stack trace are not logged.
 */
using System;

namespace DTM.Profile
{
    public class DrawProfileLog
    {
        private Library.Logger Logger;

        public DrawProfileLog(Library.Logger log)
        {
            Logger = log;
        }

        public void Error(Exception ex)
        {
            Print(ex.Message);
        }

        public void Print(string message)
        {
            Logger.Print(message);
        }
    }
}
