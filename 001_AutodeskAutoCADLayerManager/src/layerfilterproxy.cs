/*
 * Wraps a LayerFilter together with the state the layer manager keeps around it: the tree node
 * that shows it, its FilterRecord row and the cached list of layer records it currently matches.
 * ResetLayers rebuilds that list from the current LayerView by testing each record with Filter,
 * and FilterRecord reads the list when it re-caches. Renames go through Name, which updates the
 * filter, its tree node and the manager's filter-name map together.
 */
using System;
using System.Collections;
using System.Windows.Forms;

using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Acdb = Autodesk.AutoCAD.DatabaseServices;
using Acgi = Autodesk.AutoCAD.GraphicsInterface;

namespace Autodesk.AutoCAD.LayerManager
{
    internal class LayerFilterProxy : IDisposable
    {
        #region Properties

        private LayerViewManager mgr_ = null;
        private LayerFilter realFilter_;
        private TreeNode treeNode_ = null;
        private FilterRecord filterRecord_;
        private ArrayList layers_ = new ArrayList();
        #endregion

        #region Lifetime Management

        public LayerFilterProxy(LayerFilter realFilter, LayerViewManager mgr)
        {
            mgr_ = mgr;
            realFilter_ = realFilter;
            // Each proxy creates its own FilterRecord, which points back to this proxy.
            filterRecord_ = new FilterRecord(this, mgr);
        }

        #endregion

        #region IDisposable Implementation

        /// <summary>
        /// Disposes only the wrapped filter. After that, Name returns an empty string because the
        /// getter checks IsDisposed.
        /// </summary>
        public void Dispose()
        {
            if (realFilter_ != null)
                realFilter_.Dispose();
        }

        #endregion

        #region Layers

        public ArrayList Layers { get { return layers_; } set { layers_ = value; } }

        /// <summary>
        /// Layer rows start at IndexOfFirstLayer in the current view. When that index is negative,
        /// the method returns before clearing, so the previous list is kept. Null entries and
        /// entries that are not LayerRecords are skipped.
        /// </summary>
        public void ResetLayers()
        {
            LayerView view = mgr_.CurrentView;
            int startIndex = view.IndexOfFirstLayer;
            if (startIndex < 0)
                return;
            layers_.Clear();
            for (int i = startIndex; i < view.Count; i++)
            {
                LayerRecord lr = view[i] as LayerRecord;
                // Possibility of Null LayerRecord.
                if (lr == null)
                {
                    continue;
                }
                if (Filter(lr))
                    layers_.Add(lr);
            }
        }
        #endregion

        #region RealFilter

        public LayerFilter RealFilter { get { return realFilter_; } }
        #endregion

        #region TreeNode

        public TreeNode TreeNode
        {
            get { return treeNode_; }
            set { treeNode_ = value; }
        }
        #endregion

        #region FilterRecord

        public FilterRecord FilterRecord { get { return filterRecord_; } }
        #endregion

        #region Name

        public String Name
        {
            get
            {
                return realFilter_ == null || realFilter_.IsDisposed ? "" : realFilter_.Name;
            }
            set
            {
                // Setting the same name does nothing. The old name is captured before the change
                // so that MapFilterNameUpdate receives both the old name and the renamed filter.
                // The tree node is updated only when one is attached.
                if (realFilter_.Name == value)
                    return;
                String oldName = realFilter_.Name;
                realFilter_.Name = value;
                if (treeNode_ != null)
                {
                    treeNode_.Text = value;
                    treeNode_.TreeView.Refresh();
                }
                mgr_.MapFilterNameUpdate(oldName, realFilter_);
            }
        }
        #endregion

        #region Filter
        /// <summary>
        /// A record with a RealLayer is tested directly. A future immediate-mode layer always
        /// passes. Otherwise the LayerTableRecord is opened read-only, through the top transaction
        /// when one is active or by a direct Open that is closed after the test. If the transaction
        /// returns something that is not a LayerTableRecord, the result is false.
        /// </summary>
        public bool Filter(LayerRecord lr)
        {
            bool ok = false;
            if (lr.RealLayer == null)
            {
                if (lr is LayerRecordImmediate)
                {
                    LayerRecordImmediate lri = (LayerRecordImmediate)lr;
                    if (lri.IsFuture)
                    {
                        return true;
                    }
                }

                LayerTableRecord ltr = null;
                Transaction tr = lr.Database.TransactionManager.TopTransaction;
                if (tr == null)
                {
                    ltr = (LayerTableRecord)lr.ObjectId.Open(OpenMode.ForRead);
                }
                else
                {
                    ltr = tr.GetObject(lr.ObjectId, OpenMode.ForRead) as LayerTableRecord;
                }
                if (ltr != null)
                {
                    ok = realFilter_.Filter(ltr);
                    if (tr == null)
                    {
                        ltr.Close();
                    }
                }
            }
            else
            {
                ok = realFilter_.Filter(lr.RealLayer);
            }
            return ok;
        }
        #endregion
    }
}
