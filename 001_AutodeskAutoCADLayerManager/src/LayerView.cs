/*
 * Keeps the rows of a data-bound grid in one ArrayList, with filter rows first and layer rows
 * after them, and reports every change through ListChanged. SetView rebuilds the whole list from
 * the manager's layers, keeps those that pass the filter proxy and the quick filter, sorts the
 * layer part and hooks PropertyChanged on each row. AddLayer, RemoveLayer and the filter-row
 * methods change the list in place. The sort column and direction live in Commands.Current when
 * Modal and in the manager otherwise. DelaySyncing puts off a SetCurrentView to the next idle
 * event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The list behind a layer grid: the filter rows of the current filter's nested filters
    /// (when filters are shown in the list), then the layers the current filter lets
    /// through (or, inverted, those it stops) that also match the quick filter, sorted by
    /// the chosen column. A change of any row is passed on as an ItemChanged notice.
    /// </summary>
    internal class LayerView : ITypedList, IBindingList, IList, ICollection, IEnumerable
    {
        public const string TableName = "LayerView";

        #region Instance Fields
        private LayerViewManager mgr_;
        /// <summary>
        /// SortLayers and SortedPosition work on everything from the first LayerRecord to the end,
        /// so filter rows must stay in front of the layers.
        /// </summary>
        private ArrayList impl_ = new ArrayList();
        /// <summary>
        /// Built by the manager on the first GetItemProperties call and reused after that.
        /// </summary>
        private PropertyDescriptorCollection props_;
        /// <summary>
        /// The filter, filter-row setting and inversion of the last SetView, used again by
        /// QuickFilter and AddFilterRecord().
        /// </summary>
        private LayerFilterProxy proxy_;
        private bool displayFilters_;
        private bool invert_;
        private string quickFilter_;
        /// <summary>
        /// Cleared after every full sort; nothing in this class sets it.
        /// </summary>
        private bool needSort_;
        private bool bSyncingDelayed_;
        /// <summary>
        /// True while OnIdle is subscribed, so several DelaySyncing calls subscribe it only once.
        /// </summary>
        private bool bIdleWired_;
        /// <summary>
        /// Backing delegate of ListChanged; only FireListChanged raises it.
        /// </summary>
        private ListChangedEventHandler listChanged_;
        #endregion

        #region Constructors
        public LayerView(LayerViewManager mgr)
        {
            mgr_ = mgr;
        }
        #endregion

        #region Events
        public event EventHandler BeforeSort;
        public event EventHandler AfterSort;
        public event EventHandler BeforeResetView;
        public event EventHandler AfterResetView;
        #endregion

        #region View

        /// <summary>
        /// Rebuilds the rows for the filter and fires a reset.
        /// </summary>
        public void SetView(LayerFilterProxy proxy, bool displayFilters, bool invert)
        {
            proxy_ = proxy;
            displayFilters_ = displayFilters;
            invert_ = invert;

            // Raised before the old rows are cleared, so listeners still see the previous list.
            if (BeforeResetView != null)
                BeforeResetView(this, EventArgs.Empty);

            // Unhooking first matters because HookAll later subscribes every row again. A row kept
            // across the rebuild would otherwise hold two handlers and send two ItemChanged
            // notices per change.
            UnhookAll();
            impl_.Clear();

            // Nested filters whose proxy lookup returns null are skipped and get no row.
            if (proxy != null && displayFilters && proxy.RealFilter != null)
            {
                foreach (LayerFilter nested in proxy.RealFilter.NestedFilters)
                {
                    LayerFilterProxy nestedProxy = mgr_.MapFilterToProxy(nested);
                    if (nestedProxy != null)
                        impl_.Add(nestedProxy.FilterRecord);
                }
            }

            // The number of filter rows. Sorting only reorders rows from the first layer on, so
            // rows 0 to firstLayer-1 are still filter rows after SortLayers.
            int firstLayer = impl_.Count;
            ArrayList allLayers = mgr_.AllLayers;
            if (allLayers != null)
            {
                foreach (LayerRecord lr in allLayers)
                {
                    if (Passes(proxy, lr, invert))
                        impl_.Add(lr);
                }
            }

            // The list is sorted before the reset is raised, so the grid never shows it unsorted.
            SortLayers();
            needSort_ = false;

            // filter rows merge the values of the rows now shown
            for (int i = 0; i < firstLayer; i++)
                ((FilterRecord)impl_[i]).Invalidate();

            HookAll();

            // A single reset tells the grid to re-read every row.
            FireListChanged(ListChangedType.Reset, -1, -1);

            if (AfterResetView != null)
                AfterResetView(this, EventArgs.Empty);
        }

        /// <summary>
        /// Shows what the layer manager has current: its filter, its filter rows setting and
        /// its inversion.
        /// </summary>
        public void SetCurrentView()
        {
            SetView(mgr_.CurrentFilterProxy, mgr_.DisplayFiltersInLayerList, mgr_.InvertFilter);
        }

        /// <summary>
        /// The preview of the filter editor: the view is rebuilt at once.
        /// </summary>
        public void ImmediateSyncing(LayerFilterProxy proxy, bool displayFilters, bool invert)
        {
            // Dropping a pending idle rebuild stops OnIdle from later replacing this preview with
            // the manager's current filter.
            CancelDelayedSyncing();
            SetView(proxy, displayFilters, invert);
        }

        /// <summary>
        /// Rebuilds the view on the next idle, so that a burst of changes costs one rebuild.
        /// </summary>
        public void DelaySyncing()
        {
            bSyncingDelayed_ = true;
            if (!bIdleWired_)
            {
                // The idle source is chosen by Modal. CancelDelayedSyncing reads Modal again to
                // unsubscribe, so Modal must not change while a rebuild is pending.
                if (mgr_.Modal)
                    System.Windows.Forms.Application.Idle += new EventHandler(OnIdle);
                else
                    AcApp.Idle += new EventHandler(OnIdle);
                bIdleWired_ = true;
            }
        }

        public bool IsSyncingDelayed
        {
            get { return bSyncingDelayed_; }
        }

        void CancelDelayedSyncing()
        {
            if (bIdleWired_)
            {
                if (mgr_.Modal)
                    System.Windows.Forms.Application.Idle -= new EventHandler(OnIdle);
                else
                    AcApp.Idle -= new EventHandler(OnIdle);
                bIdleWired_ = false;
            }
            bSyncingDelayed_ = false;
        }

        void OnIdle(object sender, EventArgs e)
        {
            // Cancelling first unsubscribes the handler, so the rebuild runs once per DelaySyncing
            // burst and not on every idle.
            CancelDelayedSyncing();
            SetCurrentView();
        }

        /// <summary>
        /// Sorts again by the kept sort column (it may have been chosen in another view).
        /// </summary>
        public void updateConfig()
        {
            // With no sort column there is nothing to reorder, and no sort events are raised.
            if (SortProperty == null)
                return;

            if (BeforeSort != null)
                BeforeSort(this, EventArgs.Empty);
            SortLayers();
            needSort_ = false;
            FireListChanged(ListChangedType.Reset, -1, -1);
            if (AfterSort != null)
                AfterSort(this, EventArgs.Empty);
        }

        public void FireReset()
        {
            FireListChanged(ListChangedType.Reset, -1, -1);
        }

        public void FireItemChanged(AbstractRecord record)
        {
            // A record that is not shown is ignored. The lookup is a linear search.
            int index = impl_.IndexOf(record);
            if (index >= 0)
                FireListChanged(ListChangedType.ItemChanged, index, index);
        }

        /// <summary>
        /// Set when a change may have moved a row out of its sorted place.
        /// </summary>
        public bool NeedSort
        {
            get { return needSort_; }
            set { needSort_ = value; }
        }

        #endregion

        #region Layers

        /// <summary>
        /// Index of the first layer row, -1 when no layer is shown.
        /// </summary>
        public int IndexOfFirstLayer
        {
            get
            {
                // Linear scan. Filter rows come first, so the result equals the number of filter
                // rows whenever a layer is shown.
                for (int i = 0; i < impl_.Count; i++)
                {
                    if (impl_[i] is LayerRecord)
                        return i;
                }
                return -1;
            }
        }

        public int AddLayer(LayerFilterProxy proxy, LayerRecord lr, bool fire)
        {
            return AddLayer(proxy, lr, fire, false);
        }

        /// <summary>
        /// Shows a layer in its sorted place and returns its row.
        /// </summary>
        public int AddLayer(LayerFilterProxy proxy, LayerRecord lr, bool fire, bool commandSent)
        {
            // The proxy's layer list is updated even when the row is already shown. In that case
            // the existing index is returned and no notice is raised.
            if (proxy != null && !proxy.Layers.Contains(lr))
                proxy.Layers.Add(lr);

            int index = impl_.IndexOf(lr);
            if (index >= 0)
                return index;

            // Found by a linear scan that assumes the layer rows are in sorted order.
            index = SortedPosition(lr);
            impl_.Insert(index, lr);
            // Only a newly inserted row is hooked, so a repeated AddLayer does not subscribe
            // twice.
            lr.PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);

            // With fire false the grid is not told, and it stays out of step until a later notice
            // such as a reset.
            if (fire)
                FireListChanged(ListChangedType.ItemAdded, index, -1);
            return index;
        }

        public void RemoveLayer(LayerFilterProxy proxy, LayerRecord lr, bool fire)
        {
            // The layer is taken out of the proxy's list even when it has no row here.
            if (proxy != null)
                proxy.Layers.Remove(lr);

            int index = impl_.IndexOf(lr);
            if (index < 0)
                return;

            lr.PropertyChanged -= new PropertyChangedEventHandler(Record_PropertyChanged);
            impl_.RemoveAt(index);

            if (fire)
                FireListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        #endregion

        #region Filter rows

        /// <summary>
        /// Puts back the filter rows of the current filter.
        /// </summary>
        public void AddFilterRecord()
        {
            // Returns without change when filter rows are off or there is no real filter.
            if (!displayFilters_ || proxy_ == null || proxy_.RealFilter == null)
                return;

            // Old filter rows are dropped, then the nested filters are reinserted at 0, 1, 2 and
            // so on in their own order, in front of the layers. One reset replaces per-row
            // notices.
            RemoveFilterRecords();
            int index = 0;
            foreach (LayerFilter nested in proxy_.RealFilter.NestedFilters)
            {
                LayerFilterProxy nestedProxy = mgr_.MapFilterToProxy(nested);
                if (nestedProxy == null)
                    continue;
                impl_.Insert(index++, nestedProxy.FilterRecord);
                nestedProxy.FilterRecord.Invalidate();
                nestedProxy.FilterRecord.PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);
            }
            FireListChanged(ListChangedType.Reset, -1, -1);
        }

        public void AddFilterRecord(FilterRecord record)
        {
            // A record already shown, or any record while filter rows are off, is ignored.
            if (!displayFilters_ || impl_.Contains(record))
                return;

            // Inserted just before the first layer, so after any existing filter rows, or at the
            // end when no layer is shown.
            int index = IndexOfFirstLayer;
            if (index < 0)
                index = impl_.Count;
            impl_.Insert(index, record);
            record.Invalidate();
            record.PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);
            FireListChanged(ListChangedType.ItemAdded, index, -1);
        }

        public void RemoveFilterRecord()
        {
            // A reset is raised only when at least one filter row was removed.
            if (RemoveFilterRecords())
                FireListChanged(ListChangedType.Reset, -1, -1);
        }

        public void RemoveFilterRecord(FilterRecord record)
        {
            int index = impl_.IndexOf(record);
            if (index < 0)
                return;
            record.PropertyChanged -= new PropertyChangedEventHandler(Record_PropertyChanged);
            impl_.RemoveAt(index);
            FireListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        /// <summary>
        /// Makes the filter rows merge their layers' values again, all but the one given.
        /// </summary>
        public void InvalidateFilterRecords(FilterRecord except)
        {
            // Iterates over a copy, so changes to the list made while a record is invalidated
            // cannot break the loop.
            foreach (object o in impl_.ToArray())
            {
                FilterRecord record = o as FilterRecord;
                if (record != null && !object.ReferenceEquals(record, except))
                {
                    record.Invalidate();
                }
            }
        }

        bool RemoveFilterRecords()
        {
            bool removed = false;
            // Walks backwards so that RemoveAt does not shift rows not yet visited.
            for (int i = impl_.Count - 1; i >= 0; i--)
            {
                FilterRecord record = impl_[i] as FilterRecord;
                if (record != null)
                {
                    record.PropertyChanged -= new PropertyChangedEventHandler(Record_PropertyChanged);
                    impl_.RemoveAt(i);
                    removed = true;
                }
            }
            return removed;
        }

        #endregion

        #region Quick filter

        /// <summary>
        /// A name pattern typed in the search box: '*' stands for any text, '?' for one
        /// character; a pattern without either matches the names that contain it.
        /// </summary>
        public string QuickFilter
        {
            get { return quickFilter_; }
            set
            {
                string filter = value;
                // An empty or all-blank entry becomes null, which turns the quick filter off.
                if (filter != null && filter.Trim().Length == 0)
                    filter = null;
                // The comparison is case-sensitive. Equal values, including two nulls, skip the
                // rebuild.
                if (string.Compare(filter, quickFilter_, false) == 0)
                    return;
                quickFilter_ = filter;
                // Rebuilds with the stored filter settings, since the quick filter is applied only
                // in Passes during SetView.
                SetView(proxy_, displayFilters_, invert_);
            }
        }

        public bool DoQuickFilter(AbstractRecord record)
        {
            // With no quick filter every record passes.
            if (quickFilter_ == null)
                return true;
            // A record whose Name is not a string never passes.
            string name = record.Name as string;
            if (name == null)
                return false;

            string pattern = quickFilter_.Trim();
            // A pattern without wildcards is wrapped in stars. For example "wall" becomes "*WALL*"
            // and matches "EXT-WALL", while "W*" matches only names that start with W. Both sides
            // are uppercased, so the match ignores case.
            if (pattern.IndexOfAny(new char[] { '*', '?' }) < 0)
                pattern = "*" + pattern + "*";
            return WildcardMatch(name.ToUpperInvariant(), 0, pattern.ToUpperInvariant(), 0);
        }

        /// <summary>
        /// Recursive matcher. '*' tries every split point from t to the end of the text, including
        /// the empty match. '?' takes any single character. The result is true only if the pattern
        /// and the text run out together, so "A?C" matches "ABC" but not "ABCD".
        /// </summary>
        static bool WildcardMatch(string text, int t, string pattern, int p)
        {
            while (p < pattern.Length)
            {
                char c = pattern[p];
                if (c == '*')
                {
                    for (int i = t; i <= text.Length; i++)
                    {
                        if (WildcardMatch(text, i, pattern, p + 1))
                            return true;
                    }
                    return false;
                }
                if (t >= text.Length || (c != '?' && c != text[t]))
                    return false;
                t++;
                p++;
            }
            return t == text.Length;
        }

        bool Passes(LayerFilterProxy proxy, LayerRecord lr, bool invert)
        {
            // A layer is rejected when Filter equals invert. Without inversion only the layers
            // Filter accepts are kept, and with inversion only those it rejects. A null proxy lets
            // every layer through to the quick filter.
            if (proxy != null && (proxy.Filter(lr) == invert))
                return false;
            return DoQuickFilter(lr);
        }

        #endregion

        #region Sorting

        static int CompareValues(object a, object b)
        {
            // Null and DBNull count as equal to each other and sort before any value.
            bool aNull = a == null || a == System.DBNull.Value;
            bool bNull = b == null || b == System.DBNull.Value;
            if (aNull || bNull)
                return aNull == bNull ? 0 : (aNull ? -1 : 1);

            string sa = a as string;
            string sb = b as string;
            if (sa != null && sb != null)
                return string.Compare(sa, sb, StringComparison.CurrentCultureIgnoreCase);

            // Values of different types fall through to text. For example int 2 against long 10
            // compares "2" with "10", so 10 sorts first.
            if (a.GetType() == b.GetType() && a is IComparable)
                return ((IComparable)a).CompareTo(b);

            return string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCultureIgnoreCase);
        }

        int CompareRecords(object a, object b)
        {
            // SortProperty must not be null here; each caller checks it first. Ties are broken by
            // Name, and the descending flip reverses the name order as well.
            PropertyDescriptor property = SortProperty;
            int result = CompareValues(property.GetValue(a), property.GetValue(b));
            if (result == 0)
                result = CompareValues(((AbstractRecord)a).Name, ((AbstractRecord)b).Name);
            if (SortDirection == ListSortDirection.Descending)
                result = -result;
            return result;
        }

        void SortLayers()
        {
            if (SortProperty == null)
                return;

            // Filter rows in front of the first layer are left in place.
            int first = IndexOfFirstLayer;
            if (first < 0)
                return;

            List<object> layers = new List<object>();
            for (int i = first; i < impl_.Count; i++)
                layers.Add(impl_[i]);

            // a stable sort: rows that compare equal keep their order
            List<int> order = new List<int>();
            for (int i = 0; i < layers.Count; i++)
                order.Add(i);
            // List.Sort is not stable. Falling back to the original index keeps equal rows in
            // their old order, and that tie-break is not affected by the descending flip.
            order.Sort(delegate(int x, int y)
            {
                int result = CompareRecords(layers[x], layers[y]);
                return result != 0 ? result : x.CompareTo(y);
            });

            // Written back over the same slots, so the filter rows and the row count stay
            // unchanged.
            for (int i = 0; i < order.Count; i++)
                impl_[first + i] = layers[order[i]];
        }

        int SortedPosition(LayerRecord lr)
        {
            if (SortProperty == null)
                return impl_.Count;

            int first = IndexOfFirstLayer;
            if (first < 0)
                return impl_.Count;

            for (int i = first; i < impl_.Count; i++)
            {
                // The new layer goes before the first row it sorts ahead of, and so after rows
                // that compare equal. Without a sort column, or with no layers shown, it goes at
                // the end.
                if (CompareRecords(lr, impl_[i]) < 0)
                    return i;
            }
            return impl_.Count;
        }

        #endregion

        #region Change notification

        void HookAll()
        {
            foreach (AbstractRecord record in impl_)
                record.PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);
        }

        void UnhookAll()
        {
            foreach (AbstractRecord record in impl_)
                record.PropertyChanged -= new PropertyChangedEventHandler(Record_PropertyChanged);
        }

        void Record_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Every hooked row is an AbstractRecord, so the cast holds for rows added through this
            // class.
            FireItemChanged((AbstractRecord)sender);
        }

        void FireListChanged(ListChangedType type, int newIndex, int oldIndex)
        {
            if (listChanged_ != null)
                listChanged_(this, new ListChangedEventArgs(type, newIndex, oldIndex));
        }

        #endregion

        #region IList

        public bool IsReadOnly { get { return false; } }
        public bool IsFixedSize { get { return false; } }

        public object this[int index] { get { return impl_[index]; } set { } }

        public int Add(object value)
        {
            // Appends at the end without sorting and without regard to the filter rows.
            int index = impl_.Add(value);
            ((AbstractRecord)value).PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);
            FireListChanged(ListChangedType.ItemAdded, index, -1);
            return index;
        }

        public void Insert(int index, object value)
        {
            impl_.Insert(index, value);
            ((AbstractRecord)value).PropertyChanged += new PropertyChangedEventHandler(Record_PropertyChanged);
            FireListChanged(ListChangedType.ItemAdded, index, -1);
        }

        public void Remove(object value)
        {
            int index = impl_.IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        public void RemoveAt(int index)
        {
            ((AbstractRecord)impl_[index]).PropertyChanged -= new PropertyChangedEventHandler(Record_PropertyChanged);
            impl_.RemoveAt(index);
            FireListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        public bool Contains(object value)
        {
            return impl_.Contains(value);
        }

        public int IndexOf(object value)
        {
            return impl_.IndexOf(value);
        }

        public void Clear()
        {
            // Clear also drops a pending idle rebuild, which would otherwise fill the list again.
            CancelDelayedSyncing();
            UnhookAll();
            impl_.Clear();
            FireListChanged(ListChangedType.Reset, -1, -1);
        }

        #endregion

        #region ICollection

        public int Count { get { return impl_.Count; } }
        public bool IsSynchronized { get { return impl_.IsSynchronized; } }
        public object SyncRoot { get { return impl_.SyncRoot; } }

        public void CopyTo(Array array, int index)
        {
            impl_.CopyTo(array, index);
        }

        #endregion

        #region IEnumerable

        public IEnumerator GetEnumerator()
        {
            return impl_.GetEnumerator();
        }

        #endregion

        #region ITypedList

        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] listAccessors)
        {
            // Built on first use and cached for later calls.
            if (props_ == null)
                props_ = mgr_.CreateLayerProperties();
            return props_;
        }

        public string GetListName(PropertyDescriptor[] listAccessors)
        {
            return TableName;
        }

        #endregion

        #region IBindingList

        public void AddIndex(PropertyDescriptor property) { }
        public void RemoveIndex(PropertyDescriptor property) { }
        /// <summary>
        /// The grid may edit rows but cannot add or remove them.
        /// </summary>
        public object AddNew() { throw new NotSupportedException(); }
        public bool AllowNew { get { return false; } }
        public bool AllowEdit { get { return true; } }
        public bool AllowRemove { get { return false; } }
        public bool SupportsChangeNotification { get { return true; } }
        public bool SupportsSearching { get { return true; } }
        public bool SupportsSorting { get { return true; } }
        /// <summary>
        /// Derived from the stored column, so a sort chosen in another view counts here too.
        /// </summary>
        public bool IsSorted { get { return SortProperty != null; } }

        // the modal dialog keeps the sort from one run to the next, the palette in its manager
        public PropertyDescriptor SortProperty
        {
            get { return mgr_.Modal ? Commands.Current.SortProperty : mgr_.SortProperty; }
        }

        public ListSortDirection SortDirection
        {
            get { return mgr_.Modal ? Commands.Current.SortDirection : mgr_.SortDirection; }
        }

        public void ApplySort(PropertyDescriptor property, ListSortDirection direction)
        {
            if (BeforeSort != null)
                BeforeSort(this, EventArgs.Empty);

            // Stored where SortProperty reads it, so the SortLayers call below sees the new
            // column.
            if (mgr_.Modal)
            {
                Commands.Current.SortProperty = property;
                Commands.Current.SortDirection = direction;
            }
            else
            {
                mgr_.SortProperty = property;
                mgr_.SortDirection = direction;
            }
            // A null column makes SortLayers return at once, and the rows keep their current
            // order.
            SortLayers();
            needSort_ = false;
            FireListChanged(ListChangedType.Reset, -1, -1);

            if (AfterSort != null)
                AfterSort(this, EventArgs.Empty);
        }

        public void RemoveSort()
        {
            // After this, the rows keep their current order until the next SetView, which then
            // leaves them in the order of the manager's layer list.
            ApplySort(null, ListSortDirection.Ascending);
        }

        public int Find(PropertyDescriptor property, object key)
        {
            for (int i = 0; i < impl_.Count; i++)
            {
                // Linear search that also looks at filter rows. It uses CompareValues, so string
                // keys match without regard to case. Returns -1 when nothing matches.
                if (CompareValues(property.GetValue(impl_[i]), key) == 0)
                    return i;
            }
            return -1;
        }

        public event ListChangedEventHandler ListChanged { add { listChanged_ += value; } remove { listChanged_ -= value; } }

        #endregion
    }
}
