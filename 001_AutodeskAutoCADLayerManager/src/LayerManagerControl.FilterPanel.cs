/*
 * Handles the filter panel of the layer manager control. It reads the LAYEREVALCTL and LAYEREVAL
 * system variables to decide whether the unreconciled-layers filter is offered, and rebuilds the
 * layer-filter submenu on each update. The filter hierarchy is shown either in an expandable tree
 * beside the grid or in a dropdown. SwitchFilterTree moves the nodes between the two, so
 * activeFiltersTree_ and activeInvertCheckbox_ follow whichever one is shown. Commands that open
 * AutoCAD dialogs take a document lock in modeless mode and do nothing if they cannot get one.
 * OnLoad, layout and splitter code keep widths within MinTreeViewWidth and MinListWidth.
 */
using System;
using System.Drawing;
using Utils = Autodesk.AutoCAD.Internal.Utils;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Windows.Forms;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using DataGridViewTriState = System.Windows.Forms.DataGridViewTriState;
using DataGridViewCellStyle = System.Windows.Forms.DataGridViewCellStyle;
using ImageList = System.Windows.Forms.ImageList;
using CheckBox = System.Windows.Forms.CheckBox;
using TabControl = System.Windows.Forms.TabControl;
using TabPage = System.Windows.Forms.TabPage;
using AcApplication = Autodesk.AutoCAD.ApplicationServices.Application;
using COMException = System.Runtime.InteropServices.COMException;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows; // for RibbonForm

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The layer manager control
    /// </summary>
    public sealed partial class LayerManagerControl : System.Windows.Forms.UserControl
    {
        #region picklist viewport

        /// <summary>
        /// These readers default to 0 and ignore the exception handed back by GetShortSysVar.
        /// </summary>
        private short GetLayerEvalSysVar()
        {
            Autodesk.AutoCAD.Runtime.Exception ex = null;

            return GetShortSysVar("LAYEREVAL", 0, ref ex);
        }

        private short GetShowLayerUsageSysVar()
        {
            Autodesk.AutoCAD.Runtime.Exception ex = null;

            return GetShortSysVar("SHOWLAYERUSAGE", 0, ref ex);
        }

        static private short GetLayerEvalCtlSysVar()
        {
            Autodesk.AutoCAD.Runtime.Exception ex = null;

            return GetShortSysVar("LAYEREVALCTL", 0, ref ex);
        }

        /// <summary>
        /// The unreconciled filter is offered only when LAYEREVALCTL is nonzero and at least one
        /// layer qualifies.
        /// </summary>
        private bool ShowUnreconciledLayersFilter()
        {
            short layerEvalCtl = GetLayerEvalCtlSysVar();
            if (layerEvalCtl == 0)
                return false;

            return UnreconciledLayersExist();
        }

        /// <summary>
        /// Returns true only when layer 0 is itself reconciled and some layer matches the LAYEREVAL
        /// mode. Mode 1 looks for unreconciled dependent layers. Mode 2 looks for unreconciled
        /// layers other than layer 0 and Defpoints. Any other value returns false.
        /// </summary>
        private bool UnreconciledLayersExist()
        {
            if (mgr_.CurrentDatabase == null)
                return false;

            // Despite its name, this variable holds LAYEREVAL, not LAYEREVALCTL.
            short layerEvalCtl = GetLayerEvalSysVar();

            Autodesk.AutoCAD.DatabaseServices.TransactionManager tm = mgr_.CurrentDatabase.TransactionManager;

            LayerTableRecord ltr0;
            ObjectId OID0 = Autodesk.AutoCAD.DatabaseServices.SymbolUtilityServices.GetLayerZeroId(mgr_.CurrentDatabase);
            if (OID0.IsNull)
                return false;
            bool layer0_isReconciled = false;
            if (bModal_)
            {
                ltr0 = tm.GetObject(OID0, OpenMode.ForRead) as LayerTableRecord;
                layer0_isReconciled = ltr0.IsReconciled;
            }
            else
            {
                Autodesk.AutoCAD.DatabaseServices.Transaction t = tm.TopTransaction;
                // With no top transaction, layer 0 is opened directly and has to be closed after
                // the read. Inside a transaction, the transaction owns the object.
                if (t == null)
                    ltr0 = (LayerTableRecord)OID0.Open(OpenMode.ForRead);
                else
                    ltr0 = t.GetObject(OID0, OpenMode.ForRead) as LayerTableRecord;

                if (ltr0 != null)
                {
                    layer0_isReconciled = ltr0.IsReconciled;
                    if (t == null)
                        ltr0.Close();
                }
            }

            if (layer0_isReconciled)
            {
                foreach (LayerRecord layerRec in mgr_.AllLayers)
                {
                    if ((layerEvalCtl == 1 && layerRec.IsDependent && !layerRec.IsReconciled) || 
                        (layerEvalCtl == 2 && !layerRec.IsReconciled && (OID0 != layerRec.ObjectId) && SymbolUtilityServices.GetLayerDefpointsId(layerRec.Database) != layerRec.ObjectId) )
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private bool ViewportOverridesExist()
        {
            // Stops at the first layer with IsOverride set.
            foreach (LayerRecord layerRec in mgr_.AllLayers)
            {
                if (layerRec.IsOverride)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Depth-first, with each parent before its nested filters. For example, root A with
        /// children B (which has child D) and C yields A, B, D, C.
        /// </summary>
        internal static void CollectNames(LayerFilter filter, StringCollection names)
        {
            names.Add(filter.Name);
            foreach (LayerFilter f in filter.NestedFilters)
                CollectNames(f, names);
        }

        private void ID_MENUITEM_LISTCTX_LAYERFILTERS_Update(object sender, UpdateUIEventArgs e)
        {
            // Rebuilds the submenu from scratch on each update. The localized names of the
            // overrides and unreconciled filters are compared with string.Compare, and those
            // filters are skipped when they would be empty.
            e.Enabled = true;
            StringCollection filters = new StringCollection();
            CollectNames(mgr_.RootFilter, filters);

            MenuItem menuItem = (MenuItem)sender;
            menuItem.MenuItems.Clear();

            string vpOverrides = LocalResources.GetString("FilterProxy_ViewportOverrides");
            string idPurge = LocalResources.GetString("FilterProxy_UnreconcileNew");

            bool bOverridesExist = ViewportOverridesExist();
            bool bUnreconLayersExist = ShowUnreconciledLayersFilter();
            foreach (string filter in filters)
            {
                if (string.Compare(filter, vpOverrides) == 0 && !bOverridesExist)
                    continue;

                if (string.Compare(filter, idPurge) == 0 && !bUnreconLayersExist)
                    continue;

                MenuItem item = new MenuItem();
                item.Text = filter;

                // fairly clunky, but we need to dynamically create menu items that 
                // need to trigger the same action as the drop-down items. These 
                // items are clone so the command handler won't apply. We need to simply 
                // add an onclick handler 
                item.Click += new EventHandler(LayerFilter_OnClick);
                menuItem.MenuItems.Add(item);
            }
        }

        private void LayerFilter_OnClick(object sender, EventArgs e)
        {
            // Finds the filter by the clicked item's text and makes it current.
            LayerFilterProxy filter = mgr_.FindFilter(((MenuItem)sender).Text);
            mgr_.CurrentFilterProxy = filter;
        }

        #endregion

        #region docking

        /// <summary>
        /// Toggle the filters tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void tbFilter__ButtonClick(object sender, ToolBarButtonClickEventArgs e)
        {
            // The header and footer buttons act in pairs. Any other button is ignored.
            if (e.Button == tbbtnHeaderExpand_ || e.Button == tbbtnFooterExpand_)
            {
                ExpandFiltersTree(true);
                return;
            }

            if (e.Button == tbbtnHeaderCollapse_ || e.Button == tbbtnFooterCollapse_)
            {
                ExpandFiltersTree(false);
                return;
            }
        }

        /// <summary>
        /// Rearrange control layout for system RIBBON state
        /// </summary>
        private void RibbonFlavorInit()
        {
            // Ribbon layout. The splitter handler is unhooked and the tree, panel, splitter,
            // status bar and toolbars are hidden. panSplitArea_ then moves to the top and grows by
            // the same amount; for example, Top 40 and Height 300 become Top 0 and Height 340. The
            // quick filter box is taken out of the control, given a ribbon prompt and placed at
            // 0,0. The show-tree menu item is removed, and the dropdown filter is initialized if
            // needed.
            splitter_.SplitterMoved -= new SplitterEventHandler(Splitter_Moved);
            tbTree_.Visible      = false;
            panelFilter_.Visible = false;
            splitter_.Visible    = false;
            statusBar_.Visible   = false;
            tbList_.Visible      = false;
            tbSettings_.Visible  = false;

            // shift the control rect (on which we draw) to the top
            int y = panSplitArea_.Top;
            panSplitArea_.Top -= y;
            panSplitArea_.Height += y;

            overallStatusTextFormat_ = LocalResources.GetString("OverallStatusText_Shortening");

            // Detach the search box control
            this.Controls.Remove(editQuickFilter_);
            editQuickFilter_.Parent = null;
            editQuickFilter_.Notification = LocalResources.GetString("RibbonQuickFilterPrompt");
            editQuickFilter_.Location = new Point(0, 0);

            if (cmLayerView_.MenuItems.Contains(ID_MENUITEM_LISTCTX_SHOWFILTERTREE))
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_SHOWFILTERTREE);

            if (!bIsDropdownInitialized_)
                InitializeDropdownFilter();
        }

        /// <summary>
        /// Rearrange control layout for system MODELESS state
        /// </summary>
        private void ModelessFlavorInit()
        {
            // Modeless layout, skipped if any of the three controls is null. The search box moves
            // left by MinListWidth minus its width and up 5. The status bar runs from 0 to 5 px
            // before the search box. A new tbSettings_ toolbar holds the refresh and settings
            // buttons, using imageList2_ indices 7 and 8. Toolbars move up 12, and the split area
            // moves up 15 and grows by 18. SuspendLayout and ResumeLayout batch all of these
            // changes.
            if (editQuickFilter_ == null || statusBarOverall_ == null || statusBar_ == null)
                return;

            this.SuspendLayout();

            // shift left the searchbox
            editQuickFilter_.Location = new Point((MinListWidth - editQuickFilter_.Width) + editQuickFilter_.Location.X, editQuickFilter_.Location.Y - 5);

            // adjust the status bar
            statusBar_.Location = new Point(0, editQuickFilter_.Location.Y); 
            statusBar_.Width = editQuickFilter_.Location.X - 5;

            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Autodesk.AutoCAD.LayerManager.LayerManagerControl));

            tbTree_.Appearance = ToolBarAppearance.Flat;
            tbList_.Appearance = ToolBarAppearance.Flat;

            // settings menu in new panel
            tbbtnRefresh_.Visible = true;
            tbbtnSettings_.Visible = true;
            tbSettings_ = new ToolBar();
            tbSettings_.Buttons.AddRange(new ToolBarButton[] { tbbtnRefresh_, tbbtnSettings_ });
            resources.ApplyResources(tbSettings_, "tbSettings_");
            tbSettings_.Divider = false;
            tbSettings_.Name = "tbSettings_";
            tbSettings_.ButtonClick += new ToolBarButtonClickEventHandler(this.OnToolbarButtonClick);
            tbSettings_.Appearance = ToolBarAppearance.Flat;
            tbSettings_.ImageList = imageList2_;
            tbbtnRefresh_.ImageIndex = 7;
            tbbtnSettings_.ImageIndex = 8;
            this.Controls.Add(tbSettings_);

            // fix the y for buttons
            tbTree_.Location = new Point(tbTree_.Location.X, tbTree_.Location.Y - 12);
            tbList_.Location = new Point(tbList_.Location.X, tbList_.Location.Y - 12);
            tbSettings_.Location = new Point(tbSettings_.Location.X, tbSettings_.Location.Y - 12);
            panSplitArea_.Location = new Point(panSplitArea_.Location.X, panSplitArea_.Location.Y - 15);
            panSplitArea_.Height += 18;

            this.ResumeLayout();
        }

        /// <summary>
        /// Public method to update the List view
        /// </summary>
        public void RefreshList()
        {
            // Does nothing while modification is blocked. Otherwise it regenerates the usage data
            // before syncing the view, so the refreshed rows carry current usage.
            if (CheckIfBlockedAndShowUnableToModifyWarning(true))
                return;

            // synchronize the layer usage data
            GenerateLayerUsageData();
            mgr_.SyncCurrentView();
        }

        #endregion

        /// <summary>
        /// Wraps four toolbar buttons for the ribbon. No search box is produced, so rbSearchBox is
        /// null.
        /// </summary>
        internal void CreateRibbonToolBar(out RibbonForm rbSearchBox, out RibbonToolBarButton rbNewLayer, out RibbonToolBarButton rbNewLayerFrozenInAllVP, out RibbonToolBarButton rbDelLayer, out RibbonToolBarButton rbCurLayer)
        {
            rbNewLayer = CreateRibbonButton(tbbtnNewLayer_);
            rbNewLayerFrozenInAllVP = CreateRibbonButton(tbbtnNewLayerFrozenInAllVP_);
            rbDelLayer    = CreateRibbonButton(tbbtnDeleteLayer_);
            rbCurLayer    = CreateRibbonButton(tbbtnCurrentLayer_);
            rbSearchBox   = null;
        }

        private RibbonToolBarButton CreateRibbonButton(ToolBarButton button)
        {
            RibbonToolBarButton rbButton = new RibbonToolBarButton(button);
            // The ribbon image comes from imageList2_ at the source button's ImageIndex. The
            // source button's Update event drives the ribbon button's state.
            rbButton.Image = WPFUtil.GetImageSource(imageList2_.Images[button.ImageIndex]);
            rbButton.Click += new EventHandler(this.rbButton_Click);
            button.Update += new UpdateUIHandler(rbButton.RibbonButton_Update);

            return rbButton;
        }

        /// <summary>
        /// Forwards a ribbon click to the MenuItem stored in the button's Tag through PerformClick.
        /// toolBarClick_ is true only for the duration and is reset in finally, even if the handler
        /// throws.
        /// </summary>
        private void rbButton_Click(object sender, EventArgs e)
        {
            try
            {
                toolBarClick_ = true;

                RibbonToolBarButton toolButton = sender as RibbonToolBarButton;
                if (toolButton != null)
                {
                    MenuItem menuItem = (MenuItem)toolButton.Tag;
                    menuItem.PerformClick();
                }
            }
            finally
            {
                toolBarClick_ = false;
            }
        }

        #region filter tree

        /// <summary>
        /// Expand filter tree presentation in dropdown style.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void ShowFilterTree() 
        {
            // Opens the dropdown only when the expandable tree is not in use.
            if (!bExpandFilterTree_) 
            {
                dropdownFilter_.IsExpanded = true;
            }
        }

        /// <summary>
        /// Collapse filter tree presentation in dropdown style.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)] 
        private void HideDropdownFilter() 
        {
            dropdownFilter_.IsExpanded = false;
            filterControlHost_.Visible = false;
        }

        /// <summary>
        /// Expand tree filters
        /// </summary>
        private void ExpandFiltersTree()
        {
            // update the panel buttons state
            tbbtnHeaderExpand_.Visible    = false;
            // Switches to the expandable tree. The collapse buttons replace the expand buttons,
            // and the splitter is re-enabled with MinTreeViewWidth as its minimum.
            tbbtnFooterExpand_.Visible    = false;
            tbbtnHeaderCollapse_.Visible  = true;
            tbbtnFooterCollapse_.Visible  = true;
            btnFilterHeader_.Visible      = true;
            checkBoxInvert_.Visible       = true;
            splitter_.Enabled             = true;
            splitter_.MinSize             = MinTreeViewWidth;

            // Restores the position saved by CollapseFiltersTree, unless an update is in progress.
            if (!isUpdating_ && splitter_.SplitPosition != defaultSplitPosition_)
                splitter_.SplitPosition = defaultSplitPosition_;

            // check the filter tree whether it has been initialized
            if (bIsDropdownInitialized_) 
            {
                // destroy dropdown tree filter
                HideDropdownFilter();
            }

            expandableFiltersTree_.Visible = true;

            // adjust status bar left/width
            int dx = statusBarOverall_.Left - panSplitArea_.Left;
            // The status bar moves left to the split area and widens by the same amount, so its
            // right edge stays put. For example, Left 200 with the area at 0 gives Left 0 and
            // Width plus 200.
            statusBarOverall_.Left = panSplitArea_.Left;
            statusBarOverall_.Width += dx;

            SwitchFilterTree(expandableFiltersTree_, checkBoxInvert_);
        }

        /// <summary>
        /// Collapse tree filters
        /// </summary>
        private void CollapseFiltersTree()
        {
            // save splitter position
            defaultSplitPosition_ = splitter_.SplitPosition;

            // Switches to the dropdown. The splitter position has just been saved in
            // defaultSplitPosition_ so that expanding can restore it.
            tbbtnHeaderExpand_.Visible    = true;
            tbbtnFooterExpand_.Visible    = true;
            tbbtnHeaderCollapse_.Visible  = false;
            tbbtnFooterCollapse_.Visible  = false;
            btnFilterHeader_.Visible      = false;
            checkBoxInvert_.Visible       = false;

            // check whether the dropdowm tree filter has been initialized
            if (!bIsDropdownInitialized_) 
            {
                InitializeDropdownFilter();
            }

            filterControlHost_.Visible = true;

            // adjust status bar left/width
            int dx = filterControlHost_.Right + 5 - statusBarOverall_.Left;
            // The status bar starts 5 px right of the dropdown host, and its width shrinks by the
            // same delta, so its right edge is unchanged.
            statusBarOverall_.Left = filterControlHost_.Right + 5;
            statusBarOverall_.Width -= dx;

            // The nodes move to the dropdown tree before the expandable tree is hidden.
            SwitchFilterTree(dropdownFilter_.FiltersTree, dropdownFilter_.InvertCheckBox);

            expandableFiltersTree_.Visible = false;

            // In collapsed mode the splitter is fixed at MinPanelFilterWidth and disabled.
            splitter_.MinSize = MinPanelFilterWidth;
            splitter_.SplitPosition = MinPanelFilterWidth;
            splitter_.Enabled = false;
        }

        /// <summary>
        /// Trace whether expandable filter tree is opening
        /// </summary>
        internal void ExpandFiltersTree(bool bExpand)
        {
            // Ribbon flavor always collapses, whatever bExpand is. PersistenceDirty marks the new
            // layout to be saved.
            bExpandFilterTree_ = bExpand && !IsFlavor(Flavor.Ribbon);
            if (bExpandFilterTree_)
                ExpandFiltersTree();
            else
                CollapseFiltersTree();

            PersistenceDirty = true;

            // status of collapsing/expanding changed, so layout will change
            panelFilter_.Invalidate();
        }

        // switches the two types of hierarchies based on whether the expandable tree is active
        private void SwitchFilterTree(FilterTree newFilterTree, CheckBox newCheckBoxInvert)
        {
            // Does nothing if the tree is already active. Nodes are moved from last to first and
            // each is inserted at 0, so order is kept: for A, B, C, C goes first, then B lands
            // before it, then A. SuppressSetCurrentFilter is raised while nodes move and selection
            // is restored, so these selection changes do not switch the current filter. With no
            // prior selection, Nodes[0] is selected, which requires at least one node.
            if (activeFiltersTree_ == newFilterTree)
                return;
            activeFiltersTree_.SuppressSetCurrentFilter = true;
            TreeNode selNode = activeFiltersTree_.SelectedNode;
            // must move nodes because AfterAdd search is pretty slow
            newFilterTree.Nodes.Clear();
            while (activeFiltersTree_.Nodes.Count > 0)
            {
                TreeNode node = activeFiltersTree_.Nodes[activeFiltersTree_.Nodes.Count - 1];
                activeFiltersTree_.Nodes.Remove(node);
                newFilterTree.Nodes.Insert(0, node);
            }
            activeFiltersTree_.UnwireEvents();
            activeFiltersTree_.SuppressSetCurrentFilter = false;

            activeInvertCheckbox_ = newCheckBoxInvert;
            activeFiltersTree_ = newFilterTree;

            activeFiltersTree_.SuppressSetCurrentFilter = true;
            try
            {
                activeFiltersTree_.WireEvents(this, mgr_, imageList1_);
                if (selNode != null)
                {
                    activeFiltersTree_.SelectedNode = selNode;
                }
                else
                {
                    activeFiltersTree_.SelectedNode = activeFiltersTree_.Nodes[0];
                }
                activeInvertCheckbox_.Checked = mgr_.InvertFilter;
            }
            finally
            {
                activeFiltersTree_.SuppressSetCurrentFilter = false;
            }
        }

        #endregion

        #region commands

        private void ID_MENUITEM_LISTCTX_SAVELAYERSTATES_Update(object sender, UpdateUIEventArgs e)
        {
            // Both layer-state items are enabled at all times.
            e.Enabled = true;
        }

        private void ID_MENUITEM_LISTCTX_SAVELAYERSTATES_Click(object sender, EventArgs e)
        {
            // In modeless mode the dialog runs under a document lock. The viewport manager is
            // reinitialized after the lock is released, because the dialog may have changed layer
            // states.
            DocumentLock docLock = null;
            if (!bModal_)
            {
                try
                {
                    docLock = AcApplication.DocumentManager.GetDocument(mgr_.CurrentDatabase).LockDocument();
                }
                catch (NullReferenceException)
                {
                }

                if (docLock == null)
                    return;
            }

            try
            {
                LayerUtilities.ShowLayerStateSaveDialog();
            }
            finally
            {
                if (docLock != null)
                    docLock.Dispose();
            }

            mgr_.ViewportManager.Initialize(mgr_.CurrentDatabase);
        }

        private void ID_MENUITEM_LISTCTX_RESTORELAYERSTATE_Update(object sender, UpdateUIEventArgs e)
        {
            e.Enabled = true;
        }

        /// <summary>
        /// Modeless mode locks the document, and modal mode disables the control instead. In modal
        /// mode, finally re-enables the control and reloads everything the dialog could have
        /// changed: regen flag, viewport data, current layer, view reset, current-row selection and
        /// the layer list.
        /// </summary>
        private void ID_MENUITEM_LISTCTX_LAYERSTATEMANAGER_Click(object sender, EventArgs e)
        {
            DocumentLock docLock = null;
            if (!bModal_)
            {
                try
                {
                    docLock = AcApplication.DocumentManager.GetDocument(mgr_.CurrentDatabase).LockDocument();
                }
                catch (NullReferenceException)
                {
                }

                if (docLock == null)
                    return;
            }
            else
            {
                this.Enabled = false;   // block user input while the dialog is open
            }

            try
            {
                LayerUtilities.ShowLayerStateManagerDialog();
            }
            finally
            {
                if (docLock != null)
                    docLock.Dispose();

                if (bModal_)
                {
                    this.Enabled = true;
                    mgr_.RegenRequired = 1;
                    mgr_.ViewportManager.Initialize(mgr_.CurrentDatabase);
                    mgr_.UpdateCurrentLayer();
                    mgr_.CurrentView.FireReset();
                    // required to update the CurrentRow value (if not the row will be unselected)
                    if (gridLayers_.CurrentRow != null)
                        gridLayers_.CurrentRow.Selected = true;

                    RefreshLayerList();
                }
            }

        }

        private void ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST_Update(object sender, UpdateUIEventArgs e)
        {
            e.Checked = mgr_.DisplayFiltersInLayerList;
        }

        private void ID_MENUITEM_LISTCTX_DISPLAYFILTERSINLAYERLIST_Click(object sender, EventArgs e)
        {
            // After toggling, the view is rebuilt with the current filter and invert flag and then
            // synced, so filter rows appear or disappear at once.
            mgr_.DisplayFiltersInLayerList = !mgr_.DisplayFiltersInLayerList;
            mgr_.CurrentView.SetView( mgr_.CurrentFilterProxy, mgr_.DisplayFiltersInLayerList, mgr_.InvertFilter);
            mgr_.SyncCurrentView();
        }

        /// <summary>
        /// Property exposing whether layer usage is shown
        /// </summary>
        public bool LayerUsage
        {
            get { return mgr_.ShowLayerUsage; }
            set { ShowLayerUsage(value); }
        }

        private void ShowLayerUsage( bool bShow )
        {
            // Acts only on a real change, so usage data is not regenerated when the value is
            // unchanged.
            if( mgr_.ShowLayerUsage != bShow )
            {
                mgr_.ShowLayerUsage = bShow;
                GenerateLayerUsageData();
                mgr_.SyncCurrentView(); 
            }
        }

        /// <summary>
        /// Read-only property for check the visibility of model filter tree panel
        /// </summary>
        public bool IsFilterTreeVisible
        {
            get { return bExpandFilterTree_; }
        }

        private void ID_MENUITEM_LISTCTX_SHOWFILTERTREE_Click(object sender, EventArgs e)
        {
            ExpandFiltersTree(!bExpandFilterTree_);
        }

        private void ID_MENUITEM_LISTCTX_SHOWFILTERTREE_Update(object sender, UpdateUIEventArgs e)
        {
            e.Checked = bExpandFilterTree_;
        }

        private void LauchGridLayerPropertyEditor()
        {
            // Edits whatever column holds the current cell, at the current row. The five property
            // menu items below all call this.
            if (gridLayers_.CurrentCell != null)
            {
                LayerGridBaseColumn layerGridColumn = gridLayers_.CurrentColumn as LayerGridBaseColumn;
                gridLayers_.EditValue(layerGridColumn, gridLayers_.CurrentRowIndex);
            }
        }

        private void ID_MENUITEM_LISTCTX_COLOR_Click(object sender, EventArgs e)
        {
            LauchGridLayerPropertyEditor();
        }

        private void ID_MENUITEM_LISTCTX_LINETYPE_Click(object sender, EventArgs e)
        {
            LauchGridLayerPropertyEditor();
        }

        private void ID_MENUITEM_LISTCTX_LINEWEIGHT_Click(object sender, EventArgs e)
        {
            LauchGridLayerPropertyEditor();
        }

        private void ID_MENUITEM_LISTCTX_TRANSPARENCY_Click(object sender, EventArgs e)
        {
            LauchGridLayerPropertyEditor();
        }

        private void ID_MENUITEM_LISTCTX_PLOTSTYLE_Click(object sender, EventArgs e)
        {
            LauchGridLayerPropertyEditor();
        }
                
        #endregion

        #region lifecycle

        protected override void OnLoad(EventArgs e)
        {
            // Computes MinTreeViewWidth as the tree width minus the smaller of the header and
            // footer gaps; for example, width 180 with gaps 30 and 20 gives 160. When the 276u
            // flag is on, the creation and editing buttons and menu items are removed. The grid
            // then gets focus, with only the current layer's row selected, or the first row if
            // that layer is not shown. An empty view returns with nothing selected.
            base.OnLoad(e);

            int controlSpace1 = tbFilterHeader_.Left - btnFilterHeader_.Right;
            int controlSpace2 = tbFilterFooter_.Left - checkBoxInvert_.Right;
            MinTreeViewWidth = expandableFiltersTree_.Width - (controlSpace1 < controlSpace2 ? controlSpace1 : controlSpace2);

            LayerSettingDialog.LoadOverrideBg();

            bool bAppendFlag = Utils.IsFlagOn(276u, false);
            if (bAppendFlag)
            {
                tbList_.Buttons.Remove(tbbtnNewLayer_);
                tbList_.Buttons.Remove(tbbtnNewLayerFrozenInAllVP_);
                tbList_.Buttons.Remove(tbbtnDeleteLayer_);

                tbTree_.Buttons.Remove(tbbtnNewFilter_);
                tbTree_.Buttons.Remove(tbbtnNewGroup_);
                tbTree_.Buttons.Remove(tbbtnLayerStates_);

                this.Controls.Remove(tbSettings_);

                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_NEWLAYER);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_NEWLAYERFROZENINALLVP);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_VPFREEZELAYER);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_RENAMELAYER);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_DELETELAYER);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_CHANGEDESCRIPTION);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_SAVELAYERSTATES);
                cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_RESTORELAYERSTATE);

                cmTreeView_.MenuItems.Remove(ID_MENUITEM_TREECTX_NEWFILTER);
                cmTreeView_.MenuItems.Remove(ID_MENUITEM_TREECTX_NEWGROUP);
                cmTreeView_.MenuItems.Remove(ID_MENUITEM_TREECTX_RENAME);
                cmTreeView_.MenuItems.Remove(ID_MENUITEM_TREECTX_DELETE);
            }

            UpdateCTXMenu();

            gridLayers_.Select();

            // clear existing selections
            gridLayers_.CurrentCell = null;
            gridLayers_.ClearSelection();

            // select currentLayer
            int cLayerIdx = -1;
            LayerView cView = mgr_.CurrentView;
            LayerRecord cLayerRec = mgr_.CurrentLayer;
            if ((cLayerIdx = cView.IndexOf(cLayerRec)) <= -1)
            {
                int index = cView.Count > 0 ? 0 : -1;
                cLayerIdx = index;
                if (index <= -1)
                    return; // no row found
            }

            //Our default column, if we are ordering will be Name  
            LayerGridTextColumn layerGridColumn = (LayerGridTextColumn)gridLayers_.Columns["Name"];
            gridLayers_.CurrentCell = gridLayers_[layerGridColumn.Index, cLayerIdx];

            gridLayers_.CurrentRow.Selected = true;
        }

        private void UpdateCTXMenu()
        {
            // In model space (TileMode true), the viewport header items and the reset-overrides
            // item are removed. Otherwise any absent ones are added back. Each change is guarded
            // by IndexOf, so repeated calls do not duplicate items.
            if (mgr_.CurrentDatabase.TileMode)
            {
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_CURRENTVPFREEZE) != -1)
                    cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_CURRENTVPFREEZE);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPCOLOR) != -1)
                    cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_VPCOLOR);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPLINETYPE) != -1)
                    cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_VPLINETYPE);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPLINEWEIGHT) != -1)
                    cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_VPLINEWEIGHT);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPTRANSPARENCY) != -1)
                    cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_VPTRANSPARENCY);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPPLOTSTYLE) != -1)
                    cmGridHeader_.MenuItems.Remove(ID_LISTHEADERCTX_VPPLOTSTYLE);

                if (cmLayerView_.MenuItems.IndexOf(ID_MENUITEM_LISTCTX_RESETVPOVERRIDES) != -1)
                    cmLayerView_.MenuItems.Remove(ID_MENUITEM_LISTCTX_RESETVPOVERRIDES);
            }
            else
            {
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_CURRENTVPFREEZE) == -1)
                    cmGridHeader_.MenuItems.Add(ID_LISTHEADERCTX_CURRENTVPFREEZE);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPCOLOR) == -1)
                    cmGridHeader_.MenuItems.Add(ID_LISTHEADERCTX_VPCOLOR);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPLINETYPE) == -1)
                    cmGridHeader_.MenuItems.Add(ID_LISTHEADERCTX_VPLINETYPE);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPLINEWEIGHT) == -1)
                    cmGridHeader_.MenuItems.Add(ID_LISTHEADERCTX_VPLINEWEIGHT);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPTRANSPARENCY) == -1)
                    cmGridHeader_.MenuItems.Add(ID_LISTHEADERCTX_VPTRANSPARENCY);
                if (cmGridHeader_.MenuItems.IndexOf(ID_LISTHEADERCTX_VPPLOTSTYLE) == -1)
                    cmGridHeader_.MenuItems.Add(ID_LISTHEADERCTX_VPPLOTSTYLE);

                if (cmLayerView_.MenuItems.IndexOf(ID_MENUITEM_LISTCTX_RESETVPOVERRIDES) == -1)
                {
                    // The reset item goes right after the remove-from-group item when that item is
                    // present, and at the end otherwise.
                    int index = cmLayerView_.MenuItems.IndexOf(ID_MENUITEM_LISTCTX_REMOVEFROMGROUPFILTER);
                    if (index == -1)
                    {
                        cmLayerView_.MenuItems.Add(ID_MENUITEM_LISTCTX_RESETVPOVERRIDES);
                    }
                    else
                    {
                        cmLayerView_.MenuItems.Add(index + 1, ID_MENUITEM_LISTCTX_RESETVPOVERRIDES);
                    }
                }
            }
        }

        #endregion

        #region splitter

        private void Splitter_Moved(object sender, SplitterEventArgs e)
        {
            // avoid recursion moving splitter position
            splitter_.SplitterMoved -= new SplitterEventHandler(Splitter_Moved);

            // Clamps splitPos between tbTree_.Right plus half a button width and Width minus
            // MinListWidth; for example, Width 800 with MinListWidth 300 caps it at 500. tbList_
            // then shifts by the change. In non-modeless flavors, the status bar is pulled to
            // start 8 px after tbList_ and widened by the same amount.
            EnsureMinListWidth();

            int splitPos = splitter_.SplitPosition + splitter_.Parent.Left;
            int buttonWidth = 5;
            if (tbTree_.Buttons.Count > 1)
                buttonWidth = tbTree_.Buttons[2].Rectangle.Width;
            else
                buttonWidth = tbTree_.Buttons[0].Rectangle.Width;

            int treeMin = tbTree_.Right + buttonWidth / 2;
            if (splitPos < treeMin) splitPos = treeMin;

            int listMax = this.Width - MinListWidth;
            if (splitPos > listMax) splitPos = listMax;

            int delta = splitPos - tbList_.Left;
            tbList_.Left += delta;

            if (!IsFlavor(Flavor.Modeless))
            {
                delta = statusBar_.Left - tbList_.Right - 8;
                statusBar_.Left -= delta;
                statusBar_.Width += delta;
            }

            // restore event handler
            splitter_.SplitterMoved += new SplitterEventHandler(Splitter_Moved);

            // model filter tree panel width changed so layout update necessary
            panelFilter_.Invalidate();

            PersistenceDirty = true;
        }

        /// <summary>
        /// Ensure the minimum width of right panel.
        /// </summary>
        public void EnsureMinListWidth()
        {
            // Pulls the splitter back so the right panel keeps MinListWidth. For example, Width
            // 800, MinListWidth 300 and parent Left 10 give SplitPosition 490.
            int splitPos = splitter_.SplitPosition + splitter_.Parent.Left;
            if (splitPos > this.Width - MinListWidth)
                splitter_.SplitPosition = this.Width - MinListWidth - splitter_.Parent.Left;
        }

        #endregion
    }
}
