// Stand-in for org.ElvoMex.Core.Translation: texts by key from Resources/strings.txt.
using System;
using System.Collections.Generic;
using System.Linq;

namespace org.ElvoMex.Core.Translation {
	public static class Text {
		static Dictionary<string, string> lines;

		/// <summary>The key's line formatted with args; an unknown key gives the key.</summary>
		public static string Get(string key, params object[] args) {
			lines ??= System.IO.File.ReadLines(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "strings.txt"))
				.Where(l => l.Contains('='))
				.ToDictionary(l => l[..l.IndexOf('=')], l => l[(l.IndexOf('=') + 1)..]);
			return lines.TryGetValue(key, out string line) ? string.Format(line, args) : key;
		}
	}
}
