using System;

namespace Library
{
    /// <summary>
    /// Carries the path of the selected file, fixed at construction.
    /// </summary>
    public class FileSelectedEventArgs : EventArgs
    {
        public FileSelectedEventArgs(string path) => Path = path;

        public string Path { get; }
    }
}
