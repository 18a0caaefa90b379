/*
 * Describes the common word list for search and replace: its caption, the t_bas_rescommonwords
 * table, the BOS_LangCommonWordsBill list form, and a DType taken from that form's business info.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.MultiLang.Const;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MultiLang.LangEntity.SearchEntity
{
    public class CommonWordObject : SearchBaseObject
    {
        public CommonWordObject(Context ctx) : base(ctx) { }

        public override string Caption
        {
            get { return Kingdee.BOS.Resource.ResManager.LoadKDString("公共词库", "002439030013870", Kingdee.BOS.Resource.SubSystemType.BASE); }
        }

        public override string TableName
        {
            get { return DbConst.ResCommonWordsTable; }
        }

        public override string FormId
        {
            get { return Kingdee.BOS.Core.FormIdConst.BOS_LangCommonWordsBill; }
        }

        public override DynamicObjectType DType
        {
            get
            {
                // Each read of DType calls the metadata service again, since nothing is kept here.
                // The cast to FormMetadata throws if the loaded metadata is of another type.
                FormMetadata fm = (FormMetadata)MetaDataServiceHelper.Load(CTX, FormId);
                return fm.BusinessInfo.GetDynamicObjectType();
            }
        }
    }
}
