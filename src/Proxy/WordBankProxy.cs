/*
 * Submits selected term records to either the common word bank or a domain word bank scoped by a
 * top-level class and subsystem, then reports the outcome on the form view it was built with. Both
 * public entry points funnel into DoCommit, which sends each record in its own service call and
 * collects a per-record success or failure result. A false return for one record does not stop the
 * others. DoCommit then shows either a batch result dialog or a single message, depending on how
 * many records were passed.
 */
using System;
using System.Collections.Generic;
using Kingdee.BOS;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.MultiLang.ServiceHelper;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.Resource;
using Kingdee.BOS.MultiLang.Util;

namespace Kingdee.BOS.MultiLang.Proxy
{
	/// <summary>
	/// 词条库提交代理类
	/// </summary>
	public class WordBankProxy
	{
		/// <summary>
		/// 视图
		/// </summary>
		private IDynamicFormView View
		{
			get;
			set;
		}

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="view"></param>
		public WordBankProxy(IDynamicFormView view)
		{
			// The view supplies the context passed to every service call and receives all messages
			// shown by this class.
			View = view;
		}

		/// <summary>
		/// 提交到公共词库
		/// </summary>
		/// <param name="words">词条列表</param>
		/// <param name="sourcetype">词条类型</param>
		public void CommitToCommonWordBank(List<DynamicObject> words, int sourcetype)
		{
			// Leaving the class and subsystem IDs as null routes DoCommit to the common-bank
			// branch.
			DoCommit(words, sourcetype);
		}

		/// <summary>
		/// 提交到领域词库
		/// </summary>
		/// <param name="words"></param>
		/// <param name="sourcetype"></param>
		/// <param name="topClassID">顶级组织</param>
		/// <param name="subSystemID">业务系统</param>
		public void CommitToDomainWordBank(List<DynamicObject> words, int sourcetype, string topClassID, string subSystemID)
		{
			// If both IDs are null or whitespace, DoCommit commits to the common bank instead; one
			// non-blank ID is enough to take the domain branch.
			DoCommit(words, sourcetype, topClassID, subSystemID);
		}

		/// <summary>
		/// 提交到词库
		/// </summary>
		/// <param name="words"></param>
		/// <param name="sourcetype"></param>
		/// <param name="topClassID"></param>
		/// <param name="subSystemID"></param>
		private void DoCommit(List<DynamicObject> words, int sourcetype, string topClassID = null, string subSystemID = null)
		{
            string showMsg;
			int successcount = 0;

			try
			{
				// A null list throws here and is caught below, so the exception message is shown
				// instead of the selection prompt.
				if (words.Count > 0)
				{
					OperateResultCollection operations = new OperateResultCollection();
					if (string.IsNullOrWhiteSpace(topClassID) && string.IsNullOrWhiteSpace(subSystemID))
					{
						foreach (DynamicObject word in words)
						{
							// Each record is sent as a one-element list, so the boolean result
							// belongs to exactly that record.
							bool successflag = LangWordManageServiceHelper.CommitToCommonWordBank(this.View.Context, new List<DynamicObject>() { word }, sourcetype);
							if (!successflag)
							{
								operations.Add(GetFailCommit2BankResutl(word));
							}
							else
							{
								operations.Add(GetSuccessCommit2BankResutl(word));
								successcount = successcount + 1;
							}

						}
					}
					else
					{
						foreach (DynamicObject word in words)
						{
							bool successflag = LangWordManageServiceHelper.CommitToDomainWordBank(this.View.Context, new List<DynamicObject>() { word }, sourcetype, topClassID, subSystemID);
							if (!successflag)
							{
								operations.Add(GetFailCommit2BankResutl(word));
							}
							else
							{
								operations.Add(GetSuccessCommit2BankResutl(word));
								successcount = successcount + 1;
							}

						}
					}
					// With two or more records, the results go to a batch dialog; for example, 3
					// words with 1 failure show three rows, one of them failed. A single record
					// gets only a plain success or failure message.
					if (words.Count > 1)
					{
						this.View.ShowOperateResult(operations, "BOS_ListBatchTips");
					}
					else
					{
						// Exactly one record was sent on this path, so successcount is either 0 or
						// 1.
						if (successcount == 0)
						{
                            showMsg = ResManager.LoadKDString("提交失败,已经存在相同词条!", "002439030013924", Kingdee.BOS.Resource.SubSystemType.BOS);
                            this.View.ShowMessage(showMsg);
						}
						else
						{
                            showMsg = ResManager.LoadKDString("提交成功!", "002439030013927", Kingdee.BOS.Resource.SubSystemType.BOS);
                            this.View.ShowMessage(showMsg);
						}
					}


				}
				else
				{
                    showMsg = ResManager.LoadKDString("请选择要提交的词条", "002439030013930", Kingdee.BOS.Resource.SubSystemType.BOS);
                    this.View.ShowMessage(showMsg);
				}

			}
			catch (Exception ex)
			{
                // An exception in the middle of the loop drops the results gathered so far, and no
                // partial summary is shown.
                showMsg = ResManager.LoadKDString("提交失败,过程中发生异常!", "002439030013933", Kingdee.BOS.Resource.SubSystemType.BOS);
                this.View.ShowErrMessage(ex.ToString(), showMsg);
			}
		}

		/// <summary>
		/// 成功获取提交到词库的操作结果
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		private OperateResult GetSuccessCommit2BankResutl(DynamicObject o)
		{
			// SourceValue serves both as the result key and as the text shown after the term
			// label.
			return InteractionHelper.GetNormalResult(o["SourceValue"].ToString(),
				ResManager.LoadKDString("词条:", "002439030013936", Kingdee.BOS.Resource.SubSystemType.BOS) + o["SourceValue"].ToString(),
				ResManager.LoadKDString("提交成功!", "002439030013927", Kingdee.BOS.Resource.SubSystemType.BOS));
		}

		/// <summary>
		/// 失败获取提交到词库的操作结果
		/// </summary>
		/// <param name="o"></param>
		/// <returns></returns>
		private OperateResult GetFailCommit2BankResutl(DynamicObject o)
		{
			// A false return is reported as a fatal error for this record only; the other records
			// keep their own results.
			return InteractionHelper.GetFatalErrorResult(o["SourceValue"].ToString(),
			   ResManager.LoadKDString("词条:", "002439030013936", Kingdee.BOS.Resource.SubSystemType.BOS) + o["SourceValue"].ToString(),
			   ResManager.LoadKDString("提交失败,可能词库已经存在相同词条!", "002439030013939", Kingdee.BOS.Resource.SubSystemType.BOS));
		}
	}
}
