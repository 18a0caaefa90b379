/*
 * Opens a lookup list for a field on a dynamic form and writes the user's choice into the field
 * named key at row iRow. Before the list is shown, function permission is checked against the
 * lookup form's permission item. The permission-control flag comes from
 * t_SEC_ObjectTypePermission, and a denied check shows a message and stops. A caller may pass its
 * own callback, which replaces the default write-back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.Core.Metadata.FormElement;
using Kingdee.BOS.Core.Permission;
using Kingdee.BOS.Core.SqlBuilder;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Orm.Metadata.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.ServiceHelper;
using Kingdee.BOS.Util;

namespace Kingdee.BOS.MultiLang.Util
{
	public static class LangCommonUtil
	{
		public static void DoF7ButtonClick(this IDynamicFormView view, string key, ILookUpField field, Action<FormResult> action = null, bool bAllowMultiSel = false, string retPropertyName = "FNumber", bool IsShowApprovedAndUsed = true, BOSEnums.Enu_ListType listType = BOSEnums.Enu_ListType.BASEDATA, int iRow = 0)
		{
			if (field == null)
			{
				return;
			}
			DynamicObject dynamicObject = null;
			Field keyField = view.BillBusinessInfo.GetField(key);
			// A head field reads from the whole bill object and an entry field reads from row
			// iRow; an unknown key leaves the object null for the lookup parameter.
			if (keyField != null && keyField.Entity != null)
			{
				dynamicObject = ((keyField.Entity is HeadEntity) ? view.Model.DataObject : view.Model.GetEntityDataObject(keyField.Entity, iRow));
			}
			DynamicFormShowParameter lookUpListParameter = field.GetLookUpListParameter(view.Model, dynamicObject);
			if (lookUpListParameter == null)
			{
				return;
			}
			// Only list-style parameters get the approved and used filters, both set from the same
			// flag, plus the list type.
			if (lookUpListParameter is ListShowParameter)
			{
				ListShowParameter listShowParameter = lookUpListParameter as ListShowParameter;
				listShowParameter.IsShowApproved = IsShowApprovedAndUsed;
				listShowParameter.IsShowUsed = IsShowApprovedAndUsed;
				listShowParameter.ListType = (int)listType;
			}
			lookUpListParameter.ParentPageId = view.PageId;
			lookUpListParameter.MultiSelect = bAllowMultiSel;
			lookUpListParameter.SyncCallBackAction = true;
			if (!AuthPermissionBeforeShowF7Form(view, lookUpListParameter.FormId, lookUpListParameter.PermissionItemId))
			{
				return;
			}
			if (action != null)
			{
				view.ShowForm(lookUpListParameter, action);
				return;
			}
			view.ShowForm(lookUpListParameter, delegate(FormResult result)
			{
				// The default write-back acts only on a non-empty ListSelectedRowCollection; a
				// result of any other type leaves the field unchanged.
				object returnData = result.ReturnData;
				if (returnData is ListSelectedRowCollection)
				{
					ListSelectedRowCollection listSelectedRowCollection = returnData as ListSelectedRowCollection;
					if (listSelectedRowCollection.Count > 0)
					{
						object value = null;
						// Property names are matched without regard to case. Selected rows named A
						// and B become "A;B", and numbers are joined the same way.
						if (retPropertyName.EqualsIgnoreCase(field.LookUpObject.NameFieldName))
						{
							value = string.Join(";", listSelectedRowCollection.Select(w => w.Name));
						}
						else if (retPropertyName.EqualsIgnoreCase(field.LookUpObject.NumberFieldName))
						{
							value = string.Join(";", listSelectedRowCollection.Select(w => w.Number));
						}
						else
						{
							// Any other property is read from the lookup form for the first
							// selected row only. The key is bound as string or Int64 according to
							// the primary key type, and an empty result writes null.
							QueryBuilderParemeter queryBuilderParemeter = new QueryBuilderParemeter
							{
								FormId = field.LookUpObject.FormId,
								SelectItems = SelectorItemInfo.CreateItems(retPropertyName),
								FilterClauseWihtKey = $"{field.LookUpObject.PkFieldName}=@pk"
							};
							List<SqlParam> parameters = new List<SqlParam>();
							parameters.Add(new SqlParam("@pk", (field.LookUpObject.PkFieldType == EnumPkFieldType.String) ? DbType.String : DbType.Int64, listSelectedRowCollection[0].PrimaryKeyValue));
							DynamicObjectCollection dynamicObjectCollection = QueryServiceHelper.GetDynamicObjectCollection(view.Context, queryBuilderParemeter, parameters);
							if (dynamicObjectCollection.Count > 0)
							{
								value = dynamicObjectCollection[0][0];
							}
						}
						view.Model.SetValue(key, value, iRow);
					}
				}
			});
		}

		private static bool AuthPermissionBeforeShowF7Form(IDynamicFormView view, string strFormId, string strPermissionItemId)
		{
			List<BusinessObject> businessObjects = new List<BusinessObject>();
			BusinessObject businessObject = new BusinessObject
			{
				Id = strFormId,
				pkId = "",
				SubSystemId = view.OpenParameter.SubSystemId,
				PermissionControl = SupportPermissionControl(view, strFormId)
			};
			businessObjects.Add(businessObject);
			List<PermissionAuthResult> authResults = PermissionServiceHelper.FuncPermissionAuth(view.Context, businessObjects, strPermissionItemId);
			// Only results with an empty Id are examined; when there are none the check passes,
			// otherwise the first such result decides.
			IEnumerable<PermissionAuthResult> blankIdResults = from p in authResults
				where p.Id.EqualsIgnoreCase("")
				select p;
			if (blankIdResults.Count() > 0 && !blankIdResults.FirstOrDefault().Passed)
			{
				view.ShowMessage(ResManager.LoadKDString("没有目标单据的“查看”权限！", "002439030013942", SubSystemType.SL));
				return false;
			}
			return true;
		}

		private static int SupportPermissionControl(IDynamicFormView view, string strFormId)
		{
			string sqlStr = string.Format("select fpermissioncontrol from {0} where fobjecttypeid=@formId and fpermissioncontrol='1'", "t_SEC_ObjectTypePermission");
			// Returns 1 when a row for this form id has fpermissioncontrol '1', else 0; the form
			// id is bound as a parameter.
			DynamicObjectCollection dynamicObjectCollection = DBServiceHelper.ExecuteDynamicObject(view.Context, sqlStr, null, null, CommandType.Text, new SqlParam("@formId", DbType.String, strFormId));
			if (!dynamicObjectCollection.IsEmpty())
			{
				return 1;
			}
			return 0;
		}
	}
}
