/*
 * Describes the preset data word list for search and replace: its caption, the
 * t_bas_resinitdataitemtran translation table, the BOS_LangInitDataTransBill list form, and a
 * DType taken from that form's business info.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.MultiLang.Const;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MultiLang.LangEntity.SearchEntity
{
    /// <summary>
    /// 预插数据搜索对象
    /// </summary>
    public class InitDataObject : SearchBaseObject
    {
        public InitDataObject(Context ctx) : base(ctx) { }

        public override string Caption
        {
            get { return Kingdee.BOS.Resource.ResManager.LoadKDString("预插数据", "002439030013876", Kingdee.BOS.Resource.SubSystemType.BASE); }
        }

        public override string TableName
        {
            get { return DbConst.ResInitDataItemTran; }
        }

        public override string FormId
        {
            get { return Kingdee.BOS.Core.FormIdConst.BOS_LangInitDataTransBill; }
        }

        public override DynamicObjectType DType
        {
            get
            {
                // Every DType read loads the form metadata anew through MetaDataServiceHelper.Load
                // with the stored context. The explicit cast throws InvalidCastException if the
                // result is not FormMetadata.
                FormMetadata fm = (FormMetadata)MetaDataServiceHelper.Load(CTX, FormId);
                return fm.BusinessInfo.GetDynamicObjectType();
            }
        }
    }
}
