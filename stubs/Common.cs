// Stand-in for the host platform's SDK: constants, enumerations, options and small helpers.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Kingdee.BOS.Core.Metadata;

namespace Kingdee.BOS.Core
{
    public static class FormIdConst
    {
        public const string BOS_LangFormWordBill = "BOS_LangFormWordBill";
        public const string BOS_LangFormTransBill = "BOS_LangFormTransBill";
        public const string BOS_LangFormIndexBill = "BOS_LangFormIndexBill";
        public const string BOS_LangXmlTransBill = "BOS_LangXmlTransBill";
        public const string BOS_LangXmlIndexBill = "BOS_LangXmlIndexBill";
        public const string BOS_LangInitDataTransBill = "BOS_LangInitDataTransBill";
        public const string BOS_LangCodeStringTransBill = "BOS_LangCodeStringTransBill";
        public const string BOS_LangCommonWordsBill = "BOS_LangCommonWordsBill";
        public const string BOS_LangDomainWordsBill = "BOS_LangDomainWordsBill";
        public const string BOS_LangFind = "BOS_LangFind";
        public const string BOS_LangReplace = "BOS_LangReplace";
        public const string BOS_LangSearch = "BOS_LangSearch";
        public const string BOS_LangToolFilterForm = "BOS_LangToolFilterForm";
    }

    /// <summary>The permission item a lookup list asks for.</summary>
    public static class PermissionItems
    {
        public const string View = "View";
    }

    public class OQLFilter
    {
        public string FilterString { get; private set; }

        public static OQLFilter CreateHeadEntityFilter(string filter)
        {
            return new OQLFilter { FilterString = filter };
        }
    }
}

namespace Kingdee.BOS.Core.SqlBuilder
{
    public class SelectorItemInfo
    {
        public string Key { get; set; }

        public static List<SelectorItemInfo> CreateItems(string keys)
        {
            return keys.Split(',').Select(k => new SelectorItemInfo { Key = k.Trim() }).ToList();
        }
    }

    public class QueryBuilderParemeter
    {
        public string FormId { get; set; }
        public BusinessInfo BusinessInfo { get; set; }
        public List<SelectorItemInfo> SelectItems { get; set; } = new List<SelectorItemInfo>();
        public string FilterClauseWihtKey { get; set; }
    }
}

namespace Kingdee.BOS.Orm
{
    public class OperateOption
    {
        public Dictionary<string, object> Variables { get; } = new Dictionary<string, object>();

        public static OperateOption Create()
        {
            return new OperateOption();
        }
    }

    public static class OperateOptionUtils
    {
        public static void SetThrowExceptionWhenNotFind(OperateOption option, bool value)
        {
            option.Variables["ThrowExceptionWhenNotFind"] = value;
        }
    }
}

namespace Kingdee.BOS.Util
{
    public static class ObjectUtils
    {
        public static bool IsNullOrEmpty(object value)
        {
            return value == null || value is DBNull || value.ToString().Length == 0;
        }

        public static bool IsNullOrEmptyOrWhiteSpace(this object value)
        {
            return value == null || value is DBNull || string.IsNullOrWhiteSpace(value.ToString());
        }

        /// <summary>A copy of the object's fields; lists and objects it refers to are shared.</summary>
        public static object CreateCopy(object value)
        {
            return typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(value, null);
        }
    }

    public static class StringUtils
    {
        public static bool EqualsIgnoreCase(this string a, string b)
        {
            return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public static bool IsNumeric(string value)
        {
            double d;
            return double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
        }
    }

    public static class ListUtils
    {
        public static bool IsEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}

namespace Kingdee.BOS.Core.Enums
{
    public enum SqlStorageType { Sqlvarchar = 167 }

    public static class BOSEnums
    {
        /// <summary>No index record, another version, same version: each state under all three of its names.</summary>
        public enum Enu_MetaLangMapStatus
        {
            NoComparison = 0, NoMapToWords = 0, UnAnalysized = 0,
            IsDifferentVersion = 1, NotSynced = 1, Changed = 1,
            IsComparison = 2, SyncTranlated = 2, Synchronized = 2
        }

        /// <summary>sfyz: translated; xz: to translate; NoComparison: no words.</summary>
        public enum Enu_MetaObjTransStatus { NoComparison = 0, xz = 1, sfyz = 2 }

        public enum Enu_ListType { BASEDATA = 1 }
    }
}

namespace Kingdee.BOS.Lang.Enum
{
    public static class LangEnums
    {
        public enum ResSourceType
        {
            Page = 1, Metadata = 1,
            Xml = 2, XmlData = 2,
            InitializeData = 3, InitData = 3,
            CodeString = 4, CommonTerms = 5, DomainTerms = 6, View = 7, WordList = 8, XmlAPIReplace = 9, Data = 10
        }
    }
}

namespace Kingdee.BOS.Core.Permission
{
    public class BusinessObject
    {
        public string Id { get; set; }
        public string pkId { get; set; }
        public string SubSystemId { get; set; }
        public int PermissionControl { get; set; }
    }

    public class PermissionAuthResult
    {
        public string Id { get; set; }
        public bool Passed { get; set; }
    }
}

namespace Kingdee.BOS.DataCenterInfo
{
    public class DataCenter
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public Context.DataBaseCategory Category { get; set; }
    }
}

namespace Kingdee.BOS.Cache
{
    public interface IKCacheManager
    {
        object Get(string key);
        void Put(string key, object value);
    }

    public class KCacheManagerFactory
    {
        private static readonly ConcurrentDictionary<string, IKCacheManager> _managers = new ConcurrentDictionary<string, IKCacheManager>();

        public static KCacheManagerFactory Instance { get; } = new KCacheManagerFactory();

        public IKCacheManager GetCacheManager(string name, string areaKey)
        {
            return _managers.GetOrAdd(name + "|" + areaKey, k => new MemoryCacheManager());
        }

        private class MemoryCacheManager : IKCacheManager
        {
            private readonly ConcurrentDictionary<string, object> _items = new ConcurrentDictionary<string, object>();
            public object Get(string key) { object v; return _items.TryGetValue(key, out v) ? v : null; }
            public void Put(string key, object value) { _items[key] = value; }
        }
    }
}

namespace Kingdee.BOS.KDThread
{
    public class AsyncResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    /// <summary>Runs a queued task at once, on the caller's thread, then its callback.</summary>
    public static class MainWorker
    {
        public static void QuequeTask(Context ctx, Action action, Action<AsyncResult> callback)
        {
            var result = new AsyncResult { Success = true };
            try
            {
                action();
            }
            catch (Exception ex)
            {
                result.Success = false;
                result.Exception = ex;
            }
            if (callback != null)
            {
                callback(result);
            }
        }
    }
}

namespace Kingdee.BOS.Log
{
    public static class Logger
    {
        public static void Error(string category, string source, Exception ex)
        {
            Console.Error.WriteLine("[{0}] {1}: {2}", category, source, ex);
        }
    }
}

// Namespaces the library imports that hold nothing it uses.
namespace Kingdee.BOS.JSON { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Contracts { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Url { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Core.Report { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Core.Const { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Core.MultiLanguage { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Core.DynamicForm.PlugIn.Args { internal static class NamespaceAnchor { } }
namespace Kingdee.BOS.Orm.Metadata.EntityElement { internal static class NamespaceAnchor { } }
