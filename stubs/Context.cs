// Stand-in for the host platform's SDK: the user and database context, and the platform's exception.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Kingdee.BOS
{
    public class Context
    {
        public enum DataBaseCategory { TEST, FormalProduct, DEVELOPMENT, SQLServer }

        /// <summary>Names the stand-in's database file in the data folder.</summary>
        public string DBId { get; set; }
        public string DataCenterName { get; set; }
        public long UserId { get; set; }
        public CultureInfo UserLocale { get; set; } = new CultureInfo(2052);
        public DataBaseCategory DatabaseType { get; set; } = DataBaseCategory.SQLServer;
        public List<LanguageInfo> UseLanguages { get; set; } = new List<LanguageInfo>();
        public List<LanguageInfo> SysLanguages { get; set; } = new List<LanguageInfo>();

        /// <summary>Read from the language lists on each call, so an id added here alone is not kept.</summary>
        public List<int> UseLanguageIds { get { return UseLanguages.Select(l => l.LocaleId).ToList(); } }
        public List<int> SysLanguageIds { get { return SysLanguages.Select(l => l.LocaleId).ToList(); } }

        public string GetAreaCacheKey()
        {
            return DBId;
        }
    }

    public class LanguageInfo
    {
        public int LocaleId { get; set; }
        public string LocaleName { get; set; }
    }

    public class KDException : Exception
    {
        public string Code { get; private set; }

        public KDException(string code, string message) : base(message)
        {
            Code = code;
        }
    }
}
