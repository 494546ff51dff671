/*
 * Holds a list of sections; Get returns every section whose name matches while ignoring case, or
 * an empty list when none does.
 */
using System;
using System.Collections.Generic;

namespace Library
{
    public class Configs : List<Config>
    {
        public List<Config> Get(string name) => FindAll(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
    }
}
