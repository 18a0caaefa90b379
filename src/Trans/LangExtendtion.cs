using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Kingdee.BOS.MultiLang.Trans
{
	public static class LangExtendtion
	{
		private static readonly object lockObject = 1;

		private static Dictionary<string, string> _s2tLib3076;

		private static Dictionary<string, string> _s2tLib1028;

		private static Dictionary<string, string> _s2tLib5124;

		/// <summary>
		/// 简体转繁体(香港)
		/// </summary>
		public static Dictionary<string, string> S2TLib3076
		{
			get
			{
				LoadLibs();
				return _s2tLib3076;
			}
		}

		/// <summary>
		/// 简体转繁体(台湾)
		/// </summary>
		public static Dictionary<string, string> S2TLib1028
		{
			get
			{
				LoadLibs();
				return _s2tLib1028;
			}
		}

		/// <summary>
		/// 简体转繁体
		/// </summary>
		public static Dictionary<string, string> S2TLib5124
		{
			get
			{
				LoadLibs();
				return _s2tLib5124;
			}
		}

		/// <summary>
		/// The three tables are read once from S2TLib.txt, the data file beside this class: a line
		/// of two characters gives one traditional character for all three regions, a line of four
		/// gives the ones for 5124, 3076 and 1028 in turn.
		/// </summary>
		private static void LoadLibs()
		{
			if (_s2tLib5124 != null)
			{
				return;
			}
			lock (lockObject)
			{
				if (_s2tLib5124 != null)
				{
					return;
				}
				var lib3076 = new Dictionary<string, string>();
				var lib1028 = new Dictionary<string, string>();
				var lib5124 = new Dictionary<string, string>();
				using (var reader = new StreamReader(typeof(LangExtendtion).Assembly.GetManifestResourceStream("S2TLib.txt"), Encoding.UTF8))
				{
					string line;
					while ((line = reader.ReadLine()) != null)
					{
						string[] chars = line.EnumerateRunes().Select(r => r.ToString()).ToArray();
						if (chars.Length < 2 || line.StartsWith("#"))
						{
							continue;
						}
						string src = chars[0];
						lib5124[src] = chars[1];
						lib3076[src] = chars.Length > 2 ? chars[2] : lib5124[src];
						lib1028[src] = chars.Length > 3 ? chars[3] : lib5124[src];
					}
				}
				_s2tLib3076 = lib3076;
				_s2tLib1028 = lib1028;
				_s2tLib5124 = lib5124;
			}
		}

		/// <summary>
		/// Replaces each text of the table found in s, the longest first; text not in the table is
		/// kept as it is.
		/// </summary>
		public static string Trans(string s, Dictionary<string, string> lib)
		{
			if (string.IsNullOrEmpty(s) || lib == null || lib.Count == 0)
			{
				return s;
			}
			int maxLength = lib.Keys.Max(k => k.Length);
			var sb = new StringBuilder(s.Length);
			int i = 0;
			while (i < s.Length)
			{
				int len = System.Math.Min(maxLength, s.Length - i);
				string value = null;
				for (; len > 0; len--)
				{
					if (lib.TryGetValue(s.Substring(i, len), out value))
					{
						break;
					}
				}
				if (len > 0)
				{
					sb.Append(value);
					i += len;
				}
				else
				{
					sb.Append(s[i]);
					i++;
				}
			}
			return sb.ToString();
		}
	}
}
