/*
 * Reads scale strings such as "1:1000" line by line from the file at Path on every get of Scales.
 * When the file is missing, it invokes FileNotFound with the path and returns two built-in scales.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DTM.Services
{
        public class ScalesReader
        {
            private string Path;
            public Action<string> FileNotFound;
            public ScalesReader(string path)
            {
                this.Path = path;
            }
            public List<string> Scales
            {
                get
                {
                    // The file is read again on each access, so every caller gets a new list that
                    // reflects the file's current contents.
                    if (File.Exists(Path))
                    {
                        return File.ReadAllLines(Path).ToList();
                    }
                    else
                    {
                        this.FileNotFound?.Invoke(Path);
                        return new List<string> { "1:1000", "1:500" };
                    }
                }
            }
        }
    }
