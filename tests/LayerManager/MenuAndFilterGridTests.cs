using System;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.LayerManager;
using Xunit;
using MenuItem = Autodesk.AutoCAD.LayerManager.MenuItem;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.LayerManager
{
    [Collection("LayerManager")]
    public class MenuAndFilterGridTests
    {
        static void RaisePopup(Menu menu)
        {
            menu.GetType().GetMethod("OnPopup", BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { typeof(EventArgs) }, null)
                .Invoke(menu, new object[] { EventArgs.Empty });
        }

        [Fact]
        public void AMenuPoppingUpAsksItsItemsForTheirState()
        {
            var menu = new ContextMenu();
            var lockItem = new MenuItem();
            var plainItem = new System.Windows.Forms.MenuItem();
            var sub = new MenuItem();
            var subItem = new MenuItem();
            sub.MenuItems.Add(subItem);
            menu.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] { lockItem, plainItem, sub });
            lockItem.Update += (s, e) => { e.Checked = true; e.Enabled = false; };
            subItem.Update += (s, e) => e.Visible = false;
            plainItem.Enabled = false;

            RaisePopup(menu);
            Assert.True(lockItem.Checked);
            Assert.False(lockItem.Enabled);
            Assert.False(plainItem.Enabled);
            Assert.True(subItem.Visible);

            RaisePopup(sub);
            Assert.False(subItem.Visible);
        }

        [Fact]
        public void TheFilterGridHasThePreviewColumnsAndKeepsAnEmptyRowForANewCriterion()
        {
            var doc = Application.DocumentManager.Add("");
            var mgr = new LayerViewManager(doc.Database, null, true, null);
            var view = new FilterView(mgr);
            var grid = new FilterGrid();
            var form = new Form();
            form.Controls.Add(grid);
            var images = new ImageList();
            grid.InitializeColumns(view, images, false, false, mgr.LinetypeCache);

            var names = new string[grid.Columns.Count];
            for (int i = 0; i < names.Length; i++)
                names[i] = grid.Columns[i].DataPropertyName;
            Assert.Equal(new[] { "IsUsed", "Name", "IsOn", "IsFrozen", "IsLocked", "Color", "LinetypeName", "LineWeight",
                "Transparency", "PlotStyleName", "IsPlottable", "ViewportVisibilityDefault", "ViewportVisibilityCurrent",
                "ViewportColor", "ViewportLinetypeName", "ViewportLineWeight", "ViewportTransparency", "ViewportPlotStyleName" }, names);
            Assert.Equal(1, view.Count);

            var nameColumn = (FilterGridBaseColumn)grid.Columns["Name"];
            nameColumn.Edit(grid.ListManager, 0);
            nameColumn.CommitValue("W*");
            grid.DeleteEmptyRow();

            Assert.Equal(2, view.Count);
            Assert.Equal("NAME==\"W*\"", ((FilterComponent)view[0]).Expression);
            Assert.True(((FilterComponent)view[1]).IsEmpty);
            form.Dispose();
        }

        [Fact]
        public void TheSearchBoxPromptIsNoTextAndTheDefaultTextCountsAsEmpty()
        {
            var box = new SearchBox();
            int changes = 0;
            box.TextChanged += (s, e) => changes++;

            box.Notification = "Search for layer";
            Assert.Equal(0, changes);
            Assert.True(box.IsEditEmpty);

            box.DefaultText = "*";
            box.Text = "*";
            Assert.True(box.IsEditEmpty);
            box.Text = "W*";
            Assert.False(box.IsEditEmpty);

            box.ClearEditor();
            Assert.Equal("", box.Text);
            Assert.Equal(3, changes);
        }
    }
}
