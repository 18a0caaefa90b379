/*
 * Collects the data centers that the management service at ServerUrl reports for the test, formal
 * and development categories. They are merged into one list with no repeated Id.
 */
using System.Collections.Generic;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.DataCenterInfo;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Url;

namespace Kingdee.BOS.MultiLang.Util
{
	public static class DataCenterServiceHelper
	{
		public static List<DataCenter> GetAllDataCenterList(string ServerUrl)
		{
			Dictionary<string, DataCenter> dataCenters = new Dictionary<string, DataCenter>();
			Context.DataBaseCategory[] categories = new Context.DataBaseCategory[3]
			{
				Context.DataBaseCategory.TEST,
				Context.DataBaseCategory.FormalProduct,
				Context.DataBaseCategory.DEVELOPMENT
			};
			foreach (Context.DataBaseCategory dataBaseCategory in categories)
			{
				List<DataCenter> dataCentersFromMC = DataCenterService.GetDataCentersFromMC(ServerUrl, dataBaseCategory);
				if (dataCentersFromMC != null && dataCentersFromMC.Count > 0)
				{
					foreach (DataCenter item in dataCentersFromMC)
					{
						// Keyed by Id, so a center returned for several categories is kept once,
						// and the later category's object wins; null or empty replies add nothing.
						dataCenters[item.Id] = item;
					}
				}
			}
			return dataCenters.Values.ToList();
		}
	}
}
