/*
 * Writes sections back in the layout Config_Reader parses. The target folder is created first, and
 * the whole file is overwritten, so saving a single Config leaves only that section in the file.
 */
using System.IO;
using System.Linq;

namespace Library
{
    // Writes what Config_Reader reads: "[Name]" then "key<separator>value" per entry.
    public class Config_Saver
    {
        private readonly string path;
        private readonly string separator;

        public Config_Saver(string path, string separator = "=")
        {
            this.path = path;
            this.separator = separator;
        }

        public void Save(Config config) => Save(new Configs { config });

        public void Save(Configs configs)
        {
            UserFile.EnsurePathExist(path);
            // Keys are written in the dictionary's enumeration order. A section named "" is
            // written as "[]", which the reader turns back into a section named "".
            File.WriteAllLines(path, configs.SelectMany(c => new[] { "[" + c.Name + "]" }.Concat(c.Entries.Select(e => e.Key + separator + e.Value))));
        }
    }
}
