/*
 * Guesses a line's column separator by splitting on space, tab, semicolon and comma, then picking
 * the one that gives the most non-empty pieces; "1;2;3" yields semicolon, 3 against 1.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace DTM.Services
{
	public class ColumnsSeparatorDetector
	{
		internal string Detect(string line) {
			if (string.IsNullOrEmpty(line)) return "";

			var seps = new List<string>();
			seps.Add(" ");
			seps.Add("\t"); // TAB
			seps.Add(";");
			seps.Add(",");

			Dictionary<string, int> separatorToColumnCount = new Dictionary<string, int>();
			foreach (var sep in seps)
			{
				var p = line.Split(new string[] { sep }, StringSplitOptions.RemoveEmptyEntries).Select(x=>x.Trim()).ToArray();
				separatorToColumnCount[sep] = p.Length;
			}

			return  separatorToColumnCount.OrderByDescending(x => x.Value).First().Key;
		}

	}
}
