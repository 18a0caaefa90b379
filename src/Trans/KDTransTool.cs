/*
 * Converts strings through character-mapping tables picked by a numeric code. Codes 1028 and 5124
 * use fixed LangExtendtion tables, and any other code uses a merged table. That merged table holds
 * the LangExtendtion.S2TLib3076 entries overlaid with database entries, and it is built lazily or
 * replaced by InitInstance.
 */
using System.Collections.Generic;

namespace Kingdee.BOS.MultiLang.Trans
{
	public static class KDTransTool
	{
		private static object lockObject = 1;

		private static Dictionary<string, string> _s2tLib3076;

		private static Dictionary<string, string> S2TLib3076
		{
			get
			{
				// Double-checked so that concurrent first reads build the table only once; this
				// lazy build has no database overrides.
				if (_s2tLib3076 == null)
				{
					lock (lockObject)
					{
						if (_s2tLib3076 == null)
						{
							InitInstance(new Dictionary<string, string>());
						}
					}
				}
				return _s2tLib3076;
			}
		}

		public static void InitInstance(Dictionary<string, string> dbS2TLib, int TCode = 3076)
		{
			Dictionary<string, string> s2tLib3076 = new Dictionary<string, string>();
			foreach (KeyValuePair<string, string> item in LangExtendtion.S2TLib3076)
			{
				s2tLib3076.Add(item.Key, item.Value);
			}
			if (!Kingdee.BOS.Util.ListUtils.IsEmpty(dbS2TLib))
			{
				foreach (KeyValuePair<string, string> item in dbS2TLib)
				{
					// The indexer assignment lets a database entry overwrite a built-in entry with
					// the same key instead of throwing.
					s2tLib3076[item.Key] = item.Value;
				}
			}
			_s2tLib3076 = s2tLib3076;
		}

		public static bool SameWithS2TLib(string src, string dest, int TCode = 3076)
		{
			string value;
			// True only when src is a key and its value equals dest exactly.
			return S2TLib3076.TryGetValue(src, out value) && value == dest;
		}

		public static string S2T(this string s, int TCode = 3076)
		{
			Dictionary<string, string> lib = null;
			switch (TCode)
			{
			case 1028:
				lib = LangExtendtion.S2TLib1028;
				break;
			case 5124:
				lib = LangExtendtion.S2TLib5124;
				break;
			default:
				lib = S2TLib3076;
				break;
			}
			return LangExtendtion.Trans(s, lib);
		}

		public static string GetModelTypeIdsFilter()
		{
			return "100,400,500,220,800,900,1300,1400,1600";
		}
	}
}
