/*
 * Reads a file as a list of lines, and creates the folder of a file path before the file is
 * written; a bare file name has no folder, so nothing is created.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Library
{
    public static class UserFile
    {
        public static List<string> ReadByLines(string path) => File.ReadAllLines(path).ToList();

        public static void EnsurePathExist(string filePath)
        {
            var folder = Path.GetDirectoryName(filePath);
            if (!string.IsNullOrEmpty(folder))
            {
                Directory.CreateDirectory(folder);
            }
        }
    }
}
