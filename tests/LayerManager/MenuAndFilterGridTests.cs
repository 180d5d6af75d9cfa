/*
 * Tests that the Layer Manager's menu items ask for their state when their own menu pops up, that
 * the filter grid keeps a blank row for a new criterion, and that the search box passes its
 * colours to its text box.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.LayerManager;
using Xunit;
using MenuItem = Autodesk.AutoCAD.LayerManager.MenuItem;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.LayerManager
{
    /// <summary>
    /// Classes that share the "LayerManager" collection run one after another.
    /// </summary>
    [Collection("LayerManager")]
    public class MenuAndFilterGridTests
    {
        static void RaisePopup(Menu menu)
        {
            // OnPopup is protected, so it is found by reflection with its exact signature and
            // invoked as a real popup would.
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
            // Each Update handler sets what it changes on the event arguments, and the item takes
            // those values.
            subItem.Update += (s, e) => e.Visible = false;

            RaisePopup(menu);
            Assert.True(lockItem.Checked);
            Assert.False(lockItem.Enabled);
            // subItem is still visible because its handler runs only when its own menu, sub, pops
            // up.
            Assert.True(subItem.Visible);

            RaisePopup(sub);
            Assert.False(subItem.Visible);
        }

        [Fact]
        public void TheFilterGridKeepsAnEmptyRowForANewCriterion()
        {
            var doc = Application.DocumentManager.Add("");
            var mgr = new LayerViewManager(doc.Database, null, true, null);
            var view = new FilterView(mgr);
            var grid = new FilterGrid();
            var form = new Form();
            form.Controls.Add(grid);
            var images = new ImageList();
            // Setting up the columns gives the view one empty row.
            grid.InitializeColumns(view, images, false, false, mgr.LinetypeCache);
            Assert.Equal(1, view.Count);

            var nameColumn = (FilterGridBaseColumn)grid.Columns["Name"];
            nameColumn.Edit(grid.ListManager, 0);
            nameColumn.CommitValue("W*");
            // Committing "W*" in row 0 turns that row into NAME=="W*", and a new empty row 1
            // stays, so the count goes from 1 to 2.
            grid.DeleteEmptyRow();

            Assert.Equal(2, view.Count);
            Assert.Equal("NAME==\"W*\"", ((FilterComponent)view[0]).Expression);
            Assert.True(((FilterComponent)view[1]).IsEmpty);
            form.Dispose();
        }

        [Fact]
        public void TheSearchBoxHandsItsThemeColoursToItsTextBox()
        {
            var box = new SearchBox();
            box.BackColor = Color.FromArgb(59, 68, 83);
            box.ForeColor = Color.Gainsboro;

            // Single also checks that the box holds exactly one TextBox.
            var edit = box.Controls.OfType<TextBox>().Single();
            Assert.Equal(box.BackColor, edit.BackColor);
            Assert.Equal(box.ForeColor, edit.ForeColor);
        }
    }
}
