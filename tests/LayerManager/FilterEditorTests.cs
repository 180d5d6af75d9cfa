/*
 * Tests the Layer Filter Properties dialog and the manager's filter tree. Each test builds a
 * manager through LayerViewTests.Manager and adds a filter "F", which becomes current, then edits
 * through its proxy. Checks read the result back from the proxy's RealFilter, the dialog's named
 * controls and the manager's lookups. Private handlers and the protected load and close hooks are
 * reached through reflection.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Xunit;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.LayerManager
{
    // The Layer Filter Properties dialog (the form is not shown: its handlers are called as its
    // buttons and its opening and closing would) and the filters of the tree beneath the palette.
    [Collection("LayerManager")]
    public class FilterEditorTests
    {
        const BindingFlags Private = BindingFlags.Instance | BindingFlags.NonPublic;

        /// <summary>
        /// Click handlers take (sender, EventArgs), so sender is passed as null.
        /// </summary>
        static void Call(FilterEditor editor, string method)
        {
            typeof(FilterEditor).GetMethod(method, Private).Invoke(editor, new object[] { null, EventArgs.Empty });
        }

        static void Raise(FilterEditor editor, string method)
        {
            // The parameter types pick the overload that takes a single EventArgs, as OnLoad and
            // OnClosed do.
            typeof(FilterEditor).GetMethod(method, Private, null, new[] { typeof(EventArgs) }, null).Invoke(editor, new object[] { EventArgs.Empty });
        }

        static T Control<T>(FilterEditor editor, string name) where T : Control
        {
            // The search includes nested controls, and the first match is used; with no match, the
            // index throws.
            return (T)editor.Controls.Find(name, true)[0];
        }

        static FilterEditor Editor(LayerViewManager mgr, LayerFilterProxy proxy)
        {
            return new FilterEditor(null, mgr, proxy, new ImageList(), new ContextMenu(), true);
        }

        static LayerFilterProxy Filter(LayerViewManager mgr, string expression)
        {
            // AddFilter makes the new filter current, so the current proxy is the one for F.
            mgr.AddFilter(new LayerFilter { Name = "F", FilterExpression = expression });
            return mgr.CurrentFilterProxy;
        }

        [Fact]
        public void TheEditorReadsEachCriterionBackRebuildsTheExpressionOnAnEditAndCancelRestoresIt()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            const string original = "NAME==\"W*\" AND LOCKED==\"True\" AND COLOR==\"red\" OR USED==\"FALSE\" AND VPOVERRIDES==\"FALSE\" AND OFF==\"True\" AND LINEWEIGHT==\"LineWeight035\"";
            var proxy = Filter(mgr, original);

            using (var editor = Editor(mgr, proxy))
            {
                var grid = Control<FilterGrid>(editor, "gridFilter_");
                var view = (FilterView)grid.ListManager.List;
                // OR splits the expression into grid rows: the first three AND criteria form row
                // 0, and the last four form row 1.
                Assert.Equal("NAME==\"W*\" AND LOCKED==\"True\" AND COLOR==\"red\"", ((FilterComponent)view[0]).Expression);
                Assert.Equal("USED==\"FALSE\" AND VPOVERRIDES==\"FALSE\" AND OFF==\"True\" AND LINEWEIGHT==\"LineWeight035\"", ((FilterComponent)view[1]).Expression);
                Assert.Equal(original, Control<TextBox>(editor, "textBoxFilterExpression").Text);
                // Only one of the manager's layers matches the expression, so the preview shows a
                // single row.
                Assert.Equal(1, Control<LayerGrid>(editor, "gridPreview_").RowCount);

                var frozen = (FilterGridBaseColumn)grid.Columns["IsFrozen"];
                // Row 2 is the empty row after the two criteria; committing Frozen there appends "
                // OR FROZEN==\"True\"" to the filter and its text box.
                frozen.Edit(grid.ListManager, 2);
                frozen.CommitValue(true);

                string rebuilt = "NAME==\"W*\" AND LOCKED==\"True\" AND COLOR==\"red\" OR USED==\"FALSE\" AND VPOVERRIDES==\"FALSE\" AND OFF==\"True\" AND LINEWEIGHT==\"LineWeight035\" OR FROZEN==\"True\"";
                Assert.Equal(rebuilt, proxy.RealFilter.FilterExpression);
                Assert.Equal(rebuilt, Control<TextBox>(editor, "textBoxFilterExpression").Text);

                // Cancel puts back the expression that the filter had when the dialog opened.
                Call(editor, "btnCancel__Click");
                Assert.Equal(original, proxy.RealFilter.FilterExpression);
            }
        }

        [Fact]
        public void DeleteRowRemovesTheRightClickedRowNotTheCurrentOne()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var proxy = Filter(mgr, "NAME==\"A*\" OR NAME==\"B*\"");

            using (var editor = Editor(mgr, proxy))
            {
                var grid = Control<FilterGrid>(editor, "gridFilter_");
                grid.ListManager.Position = 1;
                // The current row is 1, but clickRow_ records row 0 as a right-click would, and
                // the delete removes row 0, leaving only B*.
                typeof(FilterEditor).GetField("clickRow_", Private).SetValue(editor, 0);
                Call(editor, "ID_FILTERCTX_DELETEROW_Click");
                Assert.Equal("NAME==\"B*\"", proxy.RealFilter.FilterExpression);
            }
        }

        [Fact]
        public void OKNamesTheFilterAndKeepsTheColumnLayoutForTheNextOpening()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var proxy = Filter(mgr, "NAME==\"W*\"");

            using (var editor = Editor(mgr, proxy))
            {
                // Column layout is restored on load and saved on close, so both hooks are raised
                // around the edits.
                Raise(editor, "OnLoad");
                var grid = Control<FilterGrid>(editor, "gridFilter_");
                grid.HideShowColumn("Color");
                grid.Columns["Name"].Width = 150;
                Control<TextBox>(editor, "editName_").Text = "Walls filter";
                Call(editor, "btnOK__Click");
                Raise(editor, "OnClosed");
            }
            Assert.Equal("Walls filter", proxy.RealFilter.Name);
            // After OK the proxy is found by its new name.
            Assert.Same(proxy, mgr.FindFilter("Walls filter"));

            using (var editor = Editor(mgr, proxy))
            {
                Raise(editor, "OnLoad");
                var grid = Control<FilterGrid>(editor, "gridFilter_");
                Assert.False(grid.Columns["Color"].Visible);
                Assert.Equal(150, grid.Columns["Name"].Width);
                // The hidden Color column also carries over to the preview grid.
                Assert.False(Control<LayerGrid>(editor, "gridPreview_").Columns["Color"].Visible);
            }
        }

        [Fact]
        public void AFilterAddedUnderTheCurrentOneBecomesCurrentAndIsFoundByItsNewNameUntilRemoved()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var group = new LayerGroup { Name = "G" };
            group.LayerIds.Add(mgr.FindLayer("Doors").ObjectId);

            // The group is added under the root filter, which was current, and becomes current
            // itself, so the view shows only Doors.
            mgr.AddFilter(group);
            Assert.Same(group, mgr.CurrentFilter);
            Assert.True(mgr.RootFilter.NestedFilters.Contains(group));
            Assert.Equal(1, mgr.CurrentView.Count);

            // Renaming through the proxy changes the lookup: the new name finds the proxy and the
            // old one finds nothing.
            mgr.CurrentFilterProxy.Name = "Openings";
            Assert.Same(mgr.CurrentFilterProxy, mgr.FindFilter("Openings"));
            Assert.Null(mgr.FindFilter("G"));

            // Removing the current filter makes the root current again, and the view goes back to
            // all 4 layers.
            mgr.RemoveCurrentFilter();
            Assert.Same(mgr.RootFilter, mgr.CurrentFilter);
            Assert.False(mgr.RootFilter.NestedFilters.Contains(group));
            Assert.Equal(4, mgr.CurrentView.Count);
        }
    }
}
