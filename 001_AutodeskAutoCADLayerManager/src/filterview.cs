/*
 * Exposes a list of FilterComponent rows to data binding. It wraps an ArrayList, subscribes to
 * each row's PropertyChanged on Add and Insert, unsubscribes on RemoveAt, and turns row edits into
 * ListChanged events. New rows come from AddNew, which creates one pending FilterComponent and
 * appends it. The pending row's first property change re-announces it as added and clears the
 * pending slot. Sorting, searching and indexing are not supported, and the indexer setter ignores
 * writes.
 */
using System;
using System.ComponentModel;
using System.Collections;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Acdb = Autodesk.AutoCAD.DatabaseServices;
using Acgi = Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.LayerManager
{
    internal class FilterView : ITypedList, IBindingList, IList, ICollection, IEnumerable
    {
        public const string TableName = "FilterView";

        private LayerViewManager mgr_ = null;

        private ArrayList impl_ = new ArrayList();
        public Int32 ItemToBeRemoved = -1;
        #region Constructors
        public FilterView(LayerViewManager mgr)
        {
            mgr_ = mgr;
        }
        #endregion

        #region IList

        public bool IsReadOnly { get { return impl_.IsReadOnly; } }

        public object this[int index] { get { return impl_[index]; } set { } }
        public void RemoveAt(int index)
        {
            // If the removed row is pending, clearing PendingItem drops that setter's subscription
            // first, and the next line removes the one added by Add. ItemDeleted then reports the
            // old index.
            if (PendingItem == impl_[index])
                PendingItem = null;
            ((FilterComponent)impl_[index]).PropertyChanged -= new PropertyChangedEventHandler(FilterView_PropertyChanged);
            impl_.RemoveAt(index);
            FireListChanged(ListChangedType.ItemDeleted, index, -1);
        }

        /// <summary>
        /// Linear scan over all rows. Returns false for an empty list.
        /// </summary>
        public bool HasEmptyRow
        {
            get
            {
                for (int i = 0; i < impl_.Count; i++)
                {
                    if (((FilterComponent)impl_[i]).IsEmpty)
                        return true;
                }

                return false;
            }
        }

        public void Insert(int index, object value)
        {
            ((FilterComponent)value).PropertyChanged += new PropertyChangedEventHandler(FilterView_PropertyChanged);
            impl_.Insert(index, value);
            FireListChanged(ListChangedType.ItemAdded, index, -1);
        }

        public void Remove(object value)
        {
            Int32 index = IndexOf(value);
            if (index >= 0)
                RemoveAt(index);
        }

        public bool Contains(object value)
        {
            return impl_.Contains(value);
        }

        public void Clear()
        {
            impl_.Clear();
            // A single Reset event is raised for the whole list instead of one event per removed
            // row.
            FireListChanged(ListChangedType.Reset, -1, -1);
        }

        public int IndexOf(object value)
        {
            return impl_.IndexOf(value);
        }

        public int Add(object value)
        {
            ((FilterComponent)value).PropertyChanged += new PropertyChangedEventHandler(FilterView_PropertyChanged);
            // ArrayList.Add returns the new item's index, which equals the previous Count. That
            // index is reported in ItemAdded.
            int n = impl_.Add(value);
            FireListChanged(ListChangedType.ItemAdded, n, -1);
            return n;
        }

        public bool IsFixedSize { get { return impl_.IsFixedSize; } }

        #endregion

        #region ICollection

        public bool IsSynchronized { get { return impl_.IsSynchronized; } }

        public int Count { get { return impl_.Count; } }

        public void CopyTo(Array array, int index)
        {
            impl_.CopyTo(array, index);
        }

        public object SyncRoot { get { return impl_.SyncRoot; } }

        #endregion

        #region IEnumerable

        public System.Collections.IEnumerator GetEnumerator()
        {
            return impl_.GetEnumerator();
        }

        #endregion

        #region ITypedList

        /// <summary>
        /// The binder always sees FilterComponent's properties as the columns, whatever
        /// listAccessors contains.
        /// </summary>
        public PropertyDescriptorCollection GetItemProperties(PropertyDescriptor[] props)
        {
            return TypeDescriptor.GetProperties(typeof(FilterComponent));
        }

        public String GetListName(PropertyDescriptor[] listAccessors)
        {
            return TableName;
        }

        #endregion

        #region IBindingList

        public void AddIndex(PropertyDescriptor property) { }
        public void RemoveIndex(PropertyDescriptor property) { }
        public void ApplySort(PropertyDescriptor property, ListSortDirection direction) { }
        public PropertyDescriptor SortProperty { get { return null; } }
        public int Find(PropertyDescriptor property, object key) { return 0; }
        public bool IsSorted { get { return false; } }
        public bool AllowEdit { get { return true; } }
        public bool AllowRemove { get { return true; } }
        public bool SupportsSearching { get { return false; } }
        public ListSortDirection SortDirection { get { return ListSortDirection.Ascending; } }
        public bool SupportsSorting { get { return false; } }
        private ListChangedEventHandler listChanged_;
        public event ListChangedEventHandler ListChanged { add { listChanged_ += value; } remove { listChanged_ -= value; } }
        public bool SupportsChangeNotification { get { return true; } }
        public void RemoveSort() { }

        /// <summary>
        /// The row created by AddNew that has had no property change yet. It is null when no such
        /// row exists.
        /// </summary>
        private FilterComponent pending_;
        private bool suppressItemChanged_ = false;

        /// <summary>
        /// Moves the PropertyChanged subscription from the old pending row to the new one. AddNew
        /// subscribes a new row twice, once here and once in Add. Clearing the pending slot drops
        /// one subscription, leaving one as for any other row.
        /// </summary>
        internal FilterComponent PendingItem
        {
            get { return pending_; }
            set
            {
                if (pending_ != null)
                    pending_.PropertyChanged -= new PropertyChangedEventHandler(FilterView_PropertyChanged);
                pending_ = value;
                if (pending_ != null)
                    pending_.PropertyChanged += new PropertyChangedEventHandler(FilterView_PropertyChanged);
            }
        }

        /// <summary>
        /// A pending row that has not been edited yet is returned again, so repeated AddNew calls
        /// do not keep appending blank rows.
        /// </summary>
        public object AddNew()
        {
            if (PendingItem == null)
            {
                PendingItem = new FilterComponent(mgr_);
                Add(PendingItem);
            }

            return PendingItem;
        }

        public bool AllowNew { get { return true; } }

        #endregion

        private void FireListChanged(ListChangedType type, int newIndex, int oldIndex)
        {
            if (listChanged_ != null)
                listChanged_(this, new ListChangedEventArgs(type, newIndex, oldIndex));
        }

        /// <summary>
        /// While SuppressItemChanged is true, row edits raise nothing. Otherwise, an edit on the
        /// pending row reports ItemAdded at its index and clears the slot, and an edit on any other
        /// row reports ItemChanged with its index in both positions. The index is -1 if the sender
        /// is not in the list.
        /// </summary>
        private void FilterView_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!suppressItemChanged_)
            {
                if (sender == PendingItem)
                {
                    FireListChanged(ListChangedType.ItemAdded, IndexOf(PendingItem), -1);
                    PendingItem = null;
                }
                else
                {
                    int n = IndexOf(sender);
                    FireListChanged(ListChangedType.ItemChanged, n, n);
                }
            }
        }

        /// <summary>
        /// Affects only events raised by row property changes. Add, Insert, RemoveAt and Clear
        /// still raise ListChanged.
        /// </summary>
        public bool SuppressItemChanged
        {
            get { return suppressItemChanged_; }
            set { suppressItemChanged_ = value; }
        }
    }
}
