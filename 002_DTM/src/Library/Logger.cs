namespace Library
{
    /// <summary>
    /// Subclasses decide where Print sends the message.
    /// </summary>
    public abstract class Logger
    {
        public abstract void Print(string message);
    }
}
