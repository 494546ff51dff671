/*
 * Parses the file line by line into Configs and adds sections in file order. A repeated section
 * name therefore gives separate Config objects, and Configs.Get returns all of them. Key lines
 * that come before any header go into a section named "". A repeated key within one section keeps
 * its last value.
 */
using System;
using System.IO;

namespace Library
{
    // Reads "[Section]" lines, each followed by "key<separator>value" lines; a missing file gives no sections.
    public class Config_Reader
    {
        public Config_Reader(string path, string separator = "=")
        {
            if (!File.Exists(path))
            {
                return;
            }
            Config section = null;
            foreach (var line in File.ReadAllLines(path))
            {
                var text = line.Trim();
                // The separator position is taken in the untrimmed line. A line without a
                // separator, or with it in the very first column, is skipped, and so are blank
                // lines.
                var at = line.IndexOf(separator, StringComparison.Ordinal);
                // The header test comes first, so a line like "[a=b]" opens a section and is not
                // read as a key.
                if (text.StartsWith("[") && text.EndsWith("]"))
                {
                    Configs.Add(section = new Config(text.Substring(1, text.Length - 2)));
                }
                else if (at > 0)
                {
                    if (section == null)
                    {
                        Configs.Add(section = new Config(""));
                    }
                    // Only the key is trimmed; the value keeps everything after the separator. For
                    // example, "Scale = 500" gives key "Scale" and value " 500".
                    section.Set(line.Substring(0, at).Trim(), line.Substring(at + separator.Length));
                }
            }
        }

        public Configs Configs { get; } = new Configs();
    }
}
