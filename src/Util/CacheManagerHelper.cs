/*
 * Caches form metadata per area cache key. On every read, the cached copy's version is checked
 * against the metadata service; the form is reloaded and stored again when the versions differ or
 * nothing usable is cached.
 */
using System;
using System.Collections.Concurrent;
using Kingdee.BOS;
using Kingdee.BOS.Cache;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MultiLang.Util
{
	public static class CacheManagerHelper
	{
		private const string _cacheKey = "Kingdee.BOS.MultiLang.Util.CacheManagerHelper.LoadMetaDataFromCache";

		private static readonly ConcurrentDictionary<string, IKCacheManager> _kcmgrs = new ConcurrentDictionary<string, IKCacheManager>();

		/// <summary>
		/// A manager is created once for each area cache key and reused for later contexts of that
		/// area.
		/// </summary>
		private static IKCacheManager GetCacheManager(Context ctx)
		{
			return _kcmgrs.GetOrAdd(ctx.GetAreaCacheKey(), area => KCacheManagerFactory.Instance.GetCacheManager(_cacheKey, area));
		}

		public static FormMetadata GetFormMetaData(Context ctx, string formID)
		{
			IKCacheManager cacheManager = GetCacheManager(ctx);
			object cached = cacheManager.Get(formID);
			if (cached != null && cached is FormMetadata)
			{
				FormMetadata formMetadata = cached as FormMetadata;
				// A cache hit still costs one version lookup; a mismatch falls through to the
				// reload below.
				string formMetaDataVison = MetaDataServiceHelper.GetFormMetaDataVison(ctx, formID);
				if (formMetaDataVison == formMetadata.Version)
				{
					return formMetadata;
				}
			}
			FormMetadata formMetaData = MetaDataServiceHelper.GetFormMetaData(ctx, formID);
			// Put overwrites the stale entry under the same formID, so the next call with an
			// unchanged version returns this object.
			cacheManager.Put(formID, formMetaData);
			return formMetaData;
		}
	}
}
