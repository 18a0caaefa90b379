/*
 * Describes the code string word list for search and replace: its caption, the ResTextTranTable
 * table, the BOS_LangCodeStringTransBill list form, and a DType built from that form's metadata.
 */
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.MultiLang.Const;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.ServiceHelper;

namespace Kingdee.BOS.MultiLang.LangEntity.SearchEntity
{
    public class CodeStringOjbect : SearchBaseObject
    {
        public CodeStringOjbect(Context ctx) : base(ctx) { }

        public override string Caption
        {
            get { return Kingdee.BOS.Resource.ResManager.LoadKDString("程序提示语", "002439030013867", Kingdee.BOS.Resource.SubSystemType.BASE); }
        }

        public override string TableName
        {
            get { return DbConst.ResTextTranTable; }
        }

        public override string FormId
        {
            get { return Kingdee.BOS.Core.FormIdConst.BOS_LangCodeStringTransBill; }
        }

        public override DynamicObjectType DType
        {
            get
            {
                // Loads the form metadata on every read of DType and casts it to FormMetadata. A
                // form id that loads as another metadata type throws InvalidCastException.
                FormMetadata fm = (FormMetadata)MetaDataServiceHelper.Load(CTX, FormId);
                return fm.BusinessInfo.GetDynamicObjectType();
            }
        }
    }
}
