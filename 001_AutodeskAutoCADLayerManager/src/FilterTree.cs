/*
 * Tree views for the layer filter hierarchy. MultiTreeView keeps a list of selected nodes
 * alongside the tree's single native selection. Ctrl-click toggles a node, Shift-click selects a
 * visible range, Ctrl+A selects all visible nodes, and Escape or loss of focus clears the list;
 * nodes are also owner-drawn with theme colors. FilterTree builds its nodes from the layer view
 * manager's filter proxies, keeps node and proxy linked both ways, and follows the manager's add,
 * remove and current-filter events once WireEvents has run. Selecting a node, renaming it or
 * dropping layer records on a group updates the manager and, when not modal, sends a matching
 * command through a CommandPiper.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    using Autodesk.AutoCAD.Runtime;
    using Autodesk.AutoCAD.Internal;
    using System.Windows.Forms.Design;
    using System.Collections;
    using Autodesk.Windows.Palettes;
    using Autodesk.Windows;
    using Autodesk.Windows.Themes;
    using System.Runtime.InteropServices;

    /// <summary>
    /// selectedNodes_ holds the multi-selection. Only SelectNode changes it, plus the SelectedNodes
    /// getter, which adds the native SelectedNode when it is missing.
    /// </summary>
    internal class MultiTreeView : TreeView
    {
        private Container components = null;

        #region Component Designer generated code

        protected override void Dispose( bool disposing )
        {
            if( disposing )
            {
                if(components != null)
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion

        /// <summary>
        /// Drop-target node, set and cleared by FilterTree's drag handlers through HighlightedNode.
        /// </summary>
        TreeNode highlightedNode_;
        /// <summary>
        /// Designer composition constructor: adding the tree to the container ties its disposal to
        /// that container.
        /// </summary>
        public MultiTreeView(System.ComponentModel.IContainer container)
        {
            // Required for Windows.Forms Class Composition Designer support
            container.Add(this);
            InitializeComponent();
        }
        public MultiTreeView()
        {
            // Required for Windows.Forms Class Composition Designer support
            InitializeComponent();
        }

        public TreeNode HighlightedNode
        {
            get
            {
                return highlightedNode_;
            }
            set
            {
                // Assigning the same node does nothing. Otherwise HighlightNode(old, false) runs
                // before HighlightNode(new, true), and a null node on either side is skipped.
                if (highlightedNode_ != value)
                {
                    if (highlightedNode_ != null)
                    {
                        HighlightNode(highlightedNode_, false);
                    }
                    highlightedNode_ = value;
                    if (highlightedNode_ != null)
                    {
                        HighlightNode(highlightedNode_, true);
                    }
                }
            }
        }

        private ArrayList selectedNodes_ = new ArrayList();
        /// <summary>
        /// The getter returns the live list, not a copy. Even a plain count check, such as the ones
        /// in IsInputKey and WndProc, can add the native SelectedNode to the list.
        /// </summary>
        public ICollection SelectedNodes
        {
            get
            {
                // No TVN_SELCHANGE notification for when the focus is lost.
                if (this.SelectedNode != null && 
                    !selectedNodes_.Contains(this.SelectedNode))
                {
                    selectedNodes_.Add(this.SelectedNode);
                }
                return selectedNodes_;
            }
        }

        private bool IsNodeSelected(TreeNode node)
        {
            return selectedNodes_.Contains(node);
        }

        public void UnselectNodes()
        {
            if (this.SelectedNodes != null && this.SelectedNodes.Count > 0)
            {
                // Walks backwards because SelectNode(false) removes entries during the loop. With
                // three entries, i goes 2, 1, 0 and each pass removes the last one; a forward walk
                // would skip nodes. The guard's SelectedNodes read first adds the native
                // selection, so that node is cleared as well.
                for (int i = selectedNodes_.Count - 1; i >= 0; i--)
                {
                    SelectNode((TreeNode)selectedNodes_[i], false);
                }
            }
        }

        private void HighlightNode(TreeNode tn, bool highlight)
        {
        }

        private void SelectNode(TreeNode tn, bool bSelect)
        {
            HighlightNode(tn, bSelect);
            if (bSelect)
                selectedNodes_.Add(tn);
            else
                selectedNodes_.Remove(tn);
        }

        /// <summary>
        /// A plain native selection resets the list to just the new node before the base raises
        /// AfterSelect.
        /// </summary>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            UnselectNodes();
            SelectNode(e.Node, true);
            base.OnAfterSelect(e);
        }

        /// <summary>
        /// Selects the inclusive range of visible nodes between a and b in display order. The first
        /// pass walks NextVisibleNode from a looking for b; if b is never reached, the second pass
        /// swaps them. Example: visible order N1 to N5 with a = N4 and b = N2. Pass one runs off
        /// the end, then pass two selects N2 and N3, and finally N4. If neither pass finds the
        /// other node, nothing is selected.
        /// </summary>
        private void SelectBetween(TreeNode a, TreeNode b)
        {
            TreeNode startNode = a, destNode = b;
            for (int i = 0; i < 2; i++)
            {
                // Determine if destNode really is before startNode somehow
                for (TreeNode tn = startNode; tn != null; tn = tn.NextVisibleNode)
                {
                    if (tn == destNode)
                    {
                        // Restarts from startNode for the selecting walk; the return below then
                        // leaves both loops.
                        tn = startNode;
                        while (tn != destNode)
                        {
                            SelectNode(tn, true);
                            tn = tn.NextVisibleNode;
                        }
                        // Upon exiting the direction owned by
                        // this loop we want to select the last
                        // node in addition to all those between
                        // the start and destination nodes.
                        SelectNode(destNode, true);
                        return;
                    }
                }
                // Try again in the reverse
                startNode = b;
                destNode = a;
            }
        }

        protected override void OnBeforeSelect(TreeViewCancelEventArgs e)
        {
            // Only mouse actions are intercepted. Keyboard and code selections go through the base
            // and on to OnAfterSelect, which collapses the list to one node.
            if (e.Action == TreeViewAction.ByMouse)
            {
                bool bControl = ((ModifierKeys & Keys.Control) != 0);
                if (bControl)
                {
                    // Do an explicit node selection because base processing
                    // will not give us a TVN_SELCHANGED notification.
                    e.Cancel = true;
                    // Toggles the clicked node in the list without moving the native selection.
                    SelectNode(e.Node, !IsNodeSelected(e.Node));
                    return;
                }

                // Shift selection 
                bool bShift = ((ModifierKeys & Keys.Shift) != 0);
                if (bShift)
                {
                    // Because the selection is cancelled, the native SelectedNode stays where it
                    // was and acts as the anchor for this range and the next one.
                    e.Cancel = true;

                    // Do explicit selection between the nodes
                    // because base processing will not give us a TVN_SELCHANGED notification.

                    UnselectNodes();
                    SelectBetween(SelectedNode, e.Node);
                }

            }

            // On the Shift path this still raises BeforeSelect, with Cancel already set; the Ctrl
            // path returns before reaching it.
            base.OnBeforeSelect(e);
        }

        /// <summary>
        /// Carries the KeyDown result to the KeyPress of the same keystroke, so the character it
        /// produces is marked handled as well.
        /// </summary>
        private bool keyHandled_ = false;
        protected override void OnKeyDown(KeyEventArgs e)
        {
            keyHandled_ = false;
            switch (e.KeyCode)
            {

                case Keys.A:
                    {
                        // Ctrl+A walks visible nodes only, starting from the first root, so
                        // children of collapsed nodes are not selected.
                        if (e.Control)
                        {
                            // Select everything
                            for (TreeNode tn = this.Nodes[0]; tn != null; tn = tn.NextVisibleNode)
                                SelectNode(tn, true);
                            keyHandled_ = e.Handled = true;
                        }
                    }
                    break;

                case Keys.Escape:
                    {
                        UnselectNodes();
                        keyHandled_ = e.Handled = true;
                    }
                    break;
            }
            base.OnKeyDown(e);
        }

        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            e.Handled = keyHandled_;
            base.OnKeyPress(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            UnselectNodes();
            base.OnLostFocus(e);
        }

        /// <summary>
        /// Escape counts as an input key only while more than one node is selected, so it reaches
        /// OnKeyDown and clears the selection. With one node or none it keeps its default
        /// dialog-key handling.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            if ((keyData == Keys.Escape) && (SelectedNodes.Count > 1))
                return (true);
            return (base.IsInputKey(keyData));
        }

        private const int WM_RBUTTONDOWN = 0x0204;
        private const int WM_CONTEXTMENU = 0x007B;
        [DllImport("user32.dll")]
        private static extern IntPtr SendMessage(IntPtr handle, int msg, IntPtr wParam, IntPtr lParam);
        /// <summary>
        /// With several nodes selected, a right-button-down never reaches the base tree. Instead a
        /// WM_CONTEXTMENU is sent to the tree itself, with the tree's handle as wParam and the
        /// click in screen coordinates packed the same way as lParam. This lets the context menu
        /// act on the whole selection.
        /// </summary>
        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_RBUTTONDOWN && SelectedNodes.Count > 1)
            {
                int x, y; 
                unchecked
                {
                    IntPtr pararm = m.LParam;
                    // lParam packs client coordinates, with x in the low 16 bits and y in the high
                    // 16 bits. For example, 0x00320014 gives x = 20 and y = 50.
                    x = pararm.ToInt32() & (int)0xFFFF;
                    y = m.LParam.ToInt32() >> 16;
                }

                // convert them to screen coordinates
                Point pt = this.PointToScreen(new Point(x, y));

                // fire off the WM_CONTEXTMENU message back to the tree
                // and let normal windows message processing take over.
                // this will, by default, fire off the ContextMenu event 
                // with the exact params passed into WM_CONTEXTMENU.
                SendMessage(this.Handle, WM_CONTEXTMENU, this.Handle, (IntPtr)(((pt.X & 0xFFFF) | (pt.Y << 16))));
            }
            else
            {
                base.WndProc(ref m);
            }
        }

        /// <summary>
        /// Null until UpdateCurrentTheme first runs; OnDrawNode treats null as unthemed and uses
        /// the system highlight colors.
        /// </summary>
        ThemedDataGridViewCellStyle themedCellStyle_ = null;
        internal ThemedDataGridViewCellStyle ThemedCellStyle
        {
            get { return themedCellStyle_; }
            set { themedCellStyle_ = value; }
        }

        /// <summary>
        /// Copies the current palette theme's background, text and line colors onto the tree. Owner
        /// drawing is switched on only on the first call, while ThemedCellStyle is still null.
        /// Later calls only replace the style object, so the tree stays in OwnerDrawAll from then
        /// on.
        /// </summary>
        internal void UpdateCurrentTheme()
        {
            PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;

            this.BackColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTabBackgroundColor);
            this.ForeColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTextActiveColor);
            this.LineColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.TreeControlLineColor);
            this.BorderStyle = BorderStyle.None;

            if (this.ThemedCellStyle == null)
                this.DrawMode = TreeViewDrawMode.OwnerDrawAll;

            this.ThemedCellStyle = new ThemedDataGridViewCellStyle();
        }

        /// <summary>
        /// Sets the node's colors and then lets the system draw it with them (DrawDefault). An
        /// unthemed selected node gets the system highlight colors. A themed selected node gets the
        /// themed selection colors only while the tree has focus; otherwise it keeps the colors it
        /// last had. Unselected nodes take the tree's own colors.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            if ((e.State & System.Windows.Forms.TreeNodeStates.Selected) == TreeNodeStates.Selected)
            {
                if (this.ThemedCellStyle == null)
                {
                    // Don't use the internal Highlight color and HighlightText of the TreeNode
                    // Initialize it by the windows element system color
                    e.Node.BackColor = SystemColors.Highlight;
                    e.Node.ForeColor = SystemColors.HighlightText;
                }
                else if (this.Focused)
                {
                    // Use the themed selection colors.
                    e.Node.BackColor = this.ThemedCellStyle.SelectionBackColor;
                    e.Node.ForeColor = this.ThemedCellStyle.SelectionForeColor;
                }
            }
            else
            {
                e.Node.BackColor = this.BackColor;
                e.Node.ForeColor = this.ForeColor;
            }
            e.DrawDefault = true;
            base.OnDrawNode(e);
        }
    }

    /// <summary>
    /// Summary description for FilterTree.
    /// </summary>
    internal class FilterTree : MultiTreeView
    {
        /// <summary>
        /// Paint message number, used by WndProc to apply deferred label text.
        /// </summary>
        private const int WM_PAINT = 15;
        LayerViewManager mgr_;
        LayerManagerControl lmc_;
        /// <summary>
        /// Set only while Remove runs, so OnAfterSelect ignores any AfterSelect raised during the
        /// removal.
        /// </summary>
        bool removingChild_ = false;
        /// <summary>
        /// When true, selecting a node still sets the manager's current filter but skips the usage
        /// refresh and the command.
        /// </summary>
        bool SuppressSetCurrentFilter_ = false;

        internal FilterTree()
        {
        }

        /// <summary>
        /// Gets the parent form.
        /// </summary>
        /// <value>The parent form.</value>
        internal Form ParentForm
        {
            get
            {
                // The tree's grandparent control must be a Form, otherwise this cast throws.
                return (Form)((System.Windows.Forms.Control)this).Parent.Parent;
            }
        }
        
        //
        // Train of thought: the FilterTree class
        // may become UserControl with its own VIEW 
        // /MODEL desire.  In the mean time, let the chain
        // handle the events within class rather than 
        // through some ignore mechanism.  This 
        // cements the two classes together and
        // makes this class less general. 
        //
        internal void WireEvents(LayerManagerControl lmc, LayerViewManager mgr, 
                System.Windows.Forms.ImageList imageList)
        {
            // Must run before any member that uses mgr_ or lmc_, such as node building, selection,
            // mouse, drag and Delete handling. The image list set here is the one GetImages
            // returns indexes into.
            mgr_ = mgr;
            lmc_ = lmc;
            this.ImageList = imageList;
            mgr_.FilterAdded +=
                new LayerViewManager.AddFilterEventHandler(OnFilterAdded);
            mgr_.FilterRemoved +=
                new LayerViewManager.RemoveFilterEventHandler(OnFilterRemoved);
            mgr_.CurrentFilterChanged +=
                new LayerViewManager.CurrentFilterChangedEventHandler(OnCurrentFilterChanged);
        }

        internal void UnwireEvents()
        {
            // Detaching with new delegates removes the ones WireEvents added. A second call leaves
            // the manager alone because mgr_ is already null.
            if (mgr_ != null)
            {
                mgr_.FilterAdded -=
                    new LayerViewManager.AddFilterEventHandler(OnFilterAdded);
                mgr_.FilterRemoved -=
                    new LayerViewManager.RemoveFilterEventHandler(OnFilterRemoved);
                mgr_.CurrentFilterChanged -=
                    new LayerViewManager.CurrentFilterChangedEventHandler(OnCurrentFilterChanged);
                mgr_ = null;
            }

            lmc_ = null;
            this.ImageList = null;
        }

        internal void SelectCurrentFilter()
        {
            // Setting SelectedNode runs OnAfterSelect, which finds the proxy already current and
            // sends nothing. A null result clears the selection.
            this.SelectedNode = FindNode(null, mgr_.CurrentFilterProxy);
        }

   
        /// <summary>
        /// Pre-order depth-first search that compares each node's Tag with f. Passing null for node
        /// searches every root. It returns the first match, or null if there is none.
        /// </summary>
        public TreeNode FindNode(TreeNode node, LayerFilterProxy f)
        {
            TreeNode foundNode = null;

            if (node == null)
            {
                foreach (TreeNode n in Nodes)
                {
                    if ((foundNode = FindNode(n, f)) != null)
                        return foundNode;
                }
            }
            else
            {
                if ((LayerFilterProxy)node.Tag == f)
                {
                    return node;
                }
                foreach (TreeNode tn in node.Nodes)
                {
                    if ((foundNode = FindNode(tn, f)) != null)
                        return foundNode;
                }
            }
            return foundNode;
        }

        /// <summary>
        /// Refreshes an existing node's text, images and Tag from the proxy. When parentNode is
        /// given, the node is moved by removing it and appending it to the end of that collection.
        /// As in AddNode, filters whose RealFilter.IsProxy is true are skipped.
        /// </summary>
        public void UpdateNode(
                TreeNode node,
                LayerFilterProxy filter,
                TreeNodeCollection parentNode)
        {
            if (filter.RealFilter.IsProxy)
                return;
            int i1, i2;
            mgr_.GetImages(filter.RealFilter, ImageList, out i1, out i2);
            node.Text = filter.Name;
            node.ImageIndex = i1;
            node.SelectedImageIndex = i2;
            node.Tag = filter;
            if (parentNode != null)
            {
                node.Remove();
                parentNode.Add(node);
            }
            filter.TreeNode = node;
        }

        /// <summary>
        /// Links node and proxy both ways: node.Tag holds the proxy and proxy.TreeNode holds the
        /// node. Returns null and adds nothing for filters whose RealFilter.IsProxy is true.
        /// </summary>
        public TreeNode AddNode(
                TreeNodeCollection nodes,
                LayerFilterProxy child)
        {
            if (child.RealFilter.IsProxy)
                return null;
            int i1, i2;
            mgr_.GetImages(child.RealFilter, ImageList, out i1, out i2);
            TreeNode newNode = new TreeNode(child.Name, i1, i2);
            newNode.Tag = child;
            child.TreeNode = newNode;
            nodes.Add(newNode);
            return newNode;
        }

        /// <summary>
        /// Adds child under parent, then recurses over child's nested filters, passing the new node
        /// as the hint so no level needs a search. When parent has no node, only the root proxy is
        /// accepted: the tree is cleared and rebuilt from it, expanded. Any other orphan throws
        /// ArgumentException. If AddNode skips a child, that child's nested filters are not added
        /// either.
        /// </summary>
        private TreeNode AddSubtree(LayerFilterProxy parent, LayerFilterProxy child,
            TreeNode parentHint)
        {
            TreeNode newNode = null;
            //
            // In some cases we may have a hint as to which
            // parent node to start with. E.g. when we know
            // that we are moving a node from A's subtree to B's
            // we don't want to traverse looking to A's subtree
            // to find the node whose Tag = parent again
            //
            TreeNode parentNode = parentHint;
            if (parentNode == null)
                // tough luck.. have to make this unnecessary lookup
                parentNode = FindNode(null, parent);

            if (parentNode == null)
            {
                if (child == mgr_.RootFilterProxy)
                {
                    this.Nodes.Clear();
                    newNode = AddNode(this.Nodes, child);
                    newNode.Expand();
                }
                else
                    throw new ArgumentException();
            }
            else
            {
                newNode = AddNode(parentNode.Nodes, child);
            }
            if (newNode != null)
            {
                foreach (LayerFilter f in child.RealFilter.NestedFilters)
                {
                    AddSubtree(child, mgr_.MapFilterToProxy(f), newNode);
                }
            }
            return newNode;
        }

        private void OnFilterAdded(object sender, LayerViewManager.FilterOperationEventArgs e)
        {
            TreeNode newNode = AddSubtree(e.Parent, e.Child, null);
            if (newNode == null)
                return;
            // Expands the new node's parent so the addition is visible, or the node itself when it
            // is a root.
            if (newNode.Parent != null)
                newNode.Parent.Expand();
            else
                newNode.Expand();
        }

        private void OnFilterRemoved(object sender, LayerViewManager.FilterOperationEventArgs e)
        {
            TreeNode tn = FindNode(null, e.Child);
            if (tn == null)
                return;
            TreeNode tp = tn.Parent;

            // Since we remove the root filter during invalidation
            // we need to check that condition here, otherwise we get
            // a Windows exception.
            if (tp == null) 
            {
                Remove(this.Nodes, tn);
                return;
            }

            // Going through Remove keeps removingChild_ set for the duration of the removal.
            Remove(tn.Parent.Nodes, tn);
        }

        internal void Remove(TreeNodeCollection nodes, TreeNode node)
        {
            try
            {
                removingChild_ = true;
                nodes.Remove(node);
            }
            finally
            {
                // Resetting the flag in finally means a failed removal does not leave later
                // selections ignored.
                removingChild_ = false;
            }
        }


        private void OnCurrentFilterChanged(object sender, LayerViewManager.CurrentFilterChangedEventArgs e)
        {
            // If the manager already reports e.Current as current, the resulting OnAfterSelect has
            // nothing to change and sends no command.
            this.SelectedNode = FindNode(null, e.Current);
        }

        public bool SuppressSetCurrentFilter
        {
            get { return SuppressSetCurrentFilter_; }
            set { SuppressSetCurrentFilter_ = value; }
        }

        /// <summary>
        /// Must communicate with AutoCAD here!
        /// </summary>
        /// <param name="e"></param>
        protected override void OnAfterSelect(TreeViewEventArgs e)
        {
            // The manager's current filter is set first. Only when not modal and not suppressed is
            // usage refreshed and a LayerFilterSet command sent with the filter name. The base
            // call always runs, which collapses MultiTreeView's list to this node.
            if (!removingChild_)
            {
                LayerFilterProxy f = (LayerFilterProxy)e.Node.Tag;
                if (f != mgr_.CurrentFilterProxy)
                {
                    mgr_.CurrentFilterProxy = f;
                    if (!mgr_.Modal && !SuppressSetCurrentFilter_)
                    {
                        lmc_.RefreshUsageForFilter();
                        CommandPiper cp = lmc_.CreateCommandPiperMgd();
                        cp.LayerFilterSet(mgr_.CurrentFilterProxy.Name);
                        cp.Send();
                    }
                }
            }
            base.OnAfterSelect(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // If the control reports itself blocked, after its warning is shown, the click is
            // swallowed, base mouse-down included.
            if (lmc_.CheckIfBlockedAndShowUnableToModifyWarning(true))
                return;

            // Allow contextmenus etc. to work on trees even when the point chosen
            // isn't on the actual node label by examining the node at the point and
            // using that to simulate a SelectNode (like what defaut treeview 
            // behavior with right-mouse down).
            if (((e.Button & MouseButtons.Middle) == MouseButtons.Middle) ||
                ((e.Button & MouseButtons.Right) == MouseButtons.Right))
            {
                // A right or middle click on a row selects the node under the point only while a
                // single node is selected, so a multi-selection survives for the context menu.
                TreeNode tn = this.GetNodeAt(e.X, e.Y);
                if ((tn != null) && (this.SelectedNode != tn) && 
                    (this.SelectedNodes.Count == 1))
                    this.SelectedNode = tn;
            }
            base.OnMouseDown(e);
        }

        /// <summary>
        /// Set when a label edit starts. OnAfterLabelEdit clears it when the edit does not arrive
        /// already cancelled, including when the name check fails. ProcessDialogKey reads it so
        /// that Delete goes to the label text instead of deleting the filter.
        /// </summary>
        private bool inLabelEdit_ = false;
        internal bool InLabelEdit
        {
            get { return inLabelEdit_; }
        }

        protected override void OnBeforeLabelEdit(NodeLabelEditEventArgs e)
        {
            // Filters whose RealFilter disallows renaming are cancelled before the base raises the
            // event. Subscribers may cancel too, and the flag is set only if no one did.
            if (!((LayerFilterProxy)e.Node.Tag).RealFilter.AllowRename)
                e.CancelEdit = true;
            base.OnBeforeLabelEdit(e);
            if (!e.CancelEdit)
            {
                inLabelEdit_ = true;
            }
        }

        protected override void OnAfterLabelEdit(NodeLabelEditEventArgs e)
        {
            base.OnAfterLabelEdit(e);
            if (!e.CancelEdit)
            {
                // A null Label means no new text, so nothing is renamed.
                if (e.Label != null)
                {
                    LayerFilterProxy f = (LayerFilterProxy)e.Node.Tag;
                    // A name that fails validation cancels the edit, which keeps the old text.
                    if (!f.FilterRecord.ValidateName(e.Label, true))
                    {
                        e.CancelEdit = true;
                        inLabelEdit_ = false;
                        return;
                    }
                    if (!mgr_.Modal)
                    {
                        CommandPiper cp = new CommandPiper(lmc_.LayerMgrCtrlId, false);
                        // Sent before the proxy is renamed, because f.Name still holds the old
                        // name here.
                        cp.LayerFilterRename(e.Label, f.Name);
                        cp.Send();
                    }
                    f.Name = e.Label;
                    // Queued so the next WM_PAINT resets the node text from the proxy name.
                    nodeToBeUpdated_ = e.Node;
                }
                inLabelEdit_ = false;
            }
        }

        private TreeNode nodeToBeUpdated_;
        protected override void WndProc(ref Message m)
        {
            //
            // Work around a tree control update
            // bug. Seems that Windows.Forms doesn't
            // do actual update until OnPaint has been called.
            //
            if (m.Msg == FilterTree.WM_PAINT && nodeToBeUpdated_ != null)
            {
                TreeNode tv = nodeToBeUpdated_;
                // The queue is cleared before Text is set, so a paint message arriving during that
                // assignment passes straight through.
                nodeToBeUpdated_ = null;
                tv.Text = ((LayerFilterProxy)tv.Tag).Name;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// A drop is accepted, with the Move effect and the node highlighted, only over a node
        /// whose filter is a LayerGroup and only if the dragged ArrayList holds at least one
        /// LayerRecord. Anything else clears the highlight and refuses the drop. Drag coordinates
        /// are in screen space, hence PointToClient.
        /// </summary>
        protected override void OnDragOver(DragEventArgs drgevent)
        {
            base.OnDragOver(drgevent);

            Point ptTree = this.PointToClient(new Point(drgevent.X, drgevent.Y));
            TreeNode node = GetNodeAt(ptTree);
            if (node != null && ((LayerFilterProxy)node.Tag).RealFilter as LayerGroup != null)
            {
                ArrayList aryLayerNames = (ArrayList)drgevent.Data.GetData(typeof(ArrayList));
                for (int i = 0; aryLayerNames != null && i < aryLayerNames.Count; i++)
                {
                    if (aryLayerNames[i] is LayerRecord)
                    {
                        HighlightedNode = node;
                        drgevent.Effect = DragDropEffects.Move;
                        return;
                    }
                }
            }

            HighlightedNode = null;
            drgevent.Effect = DragDropEffects.None;
        }

        protected override void OnDragLeave(EventArgs e)
        {
            HighlightedNode = null;
            base.OnDragLeave(e);

        }

        protected override void OnDragDrop(DragEventArgs drgevent)
        {
            base.OnDragDrop(drgevent);
            HighlightedNode = null;
            Cursor prevCursor = Cursor.Current;
            // The finally block restores the previous cursor on every path, including the early
            // returns.
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                Point ptTree = this.PointToClient(new Point(drgevent.X, drgevent.Y));
                TreeNode node = GetNodeAt(ptTree);
                if (node == null)
                {
                    return;
                }

                LayerFilterProxy f = (LayerFilterProxy)(node.Tag as LayerFilterProxy);
                LayerGroup g = f.RealFilter as LayerGroup;
                if (g == null)
                {
                    return;
                }

                ArrayList aryLayerNames = new ArrayList();
                // draging the layer records to the layer filter
                bool layerAdded = false;
                // Each LayerRecord's object id is added to the group; other items in the list are
                // skipped.
                ArrayList aryLayerRecords = (ArrayList)drgevent.Data.GetData(typeof(ArrayList));
                for (int i = 0; aryLayerRecords != null && i < aryLayerRecords.Count; i++)
                {
                    if (aryLayerRecords[i] is LayerRecord)
                    {
                        LayerRecord lr = aryLayerRecords[i] as LayerRecord;
                        g.LayerIds.Add(lr.ObjectId);
                        layerAdded = true;
                        if (!mgr_.Modal)
                            aryLayerNames.Add(lr.Name);
                    }
                }

                // The filter record is invalidated only when a layer was added and filters are
                // shown in the layer list.
                if (layerAdded && mgr_.DisplayFiltersInLayerList)
                    f.FilterRecord.Invalidate();

                // When not modal, the command is sent with the group name and the collected layer
                // names, even if no layer was added.
                if (!mgr_.Modal)
                {
                    CommandPiper cp = lmc_.CreateCommandPiperMgd();
                    cp.LayerFilterEditGroup(true, g.Name, aryLayerNames);
                    cp.Send();
                }
            }
            finally
            {
                Cursor.Current = prevCursor;
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // KeyData equality means F2 only without modifiers. Ctrl+A and Escape are handled
            // afterwards by the base OnKeyDown.
            if (e.KeyData == Keys.F2)
            {
                if (this.SelectedNode != null)
                    this.SelectedNode.BeginEdit();
            }
            base.OnKeyDown(e);
        }

        /// <summary>
        /// Recursive search over every node, collapsed ones included, unlike Ctrl+A, which walks
        /// visible nodes only.
        /// </summary>
        private bool Contains(TreeNodeCollection nodes, TreeNode node)
        {
            foreach (TreeNode tn in nodes)
            {
                if (tn == node)
                    return true;
                else if (Contains(tn.Nodes, node))
                    return true;
            }
            return false;
        }

        public bool Contains(TreeNode node)
        {
            return Contains(Nodes, node);
        }

        private static void CollectSub(TreeNode node, ref ArrayList nodes)
        {
            foreach (TreeNode tn in node.Nodes)
            {
                nodes.Add(tn);
                CollectSub(tn, ref nodes);
            }
        }

        /// <summary>
        /// Appends every node of tv in pre-order, each parent before its children, without clearing
        /// nodes first. For example, root R with children A (which has child A1) and B gives R, A,
        /// A1, B.
        /// </summary>
        public static void Collect(TreeView tv, ref ArrayList nodes)
        {
            foreach (TreeNode tn in tv.Nodes)
            {
                nodes.Add(tn);
                CollectSub(tn, ref nodes);
            }
        }
        /// <summary>
        /// Delete with any modifiers clicks the context menu's Delete item when it is enabled. It
        /// is reported handled even when the item is disabled, so the base never sees it. During a
        /// label edit, or while lmc_ is null before WireEvents or after UnwireEvents, the key goes
        /// to the base.
        /// </summary>
        protected override bool ProcessDialogKey(Keys keyData)
        {
            //When user press the 'Delete' key, delete the currently selected filter(s) 
            //if Context Menu item 'Delete' is enabled.
            if ((keyData & Keys.KeyCode) == Keys.Delete && !InLabelEdit &&
                lmc_ != null)
            {
                if(lmc_.ID_MENUITEM_TREECTX_DELETE.Enabled)
                    lmc_.ID_MENUITEM_TREECTX_DELETE.PerformClick();
                return true;
            }
            return base.ProcessDialogKey(keyData);
        }
       
    }
}
