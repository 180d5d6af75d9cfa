/*
 * Tests the modal layer dialog's edits, each run against a fresh document and manager built by
 * LayerViewTests.Manager, which leaves the session's transaction open. Grid binds a LayerGrid to
 * that manager, and Click runs a column's editor for one record. Dialogs are answered through
 * AcWin.HostDialog.Answer or TaskDialog.Answer, and each is set back to null in a finally so that
 * no answer leaks into another test. Reads such as Layer and FrozenIn use
 * db.TransactionManager.GetObject without starting a transaction of their own, so they see the
 * uncommitted state of the session. Layout switches a document to a paper-space layout with
 * viewports, for the viewport-override columns and statuses.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using Xunit;
using AcWin = Autodesk.AutoCAD.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Tests.LayerManager
{
    // The modal dialog's edits: each goes from a cell of the layer grid (its editor, then the
    // record) into the layer inside the session's transaction, which Cancel rolls back.
    // (Descriptions are left out: LayerRecord.Description's getter names the palette control,
    // whose class does not load here.)
    [Collection("LayerManager")]
    public class LayerEditTests
    {
        /// <summary>
        /// Builds a grid whose columns come from the manager's current view, so the row indexes
        /// used below are indexes into grid.ListManager.List.
        /// </summary>
        static LayerGrid Grid(LayerViewManager mgr)
        {
            var grid = new LayerGrid();
            // The grid is placed on a throwaway form before its columns are initialized.
            new Form().Controls.Add(grid);
            grid.InitializeColumns(null, mgr, mgr.CurrentView, new ImageList(), false);
            return grid;
        }

        // A click in the cell: its editor runs (a dialog answers through HostDialog.Answer) and commits.
        static bool Click(LayerGrid grid, string column, AbstractRecord record, Func<object, DialogResult> answer = null)
        {
            // The answer must be in place before EditValue, because the editor's dialog asks for
            // it while the edit runs. Passing no answer leaves the dialog unanswered, and in the
            // first test the Color click then returns false.
            AcWin.HostDialog.Answer = answer;
            try
            {
                // The record's row is looked up in the list manager's list, and the result is
                // whatever the column's editor reports for that row.
                return ((LayerGridBaseColumn)grid.Columns[column]).EditValue(grid.ListManager, grid.ListManager.List.IndexOf(record));
            }
            finally
            {
                AcWin.HostDialog.Answer = null;
            }
        }

        /// <summary>
        /// The layer is opened through the transaction manager while the session's transaction is
        /// open, so the test sees the manager's uncommitted edits.
        /// </summary>
        static LayerTableRecord Layer(Database db, string name)
        {
            var table = (LayerTable)db.TransactionManager.GetObject(db.LayerTableId, OpenMode.ForRead);
            return (LayerTableRecord)db.TransactionManager.GetObject(table[name], OpenMode.ForRead);
        }

        /// <summary>
        /// Adds a linetype in its own transaction, started while the session's transaction is still
        /// open, and returns its id.
        /// </summary>
        static ObjectId AddLinetype(Database db, string name)
        {
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForWrite);
                var id = table.Add(new LinetypeTableRecord { Name = name });
                tr.Commit();
                return id;
            }
        }

        [Fact]
        public void EachCellOfARowEditsItsLayerAndTheNameCellRenamesIt()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            // PlotStyleMode is set to false before the grid is built; the PlotStyleName click
            // below then expects to store the named style "Thin".
            db.PlotStyleMode = false;
            var dashed = AddLinetype(db, "DASHED");
            // The new linetype is entered in the manager's cache so that the linetype cell can map
            // the dialog's id to a name.
            mgr.LinetypeCache.MapObjectIdToName(dashed);
            var grid = Grid(mgr);
            var doors = mgr.FindLayer("Doors");

            // Doors starts on, thawed, unlocked and plottable with the viewport default off. Each
            // click flips one of these, which is why the checks on the renamed layer expect the
            // opposite values.
            foreach (var toggle in new[] { "IsOn", "IsFrozen", "IsLocked", "IsPlottable", "ViewportVisibilityDefault" })
                Assert.True(Click(grid, toggle, doors));
            Assert.True(Click(grid, "Color", doors, d => { ((AcWin.ColorDialog)d).Color = Color.FromColorIndex(ColorMethod.ByAci, 3); return DialogResult.OK; }));
            Assert.True(Click(grid, "LinetypeName", doors, d => { ((AcWin.LinetypeDialog)d).Linetype = dashed; return DialogResult.OK; }));
            Assert.True(Click(grid, "LineWeight", doors, d => { ((AcWin.LineWeightDialog)d).LineWeight = LineWeight.LineWeight035; return DialogResult.OK; }));
            Assert.True(Click(grid, "Transparency", doors, d => { ((AcWin.LayerTransparencyDialog)d).Percent = 50; return DialogResult.OK; }));
            Assert.True(Click(grid, "PlotStyleName", doors, d => { ((AcWin.PlotStyleDialog)d).PlotStyle = "Thin"; return DialogResult.OK; }));
            Assert.False(Click(grid, "Color", doors));
            // The name is given with spaces around it, and the layer is then found as "Entrances",
            // so the name setter trims it.
            grid.Props["Name"].SetValue(doors, " Entrances ");

            var ltr = Layer(db, "Entrances");
            Assert.True(ltr.IsOff && ltr.IsFrozen && ltr.IsLocked && !ltr.IsPlottable && ltr.ViewportVisibilityDefault);
            Assert.Equal(3, ltr.Color.ColorIndex);
            Assert.Equal(dashed, ltr.LinetypeObjectId);
            Assert.Equal(LineWeight.LineWeight035, ltr.LineWeight);
            // A 50 percent transparency reads back as "50" on the record and is stored on the
            // layer as alpha 127.
            Assert.Equal("50", doors.Transparency);
            Assert.Equal(127, ltr.Transparency.Alpha);
            Assert.Equal("Thin", ltr.PlotStyleName);
            // The layer is still open for write: none of the edits has been committed, since they
            // all sit in the session's transaction.
            Assert.True(ltr.IsWriteEnabled);
        }

        [Fact]
        public void ASecondClickOnTheSelectedNameWaitsTheDoubleClickTimeBeforeRenaming()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var grid = Grid(mgr);
            var name = (LayerGridTextColumn)grid.Columns["Name"];
            int row = grid.ListManager.List.IndexOf(mgr.FindLayer("Doors"));
            // The Doors name cell is made current first, so that the click that follows is a
            // second click on a cell that is already selected.
            grid.CurrentCell = grid[name.Index, row];
            var click = new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0);

            Assert.True(name.OnMouseDown(click, grid.ListManager, row));
            Assert.True(name.OnMouseUp(click, grid.ListManager, row));
            // The timer is a private field, so it is reached by reflection. A rename that waits on
            // it leaves the length of one double click for a second click to arrive.
            var timer = (Timer)typeof(LayerGridTextColumn).GetField("renameTimer_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(name);
            Assert.True(timer.Enabled);
            Assert.Equal(SystemInformation.DoubleClickTime, timer.Interval);
            // (the rename's editor has WPF colours, so it is not opened here)
            timer.Stop();
        }

        [Fact]
        public void TheCurrentLayerCannotBeFrozenNorATransparencyAbove90Set()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var props = mgr.CurrentView.GetItemProperties(null);
            var current = mgr.CurrentLayer;

            // The setter refuses to freeze the current layer by throwing. The exception carries
            // the refused value true, and the layer stays thawed.
            var e = Assert.Throws<CurrentLayerFreezeException>(() => props["IsFrozen"].SetValue(current, true));
            Assert.Equal(true, e.ProposedValue);
            Assert.False(current.RealLayer.IsFrozen);

            var walls = mgr.FindLayer("Walls");
            // 95 is above the allowed 90, so the value is not applied. The record shows "0", and
            // the layer has no alpha transparency.
            props["Transparency"].SetValue(walls, "95");
            Assert.Equal("0", walls.Transparency);
            Assert.False(walls.RealLayer.Transparency.IsByAlpha);
        }

        [Fact]
        public void PlotOnDefpointsTurningOffTheCurrentLayerAndRenamingLayer0AreToldOrAsked()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var grid = Grid(mgr);
            mgr.AddLayer(new LayerTableRecord { Name = "Defpoints", LinetypeObjectId = db.ContinuousLinetype });
            string shown = null;
            int answer = 0;
            // The stub records which task dialog was shown and returns whatever answer the test
            // last set.
            TaskDialog.Answer = d => { shown = d.Id; return answer; };
            try
            {
                var defpoints = mgr.FindLayer("Defpoints");
                // The click on Defpoints returns true, yet the layer stays plottable: the user is
                // only told, through the dialog whose id is checked next.
                Assert.True(Click(grid, "IsPlottable", defpoints));
                Assert.Equal(AcadTaskDialogs.LayerManagerCannotAdjustPlotSetting, shown);
                Assert.True(defpoints.RealLayer.IsPlottable);

                var current = mgr.CurrentLayer;
                // Answer 1001 makes turning off the current layer throw and leaves the layer on,
                // while 1002 lets the same setter turn it off.
                answer = 1001;
                Assert.Throws<CurrentLayerOffAbortedException>(() => grid.Props["IsOn"].SetValue(current, false));
                Assert.Equal(AcadTaskDialogs.LayerManagerCurrentLayerOff, shown);
                Assert.False(current.RealLayer.IsOff);
                answer = 1002;
                grid.Props["IsOn"].SetValue(current, false);
                Assert.True(current.RealLayer.IsOff);

                // shown is cleared so that the rename assertion cannot pass on the id left from
                // the earlier dialog.
                shown = null;
                var name = (LayerGridBaseColumn)grid.Columns["Name"];
                // The current layer here is "0". PreEdit refuses its rename and shows the rename
                // dialog, while for Walls it allows the edit.
                Assert.False(name.PreEdit(grid.ListManager, grid.ListManager.List.IndexOf(current)));
                Assert.Equal(AcadTaskDialogs.LayerManagerLayerRename, shown);
                Assert.True(name.PreEdit(grid.ListManager, grid.ListManager.List.IndexOf(mgr.FindLayer("Walls"))));
            }
            finally
            {
                TaskDialog.Answer = null;
            }
        }

        [Fact]
        public void OnlyAnUnusedLayerOfTheDrawingThatIsNeitherCurrentNor0NorDefpointsIsDeleted()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            mgr.AddLayer(new LayerTableRecord { Name = "Defpoints", LinetypeObjectId = db.ContinuousLinetype });
            // A name with a bar and IsDependent set stands for a layer of an attached drawing.
            mgr.AddLayer(new LayerTableRecord { Name = "Xref|Walls", IsDependent = true, LinetypeObjectId = db.ContinuousLinetype });
            mgr.FindLayer("Walls").RealLayer.IsUsed = true;

            // Each of these layers is kept for its own reason: 0, Defpoints, a dependent layer,
            // and a layer in use. For each one AllowErase is false, and setting IsErased throws.
            foreach (var kept in new[] { "0", "Defpoints", "Xref|Walls", "Walls" })
            {
                Assert.False(mgr.FindLayer(kept).AllowErase, kept);
                Assert.Throws<InvalidOperationException>(() => mgr.FindLayer(kept).IsErased = true);
            }
            var doors = mgr.FindLayer("Doors");
            Assert.True(doors.AllowErase);
            doors.IsErased = true;
            Assert.True(doors.RealLayer.IsErased);
            // After erasure the record's status is kErased, and the layer stays listed until
            // RemoveLayer takes it out of the manager and out of the table.
            Assert.Equal(AbstractRecord.StatusType.kErased, doors.IsUsed);

            mgr.RemoveLayer("Doors");
            Assert.Null(mgr.FindLayer("Doors"));
            Assert.False(((LayerTable)db.TransactionManager.GetObject(db.LayerTableId, OpenMode.ForRead)).Has("Doors"));
        }

        [Fact]
        public void CancellingTheDialogPutsBackEveryChangeOfItsSession()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var props = mgr.CurrentView.GetItemProperties(null);
            var walls = mgr.FindLayer("Walls");
            var wallsId = walls.ObjectId;

            // A colour, a rename and a new layer all go into the session's transaction before the
            // dialog is cancelled.
            props["Color"].SetValue(walls, Color.FromColorIndex(ColorMethod.ByAci, 5));
            props["Name"].SetValue(walls, "Outer");
            var added = mgr.AddNewLayer(walls);
            Assert.Equal(5, walls.RealLayer.Color.ColorIndex);

            ((IDisposable)mgr).Dispose();

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var ltr = (LayerTableRecord)tr.GetObject(wallsId, OpenMode.ForRead);
                Assert.Equal("Walls", ltr.Name);
                Assert.Equal(1, ltr.Color.ColorIndex);
                Assert.False(((LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead)).Has((string)added.Name));
            }
            // No transaction is left open once the session has been cancelled.
            Assert.Null(db.TransactionManager.TopTransaction);
        }

        [Fact]
        public void TheStatusTellsCurrentUsedAndUnusedLayersAndTheirViewportOverrides()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            mgr.FindLayer("Walls").RealLayer.IsUsed = true;

            // Layer 0 is the drawing's current layer, so its status is kCurrent. Walls is marked
            // used, and Doors is neither current nor used.
            Assert.Equal(AbstractRecord.StatusType.kCurrent, mgr.FindLayer("0").IsUsed);
            Assert.Equal(AbstractRecord.StatusType.kUsed, mgr.FindLayer("Walls").IsUsed);
            Assert.Equal(AbstractRecord.StatusType.kUnused, mgr.FindLayer("Doors").IsUsed);

            // A second document with one viewport. A viewport colour on a used layer gives
            // kUsedOverride, and a viewport lineweight on an unused layer gives kUnusedOverride.
            mgr = LayerViewTests.Manager(out db, d => Layout(d, 1));
            mgr.FindLayer("Walls").RealLayer.IsUsed = true;
            mgr.FindLayer("Walls").ViewportColor = Color.FromColorIndex(ColorMethod.ByAci, 2);
            mgr.FindLayer("Doors").ViewportLineWeight = LineWeight.LineWeight050;
            Assert.Equal(AbstractRecord.StatusType.kUsedOverride, mgr.FindLayer("Walls").IsUsed);
            Assert.Equal(AbstractRecord.StatusType.kUnusedOverride, mgr.FindLayer("Doors").IsUsed);
        }

        // A layout with viewports, the first one current.
        static ObjectId[] Layout(Database db, int count)
        {
            db.TileMode = false;
            var ids = new ObjectId[count];
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                var paper = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.PaperSpace], OpenMode.ForWrite);
                for (int i = 0; i < count; i++)
                    ids[i] = paper.AppendEntity(new Viewport { Number = i + 2 });
                tr.Commit();
            }
            Application.DocumentManager.GetDocument(db).Editor.CurrentViewportObjectId = ids[0];
            return ids;
        }

        static bool FrozenIn(ObjectId vp, AbstractRecord layer)
        {
            // The record is cast to LayerRecord for its ObjectId, and the viewport is opened in
            // whatever transaction is current.
            return ((Viewport)vp.GetObject(OpenMode.ForRead)).IsLayerFrozenInViewport(((LayerRecord)layer).ObjectId);
        }

        [Fact]
        public void InALayoutTheViewportColumnsEditTheCurrentViewportAndTheMenuFreezesInTheOthers()
        {
            Database db;
            ObjectId[] vps = null;
            var mgr = LayerViewTests.Manager(out db, d => vps = Layout(d, 2));
            var grid = Grid(mgr);
            var walls = mgr.FindLayer("Walls");

            // The viewport colour cell writes an override for the current viewport, vps[0], and
            // leaves the layer's own colour 1 as it is.
            Assert.True(Click(grid, "ViewportColor", walls, d => { ((AcWin.ColorDialog)d).Color = Color.FromColorIndex(ColorMethod.ByAci, 5); return DialogResult.OK; }));
            // The current-viewport visibility cell freezes Walls in vps[0] only.
            Assert.True(Click(grid, "ViewportVisibilityCurrent", walls));
            var overrides = walls.RealLayer.GetViewportOverrides(vps[0]);
            Assert.True(overrides.IsColorOverridden);
            Assert.Equal(5, overrides.Color.ColorIndex);
            Assert.Equal(1, walls.RealLayer.Color.ColorIndex);
            Assert.True(FrozenIn(vps[0], walls) && !FrozenIn(vps[1], walls));

            // Clearing the colour override removes the layer's only override in vps[0], so the
            // layer has none left there.
            mgr.ViewportManager.SetIsOverriden(vps[0], walls, "Color", false);
            Assert.False(walls.RealLayer.HasViewportOverrides(vps[0]));

            var doors = mgr.FindLayer("Doors");
            // Called with true, the freeze reaches vps[1] but not the current viewport vps[0]. The
            // thaw that follows clears vps[1] again.
            mgr.ViewportManager.FreezeLayerInAllViewports(doors, true);
            Assert.True(!FrozenIn(vps[0], doors) && FrozenIn(vps[1], doors));
            mgr.ViewportManager.ThawLayerInAllViewports(doors);
            Assert.False(FrozenIn(vps[1], doors));
        }

        [Fact]
        public void ANewLayerInALayoutTakesThePropertiesAndViewportOverridesOfTheSelectedOne()
        {
            Database db;
            ObjectId[] vps = null;
            var mgr = LayerViewTests.Manager(out db, d => vps = Layout(d, 1));
            var walls = mgr.FindLayer("Walls");
            // Walls is already locked and red from Manager. It also gets a lineweight, plot off, a
            // viewport colour 4 and a freeze in the current viewport, so that each one can be
            // checked on the copy.
            walls.RealLayer.LineWeight = LineWeight.LineWeight050;
            walls.RealLayer.IsPlottable = false;
            walls.ViewportColor = Color.FromColorIndex(ColorMethod.ByAci, 4);
            walls.ViewportVisibilityCurrent = true;

            var added = mgr.AddNewLayer(walls);

            var ltr = added.RealLayer;
            Assert.True(ltr.IsLocked && !ltr.IsPlottable);
            Assert.Equal(LineWeight.LineWeight050, ltr.LineWeight);
            Assert.Equal(walls.RealLayer.LinetypeObjectId, ltr.LinetypeObjectId);
            Assert.Equal(4, ltr.GetViewportOverrides(vps[0]).Color.ColorIndex);
            Assert.True(FrozenIn(vps[0], added));
            // The new layer also appears in the current view.
            Assert.Contains(added, mgr.CurrentView.Cast<AbstractRecord>());
        }

        [Fact]
        public void OpeningTheDialogRemovesADictionaryOfMoreLayerFiltersThanLayers()
        {
            // This new document has no layers except 0.
            var db = Application.DocumentManager.Add("").Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                table.CreateExtensionDictionary();
                var ext = (DBDictionary)tr.GetObject(table.ExtensionDictionary, OpenMode.ForWrite);
                var filters = new DBDictionary();
                ext.SetAt("ACAD_LAYERFILTERS", filters);
                // 101 filters are put in ACAD_LAYERFILTERS, and an empty ACLYDICTIONARY is added
                // next to it.
                for (int i = 0; i < 101; i++)
                    filters.SetAt("F" + i, new DBDictionary());
                ext.SetAt("ACLYDICTIONARY", new DBDictionary());
                tr.Commit();
            }

            // After the check, only the dictionary that is over the limit is gone. The empty
            // ACLYDICTIONARY is still there.
            new LayerViewManager(db, null, true, null).CheckExecessiveFilterUsage(db, 1, true);

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var ext = (DBDictionary)tr.GetObject(table.ExtensionDictionary, OpenMode.ForRead);
                Assert.False(ext.Contains("ACAD_LAYERFILTERS"));
                Assert.True(ext.Contains("ACLYDICTIONARY"));
            }
        }

        [Fact]
        public void WhenTheUserDeclinesNeitherExcessiveFilterDictionaryIsErased()
        {
            var db = Application.DocumentManager.Add("").Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                table.CreateExtensionDictionary();
                var ext = (DBDictionary)tr.GetObject(table.ExtensionDictionary, OpenMode.ForWrite);
                // Both dictionaries get 101 filters this time, so each one is over the limit.
                foreach (var name in new[] { "ACAD_LAYERFILTERS", "ACLYDICTIONARY" })
                {
                    var filters = new DBDictionary();
                    ext.SetAt(name, filters);
                    for (int i = 0; i < 101; i++)
                        filters.SetAt("F" + i, new DBDictionary());
                }
                tr.Commit();
            }

            // With the answer 1002 the removal is declined, and both dictionaries are still there
            // afterwards.
            TaskDialog.Answer = d => 1002;
            try
            {
                new LayerViewManager(db, null, true, null).CheckExecessiveFilterUsage(db, 2, true);
            }
            finally
            {
                TaskDialog.Answer = null;
            }

            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var ext = (DBDictionary)tr.GetObject(table.ExtensionDictionary, OpenMode.ForRead);
                Assert.True(ext.Contains("ACAD_LAYERFILTERS"));
                Assert.True(ext.Contains("ACLYDICTIONARY"));
            }
        }

        [Fact]
        public void ResettingTheColumnsTakesWidthOrderAndVisibilityFromTheResources()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var grid = Grid(mgr);
            int visibleChanges = 0;
            grid.ColumnVisibleChanged += (s, e) => visibleChanges++;
            var locked = grid.Columns["IsLocked"];

            // Hiding the column raises ColumnVisibleChanged once, and the width is then changed so
            // that the reset has something to undo.
            grid.HideShowColumn("IsLocked");
            Assert.False(locked.Visible);
            Assert.Equal(1, visibleChanges);
            locked.Width = 200;

            grid.ResetColumnsSettings();
            foreach (DataGridViewColumn c in grid.Columns)
            {
                // FillColumn is skipped because it has no default width, visibility or index
                // entries in the resources.
                if (c.DataPropertyName == "FillColumn")
                    continue;
                Assert.Equal(int.Parse(LocalResources.GetString("LayerDefaultColumnWidth_" + c.DataPropertyName)), c.Width);
                Assert.Equal(bool.Parse(LocalResources.GetString("LayerDefaultColumnVisible_" + c.DataPropertyName)), c.Visible);
                // The resource index is capped at ColumnCount - 2. For example, a resource index
                // of 20 in a 15-column grid expects display index 13.
                Assert.Equal(Math.Min(int.Parse(LocalResources.GetString("LayerDefaultColumnIndex_" + c.DataPropertyName)), grid.ColumnCount - 2), c.DisplayIndex);
            }
            Assert.True(grid.Columns["Name"].Frozen);
            // The reset raises exactly one more visibility change.
            Assert.Equal(2, visibleChanges);
        }

        [Fact]
        public void EachRowShowsItsLayersValuesAndInALayoutTheViewportColumns()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var walls = mgr.FindLayer("Walls").RealLayer;
            // Alpha 127 is expected to show as "50" in the Transparency column.
            walls.Transparency = new Transparency(127);
            var grid = Grid(mgr);
            int row = grid.ListManager.List.IndexOf(mgr.FindLayer("Walls"));
            Func<string, string> text = column => ((LayerGridBaseColumn)grid.Columns[column]).GetText(grid.ListManager, row);

            Assert.Equal("Walls", text("Name"));
            // Colour index 1, set on Walls by Manager, is shown as "red".
            Assert.Equal("red", text("Color"));
            Assert.Equal("Continuous", text("LinetypeName"));
            Assert.Equal("50", text("Transparency"));
            Assert.False(grid.Columns.Contains("ViewportColor"));

            mgr = LayerViewTests.Manager(out db, d => Layout(d, 1));
            // In a layout the grid gains these six viewport columns, in this order.
            // ViewportVisibilityDefault is left out of the list because it is also present outside
            // layouts.
            Assert.Equal(new[] { "ViewportVisibilityCurrent", "ViewportColor", "ViewportLinetypeName", "ViewportLineWeight", "ViewportTransparency", "ViewportPlotStyleName" },
                Grid(mgr).Columns.Cast<DataGridViewColumn>().Select(c => c.DataPropertyName).Where(n => n.StartsWith("Viewport") && n != "ViewportVisibilityDefault"));
        }

        [Fact]
        public void AnInvertedSelectionIsKeptAcrossAResort()
        {
            Database db;
            var mgr = LayerViewTests.Manager(out db);
            var grid = Grid(mgr);
            var view = mgr.CurrentView;
            grid.Rows[view.IndexOf(mgr.FindLayer("Walls"))].Selected = true;

            // With Walls selected, inverting selects the other three rows.
            grid.InvertSelection();
            Func<string[]> selected = () => grid.SelectedRows.Cast<DataGridViewRow>().Select(r => (string)((AbstractRecord)view[r.Index]).Name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "0", "Doors", "Window" }, selected());

            // The selection is saved before the sort and restored after it. The same layers stay
            // selected, and the topmost of them is now Window, since the descending order is
            // Window, Walls, Doors, 0.
            grid.SaveSelection();
            view.ApplySort(grid.Props["Name"], System.ComponentModel.ListSortDirection.Descending);
            grid.RestoreSelection();
            Assert.Equal(new[] { "0", "Doors", "Window" }, selected());
            Assert.Equal("Window", (string)((AbstractRecord)view[grid.SelectedRows.Cast<DataGridViewRow>().Min(r => r.Index)]).Name);
        }
    }
}
