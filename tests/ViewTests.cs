/*
 * Tests the view side of the language tool. Find, replace, search and filter commands open
 * floating forms over a FormView, and locale replacers match and replace text. Filter views build
 * their field, sort and column lists from the parent list's layout. Permission rows decide toolbar
 * access and lookups, F7 lookups write the chosen rows back into fields, and an entry grid turns
 * to the page of a row. Most tests build a FormView on a fresh context and inspect what the view
 * recorded: ShownForms with their callbacks, Messages and UpdatedViews.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Kingdee.BOS;
using Kingdee.BOS.Core;
using Kingdee.BOS.Core.CommonFilter;
using Kingdee.BOS.Core.DynamicForm;
using Kingdee.BOS.Core.DynamicForm.PlugIn.ControlModel;
using Kingdee.BOS.Core.Enums;
using Kingdee.BOS.Core.List;
using Kingdee.BOS.Core.Metadata;
using Kingdee.BOS.Core.Metadata.ControlElement;
using Kingdee.BOS.Core.Metadata.EntityElement;
using Kingdee.BOS.Core.Metadata.FieldElement;
using Kingdee.BOS.MultiLang.Command.ShowFormCommand;
using Kingdee.BOS.MultiLang.Core;
using Kingdee.BOS.MultiLang.Util;
using Kingdee.BOS.Orm.DataEntity;
using Kingdee.BOS.ServiceHelper;
using Xunit;
using ResSourceType = Kingdee.BOS.Lang.Enum.LangEnums.ResSourceType;

namespace MultiLang.Tests
{
    /// <summary>Dialogs, replacers, filter fields, permissions, lookups and grid paging.</summary>
    public class ViewTests
    {
        private static void Sql(Context ctx, string sql, params object[] values)
        {
            // Binds the values by position as @p0, @p1 and so on, each typed DbType.Object, so the
            // SQL must name its parameters in the same order as the values.
            DBServiceHelper.Execute(ctx, sql, values.Select((v, i) => new SqlParam("@p" + i, DbType.Object, v)).ToList());
        }

        /// <summary>A list with a head, two entries, a lookup field and a hidden field, each field with its appearance.</summary>
        private static FormView ListView(Context ctx)
        {
            var form = TestHost.SampleForm("L1", "词条列表", "单号");
            var entry2 = new EntryEntity { Key = "FEntity2", EntryName = "FEntity2" };
            form.BusinessInfo.Entrys.Add(entry2);
            var entry = form.BusinessInfo.GetEntity("FEntity");
            entry.AddField(new Field { Key = "FSource", Name = new LocaleValue("源文"), FieldType = 231, ConditionType = 3, ListTabIndex = 1 });
            entry.AddField(new Field { Key = "FHidden", Name = new LocaleValue("隐藏") });
            entry2.AddField(new BaseDataField { Key = "FUser", Name = new LocaleValue("用户"), FieldType = 127, SrcDisplayFieldName = "FName" });
            foreach (var field in form.BusinessInfo.Entrys.SelectMany(e => e.Fields))
            {
                // FHidden is hidden from filter, sort and list, and only FUser is hidden by
                // default. This lets the filter tests tell each appearance flag apart.
                bool shown = field.Key != "FHidden";
                form.LayoutInfo.Appearances.Add(new FieldAppearance { Key = field.Key, Field = field, FilterVisible = shown, SortVisible = shown, ListVisible = shown, DefaultVisible = field.Key != "FUser" });
            }
            return new FormView(ctx, form);
        }

        [Fact]
        public void EachCommandShowsItsFloatingFormOverTheView()
        {
            var view = new FormView(TestHost.NewContext(), TestHost.SampleForm("F1", "词条列表"));
            Action<FormResult> back = r => { };

            // Find and search are shown without a callback and replace and filter with one. The
            // bool list below checks this by comparing each shown form's callback to back.
            new FindCommand().Show(view, TestHost.LangContext());
            new ReplaceCommand().Show(view, TestHost.LangContext(), back);
            new SearchCommand(ResSourceType.XmlData).Show(view, TestHost.LangContext());
            new FilterCommand { CustomParams = new Dictionary<string, object> { { "Rows", 5 } } }.Show(view, TestHost.LangContext(), back);

            var shown = view.ShownForms.Select(s => s.Key).ToList();
            Assert.Equal(new[] { FormIdConst.BOS_LangFind, FormIdConst.BOS_LangReplace, FormIdConst.BOS_LangSearch, FormIdConst.BOS_LangToolFilterForm }, shown.Select(p => p.FormId));
            Assert.Equal(new[] { false, true, false, true }, view.ShownForms.Select(s => s.Value == back));
            Assert.All(shown, p => Assert.Equal(ShowType.Floating, p.OpenStyle.ShowType));
            Assert.All(shown, p => Assert.Equal("FEntity", p.CustomParams["TargetKey"]));
            // Each dialog has a fixed size (find 470x300, replace 528x197, search 0x0) and passes
            // the source and destination locales from the language context.
            Assert.Equal(new[] { "470x300/2052>1033", "528x197/2052>1033", "0x0/2052>1033" },
                shown.Take(3).Select(p => p.Width + "x" + p.Height + "/" + p.CustomParams["SourceLocaleId"] + ">" + p.CustomParams["DestLocaleId"]));
            // Search passes its ResSourceType as text, and XmlData must give 2.
            Assert.Equal("2", shown[2].CustomParams["ResSourceType"]);
            var filter = (FilterShowParameter)shown[3];
            Assert.Equal("过滤：[词条列表]", filter.Caption);
            Assert.Equal(new[] { "F1", "F1", "1" }, new[] { filter.BillFormId, filter.CustomParams["billFormID"], filter.CustomParams["resSourceType"] });
            // The filter form's page id is the view's page id plus _Filter, and it uses the view's
            // page id as both parent and cache id.
            Assert.Equal((view.PageId + "_Filter", view.PageId, view.PageId), (filter.PageId, filter.ParentPageId, filter.OpenStyle.CacheId));
            Assert.Equal(5, filter.CustomComplexParams["Rows"]);

            // Replace with a null view must throw KDException with this message.
            var ex = Assert.Throws<KDException>(() => new ReplaceCommand().Show(null, TestHost.LangContext(), back));
            Assert.Equal("调用者视图为空!", ex.Message);
        }

        [Fact]
        public void EnglishReplacesLiterallyKeepingEdgeSpacesOthersByRegularExpression()
        {
            // The 1033 replacer matches literally, so parentheses and the dot are plain text and
            // $1 is inserted as written; true ignores case. Edge spaces in the search text are
            // kept, so " b " consumes both spaces of "a b d". The 2052 replacer uses regular
            // expressions, so t[a-z]+ with ignore case hits both words and $2.$1 swaps the groups.
            var en = ReplacerFactory.GetReplacer("1033");
            Assert.Equal("Sum (USD) due", en.Replace("Total (usd) due", "total (USD)", "Sum (USD)", true));
            Assert.Equal("a c d", en.Replace("a b d", " b ", "c", false));
            Assert.Equal("$1 x", en.Replace("a.b x", "A.B", "$1", true));
            Assert.Equal("Sum-Sum", ReplacerFactory.GetReplacer("2052").Replace("Total-TOTAL", "t[a-z]+", "Sum", true));
            Assert.Equal("b.a x", ReplacerFactory.GetReplacer("2052").Replace("a.b x", @"(\w)\.(\w)", "$2.$1", false));
        }

        [Theory]
        [InlineData("1033", "Total (USD)", "(usd)", true, true)]
        [InlineData("1033", "Total (USD)", "(usd)", false, false)]
        [InlineData("3076", "Total", "T.tal", false, true)]
        [InlineData("3076", "total", "T.tal", true, true)]
        public void IsMatchTakesThePatternByLocaleAndCaseOption(string locale, string input, string pattern, bool ignoreCase, bool expected)
        {
            // For 1033, (usd) matches Total (USD) only when case is ignored. For 3076, T.tal is a
            // regular expression: it matches Total with case respected and total only when case is
            // ignored.
            Assert.Equal(expected, ReplacerFactory.GetReplacer(locale).IsMatch(input, pattern, ignoreCase));
        }

        [Fact]
        public void FilterFieldsOfTheChosenEntriesAreAddedOnceWithTheirEntitiesSelectable()
        {
            var ctx = TestHost.NewContext();
            var list = ListView(ctx);
            var filterView = new FormView(ctx, TestHost.SampleForm("FLT", "过滤")) { ParentFormView = list };
            var model = (ICommonFilterModelService)filterView.Model;

            // From FEntity's fields only FSource is kept, because FHidden's appearance turns
            // filtering off.
            filterView.InitFilterFieldList(list.LayoutInfo, list.BusinessInfo.GetEntity("FEntity").Fields);
            Assert.Equal(new[] { "FSource" }, model.FilterObject.Fields.Select(f => f.Key));
            // The same entries are passed twice, and each field must still appear once. The
            // filter, sort and column lists all get both entries as selectable, written between
            // commas.
            filterView.InitFilterFieldList(new List<string> { "FEntity", "FEntity2" });
            filterView.InitFilterFieldList(new List<string> { "FEntity", "FEntity2" });

            Assert.Equal(new[] { "FSource", "FUser" }, model.FilterObject.Fields.Select(f => f.Key));
            Assert.Equal(new[] { "FSource", "FUser" }, model.SortObject.Fields.Select(f => f.FieldName));
            Assert.Equal(new[] { "FSource", "FUser" }, model.ColumnObject.Fields.Select(f => f.Key));
            Assert.All(new[] { model.FilterObject.SelectEntity, model.SortObject.SelectEntity, model.ColumnObject.SelectEntity }, s => Assert.Equal(",FEntity,FEntity2,", s));
        }

        [Fact]
        public void WithoutEntitiesEveryEntryIsTakenAndFieldsKeepTheirAppearance()
        {
            var ctx = TestHost.NewContext();
            var filterView = new FormView(ctx, TestHost.SampleForm("FLT", "过滤")) { ParentFormView = ListView(ctx) };
            var model = (ICommonFilterModelService)filterView.Model;

            // With no entity list, every entry contributes, including F0 from the head, and
            // SelectEntity stays null.
            filterView.InitFilterFieldList();

            Assert.Equal(new[] { "F0", "FSource", "FUser" }, model.FilterObject.Fields.Select(f => f.Key));
            Assert.Null(model.FilterObject.SelectEntity);
            var source = model.FilterObject.Fields[1];
            // FSource keeps storage type 231 and compare group 3 under the field name FSOURCE.
            // FUser becomes a lookup reading FName as varchar. Column visibility follows
            // DefaultVisible, which is false only for FUser, and FSource's list index 1 becomes
            // its column index.
            Assert.Equal(((SqlStorageType)231, 3, "FSOURCE", "FEntity"), (source.FieldType, source.CompareGroupID, source.FieldName, source.EntityKey));
            var user = Assert.IsType<FilterLookUpField>(model.FilterObject.Fields[2]);
            Assert.Equal((SqlStorageType.Sqlvarchar, "FName", "FUser"), (user.FieldType, user.SrcFieldName, ((Field)user.LookUpField).Key));
            Assert.Equal(new[] { true, true, false }, model.ColumnObject.Fields.Select(c => c.Visible));
            Assert.Equal(1, model.ColumnObject.Fields[1].ColIndex);
        }

        [Fact]
        public void MappedToolbarItemsFollowThePermissionRowsUnmappedPass()
        {
            var ctx = TestHost.NewContext();
            // Only one permission row exists for user 100. TBNOTMAPPED maps to no item and passes,
            // TBSAVE must be covered by the inserted row, and TBDELETE, which has no row, is
            // refused.
            Sql(ctx, "INSERT INTO T_SEC_FUNCPERMISSION (FUSERID, FOBJECTTYPEID, FPERMISSIONITEMID) VALUES (@p0, @p1, @p2)", 100, "BOS_LangFormTransBill", "aa019112fa3c412c8af1938b7d542507");

            Assert.True(LangToolUtil.IsAuthorizePermission(ctx, "BOS_LangFormTransBill", "TBNOTMAPPED"));
            Assert.True(LangToolUtil.IsAuthorizePermission(ctx, "BOS_LangFormTransBill", "TBSAVE"));
            Assert.False(LangToolUtil.IsAuthorizePermission(ctx, "BOS_LangFormTransBill", "TBDELETE"));
        }

        /// <summary>Two users as base data, and a view with a head text field and an entry of two rows.</summary>
        private static FormView LookupView(Context ctx, out BaseDataField userField)
        {
            // Saves two users to SEC_User, then adds two empty rows to FEntity so an entry lookup
            // can target row index 1. The returned FUser field looks up SEC_User.
            var type = TestHost.Bill(ctx, "SEC_User").GetDynamicObjectType();
            foreach (var u in new[] { "Ann|A01|ann@x.org", "Bob|B02|bob@x.org" })
            {
                var row = new DynamicObject(type);
                var v = u.Split('|');
                row["Name"] = v[0]; row["Number"] = v[1]; row["Email"] = v[2];
                BusinessDataServiceHelper.Save(ctx, row);
            }
            var form = TestHost.SampleForm("F7", "选择用户", "用户");
            form.BusinessInfo.GetEntity("FEntity").AddField(new Field { Key = "FMail" });
            var view = new FormView(ctx, form);
            var rows = (DynamicObjectCollection)view.Model.DataObject["FEntity"];
            rows.Add(new DynamicObject(rows.DynamicCollectionItemPropertyType));
            rows.Add(new DynamicObject(rows.DynamicCollectionItemPropertyType));
            userField = new BaseDataField { Key = "FUser", LookUpObject = new LookUpObject { FormId = "SEC_User" } };
            return view;
        }

        private static void Choose(FormView view, params string[] pkNameNumber)
        {
            // Answers the newest shown form's callback with rows given as key|name|number, as if
            // they were chosen in the list, so call it right after each DoF7ButtonClick.
            var chosen = new ListSelectedRowCollection();
            chosen.AddRange(pkNameNumber.Select(s => s.Split('|')).Select(v => new ListSelectedRow { PrimaryKeyValue = v[0], Name = v[1], Number = v[2] }));
            view.ShownForms.Last().Value(new FormResult(chosen));
        }

        [Fact]
        public void TheChosenUsersNamesLandInTheField()
        {
            var view = LookupView(TestHost.NewContext(), out var userField);

            // With FName as the property, both chosen names are joined with ';' into head field
            // F0. The list opens as a multi-select base-data list under the view's page.
            view.DoF7ButtonClick("F0", userField, null, true, "FName");
            Choose(view, "1|Ann|A01", "2|Bob|B02");

            var list = (ListShowParameter)view.ShownForms.Single().Key;
            Assert.Equal(("SEC_User", true, view.PageId, (int)BOSEnums.Enu_ListType.BASEDATA), (list.FormId, list.MultiSelect, list.ParentPageId, list.ListType));
            Assert.Equal("Ann;Bob", view.Model.DataObject["0"]);
        }

        [Fact]
        public void NumbersJoinAndAnotherPropertyIsReadForTheEntryRow()
        {
            var view = LookupView(TestHost.NewContext(), out var userField);

            // With no property name, the numbers are joined. For the entry field FMail at row 1,
            // the chosen user's FEmail is read and written only to that row, so row 0 stays null.
            view.DoF7ButtonClick("F0", userField, null, true);
            Choose(view, "1|Ann|A01", "2|Bob|B02");
            view.DoF7ButtonClick("FMail", userField, null, false, "FEmail", iRow: 1);
            Choose(view, "2|Bob|B02");

            Assert.Equal("A01;B02", view.Model.DataObject["0"]);
            var rows = (DynamicObjectCollection)view.Model.DataObject["FEntity"];
            Assert.Equal(new object[] { null, "bob@x.org" }, rows.Select(r => r["Mail"]));
        }

        [Fact]
        public void ACallbackReplacesTheDefaultAndNoViewPermissionShowsNoList()
        {
            var ctx = TestHost.NewContext();
            var view = LookupView(ctx, out var userField);
            Action<FormResult> back = r => { };

            // A given callback must reach the shown list as it is.
            view.DoF7ButtonClick("F0", userField, back);
            Assert.Same(back, view.ShownForms.Single().Value);

            // Once SEC_User has a permission-control row, a user without its view item gets only
            // this message and no new list. Granting View for user 100 lets the list open again.
            Sql(ctx, "INSERT INTO t_SEC_ObjectTypePermission (FOBJECTTYPEID, FPERMISSIONCONTROL) VALUES (@p0, '1')", "SEC_User");
            view.DoF7ButtonClick("F0", userField, back);
            Assert.Single(view.ShownForms);
            Assert.Equal(new[] { "没有目标单据的“查看”权限！" }, view.Messages);

            Sql(ctx, "INSERT INTO T_SEC_FUNCPERMISSION (FUSERID, FOBJECTTYPEID, FPERMISSIONITEMID) VALUES (@p0, @p1, @p2)", 100, "SEC_User", PermissionItems.View);
            view.DoF7ButtonClick("F0", userField, back);
            Assert.Equal(2, view.ShownForms.Count);
        }

        [Fact]
        public void GotoRowTurnsToThePageHoldingTheRowAndFocusesIt()
        {
            var view = new FormView(TestHost.NewContext(), TestHost.SampleForm("F1", "词条列表"));
            var rows = (DynamicObjectCollection)view.Model.DataObject["FEntity"];
            for (int i = 0; i < 25; i++) rows.Add(new DynamicObject(rows.DynamicCollectionItemPropertyType));
            view.GetEntryState("FEntity").PageRows = 10;
            var grid = view.GetControl<EntryGrid>("FEntity");

            // With 10 rows a page, row 21 is on page index 2 (21 / 10 = 2). Row 24 is on the same
            // page, so the grid is not refreshed again. Row 3 turns to page 0 and refreshes
            // FEntity a second time.
            grid.GotoRow(21, view, "FEntity");
            Assert.Equal((2, 21, 1), (view.GetEntryState("FEntity").CurrentPageIndex, grid.FocusRowIndex, view.UpdatedViews.Count));

            grid.GotoRow(24, view, "FEntity");
            Assert.Equal((2, 24, 1), (view.GetEntryState("FEntity").CurrentPageIndex, grid.FocusRowIndex, view.UpdatedViews.Count));

            grid.GotoRow(3, view, "FEntity");
            Assert.Equal((0, 3, 2), (view.GetEntryState("FEntity").CurrentPageIndex, grid.FocusRowIndex, view.UpdatedViews.Count));
            Assert.All(view.UpdatedViews, k => Assert.Equal("FEntity", k));
        }
    }
}
