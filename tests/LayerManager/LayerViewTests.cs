/*
 * Tests the list behind the layer grid: sorting, filters, inversion, the quick filter, name checks
 * and the proxy map. Manager builds the fixture that LayerEditTests also uses. It makes a document
 * with layers Walls (red, locked), Doors and Window besides 0, and lets the caller add to that
 * document through fill. It then sets up a LayerViewManager by hand, with an open transaction,
 * loaded layers, a current layer and loaded filters.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.LayerManager;
using Xunit;

namespace Tests.LayerManager
{
    // The list behind the modal dialog's grid: the layers the current filter lets through, sorted.
    // (Filter rows cannot be shown under Mono: FilterRecord's change handler names the palette
    // control, whose class does not load here.)
    [Collection("LayerManager")]
    public class LayerViewTests
    {
        /// <summary>
        /// fill runs after the three layers are committed but before the manager is built, so any
        /// layouts it adds exist when the manager loads.
        /// </summary>
        internal static LayerViewManager Manager(out Database db, Action<Database> fill = null)
        {
            var doc = Application.DocumentManager.Add("");
            db = doc.Database;
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var table = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                var continuous = db.ContinuousLinetype;
                table.Add(new LayerTableRecord { Name = "Walls", Color = Color.FromColorIndex(ColorMethod.ByAci, 1), IsLocked = true, LinetypeObjectId = continuous });
                table.Add(new LayerTableRecord { Name = "Doors", LinetypeObjectId = continuous });
                table.Add(new LayerTableRecord { Name = "Window", Color = Color.FromColorIndex(ColorMethod.ByAci, 1), LinetypeObjectId = continuous });
                tr.Commit();
            }
            if (fill != null)
                fill(db);
            // The sort property is cleared first, because ApplySort stores its choice on
            // Commands.Current, and a sort left by an earlier test would otherwise carry over.
            Commands.Current.SortProperty = null;
            var mgr = new LayerViewManager(db, null, true, null);
            // the modal session's transaction (Initialize also reads the palette's settings,
            // whose control cannot be loaded here)
            typeof(LayerViewManager).GetField("transaction_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(mgr, db.TransactionManager.StartTransaction());
            // The transaction is set by reflection before the layers are loaded, and it stays open
            // until the manager is disposed.
            mgr.ReloadLayers();
            // and its current layer (the setter tells the palette control)
            typeof(LayerViewManager).GetField("currentLayer_", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                .SetValue(mgr, mgr.MapLayerIdToLayerRecord(db.Clayer));
            // The current layer is mapped from db.Clayer once the layers are loaded.
            mgr.ReloadFilters2(null, true);
            return mgr;
        }

        static string[] Names(LayerView view)
        {
            return view.Cast<AbstractRecord>().Select(r => (string)r.Name).ToArray();
        }

        /// <summary>
        /// Adds a LayerFilter with the given expression under the root filter and returns the
        /// manager's proxy for it.
        /// </summary>
        static LayerFilterProxy NameFilter(LayerViewManager mgr, string name, string expression)
        {
            var filter = new LayerFilter { Name = name, FilterExpression = expression };
            mgr.RootFilter.NestedFilters.Add(filter);
            return mgr.MapFilterToProxy(filter);
        }

        [Fact]
        public void TheViewShowsTheLayersOfTheFilterSortedAndANewLayerInItsPlace()
        {
            Database db;
            var mgr = Manager(out db);
            var view = mgr.CurrentView;
            var props = view.GetItemProperties(null);

            view.ApplySort(props["Name"], ListSortDirection.Ascending);
            Assert.Equal(new[] { "0", "Doors", "Walls", "Window" }, Names(view));

            var walls = mgr.FindLayer("Walls");
            // With ascending sort the new layer, named Layer1, takes index 2 of 0, Doors, Layer1,
            // Walls, Window. It also copies the colour of Walls.
            var added = mgr.AddNewLayer(walls);
            Assert.Equal(2, view.IndexOf(added));
            Assert.Equal("Layer1", added.Name);
            Assert.Equal(walls.Color, added.Color);

            view.ApplySort(props["Name"], ListSortDirection.Descending);
            Assert.Equal(new[] { "Window", "Walls", "Layer1", "Doors", "0" }, Names(view));
            // The chosen direction is written back to Commands.Current.
            Assert.Equal(ListSortDirection.Descending, Commands.Current.SortDirection);
        }

        [Fact]
        public void AFilterItsInversionAndTheQuickFilterChooseTheRows()
        {
            Database db;
            var mgr = Manager(out db);
            var view = mgr.CurrentView;
            view.ApplySort(view.GetItemProperties(null)["Name"], ListSortDirection.Ascending);

            // The expression NAME=="W*" lets through the two layers whose names start with W.
            mgr.CurrentFilterProxy = NameFilter(mgr, "W", "NAME==\"W*\"");
            Assert.Equal(new[] { "Walls", "Window" }, Names(view));

            mgr.InvertFilter = true;
            Assert.Equal(new[] { "0", "Doors" }, Names(view));

            mgr.InvertFilter = false;
            // "ind" matches Window by substring. "w?l*" matches Walls but not Window, whose third
            // letter is n. A null quick filter restores the filter's two rows.
            view.QuickFilter = "ind";
            Assert.Equal(new[] { "Window" }, Names(view));
            view.QuickFilter = "w?l*";
            Assert.Equal(new[] { "Walls" }, Names(view));
            view.QuickFilter = null;
            Assert.Equal(2, view.Count);
        }

        [Fact]
        public void ANameIsRefusedWhenEmptyWithForbiddenCharactersOrTakenByAnotherLayer()
        {
            Database db;
            var mgr = Manager(out db);
            var walls = mgr.FindLayer("Walls");

            Assert.True(walls.ValidateName("Walls2"));
            // "WALLS" is accepted because the name only differs in case from the layer's own name.
            // "Doors" is refused because another layer already has it.
            Assert.True(walls.ValidateName("WALLS"));
            Assert.False(walls.ValidateName("Doors"));
            Assert.False(walls.ValidateName("  "));
            Assert.False(walls.ValidateName("a<b"));
        }

        [Fact]
        public void TheProxyMapKeepsFiltersOfOneNameApartAndRefusesOneFilterTwice()
        {
            Database db;
            var mgr = Manager(out db);
            var map = new FilterProxyMap();
            var a = new LayerFilterProxy(new LayerFilter { Name = "F" }, mgr);
            var b = new LayerFilterProxy(new LayerFilter { Name = "F" }, mgr);

            // Two different filters with the same name are both kept under "F". A second proxy of
            // a filter already in the map throws.
            map.Add("F", a);
            map.Add("F", b);
            Assert.Throws<ArgumentException>(() => map.Add("F", new LayerFilterProxy(a.RealFilter, mgr)));
            Assert.Same(b, map.GetFilterProxy("F", b.RealFilter));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => map.GetFilterProxy("G", a.RealFilter));

            // The key is removed only once both of its filters are gone.
            map.Remove("F", a);
            Assert.False(map.Contains("F", a.RealFilter));
            map.Remove("F", b);
            Assert.False(map.ContainsKey("F"));
        }
    }
}
