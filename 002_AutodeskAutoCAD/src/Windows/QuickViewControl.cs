/*
 * Shows the host's items as rows of thumbnails, one row per depth. The host's GetListBoxData
 * delegate supplies level 0 when the control is built, and deeper levels are built on demand for
 * items that have children. Each level sits in mLevelArray at the index of its depth, mnLevelTotal
 * counts the filled slots, and mActiveLBI marks the one item in focus. User actions go back to the
 * host through PerformTask, and moving focus between levels raises DisplayChanged. Derived classes
 * supply the control panel and the pin tooltip, while the screen span found here drives the
 * horizontal placement of every level.
 */
namespace Autodesk.AutoCAD.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Shapes;
    using System.Collections.Generic;
    using System.Runtime.InteropServices;
    using Autodesk.AutoCAD.Ribbon;
    using Autodesk.AutoCAD.Internal;
    using Autodesk.Internal.Windows;
    using Autodesk.AutoCAD.ApplicationServices.Core;

    /// <summary>
    /// Implementation of base class QuickViewControl.
    /// </summary>
    internal abstract partial class QuickViewControl : System.Windows.Controls.Control
    {
        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int smIndex);

        [DllImport("user32.dll", SetLastError = false)]
        protected static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Fixed capacity of mLevelArray, which the data-delegate constructor allocates, so depth
        /// indices run from 0 to 99.
        /// </summary>
        protected const int MAX_LEVEL = 100;
        /// <summary>
        /// Number of levels in mLevelArray: it starts at 1 for the default level, grows when a
        /// child level is created and shrinks when focus moves back to a shallower level.
        /// </summary>
        protected int mnLevelTotal = 1;
        /// <summary>
        /// Index of the last default item marked Active, or -1 when none is; it becomes the default
        /// level's ActiveIndex once the template loads.
        /// </summary>
        private int mDefaultLevelIndex = -1;
        /// <summary>
        /// Host-controlled part of Idle; the Idle getter also requires the editor to be ready.
        /// </summary>
        private bool mIdle = true;
        /// <summary>
        /// Base thumbnail widths before zoom: 64 for the focused level and 32 for the others, to
        /// which GetImageBigSize adds the wheel steps and 2.
        /// </summary>
        private const int mnMinSize1 = 64;
        private const double mnMinSize2 = mnMinSize1 / 2.0;
        /// <summary>
        /// Depth of the level under the mouse for edge scrolling, or -1 while nothing is cached.
        /// </summary>
        private int miScrollLevel = -1;
        /// <summary>
        /// Set after a deeper level opens so the next child margin calculation ignores the parent's
        /// scroll offset; GetLevelXMargin clears it.
        /// </summary>
        private bool mLevelChanged = true;
        /// <summary>
        /// Edge auto-scroll speed: 1000 / (32 * 8) = 3.90625 ms per pixel, so scrolling 256 pixels
        /// takes one second.
        /// </summary>
        private const double mMilliSecondsPerPixel = 1000 / (mnMinSize2 * 8);
        /// <summary>
        /// Gap in pixels around each thumbnail in the width formulas; half of it is the control
        /// panel's top margin.
        /// </summary>
        private const double mnMargin = 8;

        /// PUBLIC EVENTS
        // Fires the Event. This one to talk back to the host.
        public delegate void PerformTaskEventHandler(object sender, PerformTaskEventArgs e);

        /// <summary>
        /// Identifies the item the user acted on: its depth, its index within that level and the
        /// part of the item that was used.
        /// </summary>
        public class PerformTaskEventArgs : EventArgs
        {
            public PerformTaskEventArgs(TaskSource taskSource, int level, int index)
            {
                mTaskSource = taskSource;
                mLevel = level;
                mIndex = index;
            }

            public TaskSource TaskSource
            {
                get { return mTaskSource; }
            }

            public int Level
            {
                get { return mLevel; }
            }

            public int Index
            {
                get { return mIndex; }
            }

            private TaskSource mTaskSource;

            private int mLevel;

            private int mIndex;
        }

        /// <summary>
        /// Part of an item that raised PerformTask: one of the two option icons, the thumbnail
        /// image, or the name label after a rename.
        /// </summary>
        public enum TaskSource
        {
            LeftIcon, RightIcon, Thumbnail, TextLabel
        }

        /// <summary>
        /// Sent with TaskSource.TextLabel when a NameTextBox finishes a rename, and carries both
        /// the previous and the new name.
        /// </summary>
        public class RenameTaskEventArgs : PerformTaskEventArgs
        {
            public RenameTaskEventArgs(TaskSource taskSource, int level, int index, string oldName, string newName)
                : base(taskSource, level, index)
            {
                mOldName = oldName;
                mNewName = newName;
            }

            public string OldName
            {
                get { return mOldName; }
            }

            public string NewName
            {
                get { return mNewName; }
            }

            private string mOldName;
            private string mNewName;
        }

        /// <summary>
        /// Raised only when the item acted on resolves to a non-negative level and index.
        /// </summary>
        public event PerformTaskEventHandler PerformTask;

        /* Listens to this event.
         * This is how the host will find out about the display changes as a response to hovering the mouse over a different level and image in the ListBox. */
        public delegate void DisplayChangedEventHandler(object sender, DisplayChangedEventArgs e);

        /// <summary>
        /// Levels are depth indices; PreviousLevel is -1 when no level was active before the
        /// change.
        /// </summary>
        public class DisplayChangedEventArgs : EventArgs
        {
            private int mPreviousLevel = -1;

            private int mCurrentLevel = -1;

            public DisplayChangedEventArgs(int prevLevel, int curLevel)
            {
                mPreviousLevel = prevLevel;
                mCurrentLevel = curLevel;
            }

            public int PreviousLevel
            {
                get { return mPreviousLevel; }
            }

            public int CurrentLevel
            {
                get { return mCurrentLevel; }
            }

        }

        public event DisplayChangedEventHandler DisplayChanged;

        /// <summary>
        /// Items returned for level 0 at construction; the constructor sets ImageWidth on these
        /// same objects.
        /// </summary>
        public List<QuickViewData> QVDataDefaultList
        {
            get { return this.mQVDataDefaultList; }
        }

        /// <summary>
        /// Both the getter and the setter refresh the pin tooltip when the button exists, so
        /// reading the value also keeps the tooltip in step.
        /// </summary>
        public bool IsPinned
        {
            get
            {
                // The pin button exists only once the control panel is loaded.
                if (this.mQVPinButton != null)
                    this.SetToolTipPinButton(this.mIsPinned);
                return this.mIsPinned;
            }
            set
            {
                this.mIsPinned = value;
                if (this.mQVPinButton != null)
                    this.SetToolTipPinButton(this.mIsPinned);
            }
        }

        public bool IsContextMenuVisible
        {
            get
            {
                return this.mIsContextMenuVisible;
            }
            set
            {
                this.mIsContextMenuVisible = value;
            }
        }

        /// <summary>
        /// True while a NameTextBox is in ReadWrite state; hover, key and refresh handling do
        /// nothing meanwhile.
        /// </summary>
        public bool IsEditMode
        {
            get
            {
                return this.mIsEditMode;
            }
        }

        /// <summary>
        /// Set when width and margin animations start; only ShowChildLevelForActiveLBI clears it.
        /// </summary>
        public bool AnimationON
        {
            get
            {
                return this.mAnimationON;
            }
        }

        /// <summary>
        /// Refreshes only the focused item's name label; nothing happens when no item is focused or
        /// its template has no ImageTextName.
        /// </summary>
        public void UpdateText()
        {
            NameTextBox ntb = GetActiveImageTextBox();
            if (ntb != null)
            {
                ntb.Update();
            }
        }

        /// <summary>
        /// Reads true only when the host flag is set and
        /// Autodesk.AutoCAD.Internal.Utils.IsEditorReady is true; setting it changes just the host
        /// flag.
        /// </summary>
        public bool Idle
        {
            get
            {
                bool bIdle = false;
                if (this.mIdle && Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
                    bIdle = true;
                return bIdle;
            }
            set
            {
                this.mIdle = value;
            }

        }

        /// <summary>
        /// Zoom step from 0 to 24, driven by Ctrl plus the wheel; each step widens focused
        /// thumbnails by 8 pixels and the others by 4/3.
        /// </summary>
        public int nMouseWheel
        {
            get
            {
                return this.mnMouseWheel;
            }
        }

        /// <summary>
        /// Neither allocates mLevelArray nor fetches data; only the constructor that takes the data
        /// delegate prepares the levels.
        /// </summary>
        public QuickViewControl()
        {
            InitScreenBounds();
            StopAutoScrolling();
        }

        /* 
         * Called from the host. Drives much of the behavior of this control.
         * This control will invoke GetListBoxData() when it wants data. Hence GetListBoxData is being passed in the ctor.
         * */
        public QuickViewControl(GetListBoxData getListBoxData, int nMouseWheel)
        {
            InitScreenBounds();
            mGetListBoxData = getListBoxData;
            // Level 0 is requested with -1 as the parent item because it has no parent.
            mQVDataDefaultList = mGetListBoxData((int)0, -1);
            mnMouseWheel = nMouseWheel;
            int index = 0;

            // All default thumbnails start at the focused size because level 0 is the only level;
            // when several items are Active, the last one's index wins.
            foreach (QuickViewData qvd in mQVDataDefaultList)
            {
                qvd.ImageWidth = GetImageBigSize(true);
                if (qvd.Active)
                {
                    mDefaultLevelIndex = index;
                }
                index++;
            }

            // Slots are filled by QuickViewCtrl_Loaded for level 0 and by child-level creation for
            // deeper levels.
            mLevelArray = new QuickViewLevel[MAX_LEVEL];
            QuickViewDefaultDataProvider.SetUIControl(this);

            InitializeComponent();
            StopAutoScrolling();
        }

        /// <summary>
        /// Height for nLevel stacked levels: 313 for the first, 99 for each further one, plus 8.
        /// For example, 3 levels give 313 + 198 + 8 = 519, and 0 or fewer give 0.
        /// </summary>
        public static double GetQuickViewControlMaximumHeight(int nLevel)
        {
            if (nLevel <= 0)
                return 0;
            double nMaximumHeight = 313 + (nLevel - 1) * 99 + 8;
            return nMaximumHeight;
        }

        protected virtual void CustomiseUI()
        {
        }

        public Button mQVPinButton;

        /// <summary>
        /// Finds the horizontal span of all monitors' working areas. Both bounds start at 0, so the
        /// span always includes x = 0. With screens at -1920..0 and 0..1920 it stores -1920 and
        /// 1920, and later margins subtract mXScreenLeft so the leftmost edge becomes 0.
        /// </summary>
        private void InitScreenBounds()
        {
            int xLeft = 0;
            int xRight = 0;

            foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
            {
                System.Drawing.Rectangle rect = screen.WorkingArea;
                if (xLeft > rect.Left)
                {
                    xLeft = rect.Left;
                }
                if (xRight < rect.Right)
                {
                    xRight = rect.Right;
                }
            }

            mXScreenLeft = xLeft;
            mXScreenRight = xRight;
        }

        /// <summary>
        /// Resolves only when mActiveLBI carries a valid level and index; the search then looks for
        /// ImageTextName in that item's data template.
        /// </summary>
        protected NameTextBox GetActiveImageTextBox()
        {
            int level = -1;
            int index = -1;
            if (FindLevelIndex(mActiveLBI, ref level, ref index))
            {
                NameTextBox ntb = FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
                if (ntb != null)
                    return ntb;
            }
            return null;
        }

        /* For SHIFT LMB selections when the ALT key is held. Updates the Control Panel Buttons. */
        protected void UpdateAllActiveLevelPreviews(bool select, int iStartIndex = 1)
        {
            int levelArray = -1;
            int index = -1;
            if (!FindLevelIndex(this.mActiveLBI, ref levelArray, ref index))
            {
                return;
            }
            if (levelArray < 0)
            {
                return;
            }

            // Only the level holding the focused item changes; other levels keep their selection.
            ListBox listBox = this.mLevelArray[levelArray].GetListBox();
            if (listBox == null)
            {
                return;
            }
            int count = listBox.Items.Count;
            for (int i = 0; i < count; i++)
            {
                // ContainerFromIndex gives null for items whose container has not been generated,
                // so those items keep their data state.
                ListBoxItem item = (ListBoxItem)listBox.ItemContainerGenerator.ContainerFromIndex(i);
                if (item != null)
                {
                    QuickViewData qvd = item.DataContext as QuickViewData;
                    if (qvd != null)
                    {
                        // With select true, items from iStartIndex on are highlighted and made
                        // Active. Items before iStartIndex, and every item when select is false,
                        // are unhighlighted and cleared. With 5 items and the default start of 1,
                        // items 1 to 4 are selected and item 0 is not.
                        if (i >= iStartIndex && select == true)
                        {
                            HighlightListBoxItem(item);
                            qvd.Active = true;
                        }
                        else
                        {
                            UnHighlightListBoxItem(item, true);
                            qvd.Active = false;
                        }
                    }
                }
            }
            // Stores the last request whether or not any container was found.
            mbAllActiveLevelPreviewsSelected = select;
        }

        protected bool mbAllActiveLevelPreviewsSelected;

        /// <summary>
        /// Cache for the level under the mouse, filled by QuickViewLevel_MouseEnter and cleared on
        /// MouseLeave; edge scrolling and arrow display need all of these.
        /// </summary>
        private ScrollViewer mScrollScrollViewer = null;
        private QuickViewLevel mScrollLevel = null;
        private ListBox mScrollListBox = null;
        private Button mScrollLeftButton = null;
        private Button mScrollRightButton = null;

        /// <summary>
        /// Screen position of the last mouse event; during keyboard navigation it is compared to
        /// ignore events from a mouse that has not moved.
        /// </summary>
        private Point mLastMousePoint;

        /// <summary>
        /// True while a ScrollOffset animation runs on mScrollLevel; StartAutoScrolling and
        /// StopAutoScrolling return early based on it.
        /// </summary>
        private bool mAutoScrollOn = false;

        /// <summary>
        /// Virtual-desktop bounds set by InitScreenBounds.
        /// </summary>
        private int mXScreenLeft;
        private int mXScreenRight;

        /// <summary>
        /// Template panel that holds the control panel holder and every child level; child levels
        /// are inserted at index 0.
        /// </summary>
        private System.Windows.Controls.StackPanel mRootPanel;
        private QuickViewLevel mDefaultLevel;
        private System.Windows.Controls.StackPanel mControlPanelHolder;

        protected abstract void SetToolTipPinButton(bool bIsPinned);

        protected abstract System.Windows.UIElement GetControlPanel();

        /// <summary>
        /// Delegate the host supplies: given a depth and the parent item's index (-1 for level 0),
        /// it returns that level's items, or null when none are available.
        /// </summary>
        public delegate System.Collections.Generic.List<QuickViewData> GetListBoxData(int iLevel, int iPrevLevelItem);
        protected Autodesk.AutoCAD.Windows.QuickViewControl.GetListBoxData mGetListBoxData;
        private List<QuickViewData> mQVDataDefaultList;
        /// <summary>
        /// Levels indexed by depth; entries from mnLevelTotal on are null.
        /// </summary>
        protected QuickViewLevel[] mLevelArray;
        private int mnMouseWheel = 0;
        /// <summary>
        /// Item in focus; null until the first item is entered.
        /// </summary>
        protected ListBoxItem mActiveLBI;
        /// <summary>
        /// Item that was focused when a deeper level opened; it keeps its rollover border until
        /// focus returns to a shallower level.
        /// </summary>
        protected ListBoxItem mActiveParentLBI;
        protected bool mIsPinned;
        private bool mIsEditMode = false;
        private bool mIsContextMenuVisible = false;
        private bool mAnimationON = false;
        /// <summary>
        /// Set by arrow keys and by plain wheel scrolling; cleared by a mouse event from a new
        /// position.
        /// </summary>
        private bool mKeyBoardNavigation = false;
        /// <summary>
        /// Guards QuickViewCtrl_Loaded, which WPF can raise more than once.
        /// </summary>
        private bool mControlLoaded = false;
    }
}
