/*
 * Builds the hover panel for ShowMotion views: a two-level quick view whose level 0 lists
 * categories (sequences) and level 1 lists the views (shots) inside one. Playback is not run here.
 * The play, stop, loop and close buttons and the Esc/Return keys call delegates passed to the
 * constructor, and SMManager is used to query play status and to update, move, rename or delete
 * items. A right-click records the item name and level, then rewires a shared context menu so its
 * Move and Delete entries act on sequences or on shots. A read-only flag, read once per
 * construction, removes the editing features.
 */
using System;
using Autodesk.AutoCAD.Internal;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Runtime.InteropServices;
using System.Linq;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;

using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Ribbon;

using Window = System.Windows.Window;

namespace Autodesk.AutoCAD.Windows
{
    internal class ShowMotionViewsControl : QuickViewControl
    {
        /// <summary>
        /// Resource id passed to Utils.IsFlagOn in the constructor. Its result is stored in
        /// isOEMReadOnly.
        /// </summary>
        const uint IDS_OPEN_READ_ONLY = 276;
        /// <summary>
        /// Static, so all instances share it, and each constructor overwrites it. When true, the
        /// control builds no context menu items, adds no New View button, blocks Rename and ignores
        /// double-click editing.
        /// </summary>
        static bool isOEMReadOnly = false;

        /// <summary>
        /// Win32 call that returns the system double-click interval in milliseconds. It sets how
        /// long a left press waits before it counts as a single or double click.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern uint GetDoubleClickTime();

        /// <summary>
        /// Name of the item the mouse is over, or the one set through ActiveListBoxName. It is
        /// compared with the playing sequence or shot name to choose the thumbnail play or pause
        /// icons, and it names the view that a double-click edits.
        /// </summary>
        private String mActiveListBoxName;
        /// <summary>
        /// Changed only when the hovered item has children, so it keeps the last category hovered
        /// while the pointer moves over that category's views.
        /// </summary>
        private String mActiveCategoryName;
        /// <summary>
        /// Item name taken at right-click time. The menu handlers use it, not mActiveListBoxName,
        /// so hovering elsewhere while the menu is open does not change their target.
        /// </summary>
        private String mContextMenuListBoxName;
        /// <summary>
        /// Level the context menu handlers are wired for. A value of -1 means the menu items were
        /// never built (read-only mode), and the right-click handler then does nothing.
        /// CustomizeContextMenu sets it to 0 to match the sequence handlers it attaches.
        /// </summary>
        private int mContextMenuLevel = -1;
        /// <summary>
        /// Toggled by the Play button before it is passed to mAllPlayBack. Because it starts true,
        /// the first click sends false.
        /// </summary>
        private bool mbPauseAllPlay = true;

        public delegate void LoopStatusChange();
        public delegate void StopPlayBack();
        public delegate void AllPlayBack(bool bPauseAllPlay);
        public delegate void ShowMotionClose();

        /// <summary>
        /// Callbacks from the owner that do the actual playback work. They are invoked without a
        /// null check, so the constructor must receive non-null delegates for the buttons and keys
        /// that use them.
        /// </summary>
        private LoopStatusChange mLoopStatusChange;
        private StopPlayBack mStopPlayBack;
        private AllPlayBack mAllPlayBack;
        private ShowMotionClose mShowMotionClose;

        private Button btnPlay;
        private Button btnLoop;

        private System.Drawing.Image mPlayMaskImage;

        /// <summary>
        /// ClickCount of the latest left press on an image, read later by DoubleClickTimer_Tick.
        /// </summary>
        protected int mDoubleClick;
        /// <summary>
        /// One-shot timer that defers the click decision until the double-click interval ends. The
        /// tick handler stops it each time it fires.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer mDoubleClickTimer = new System.Windows.Threading.DispatcherTimer();

        /// <summary> Warning a RenameError from the ShowMotionBeacon</summary>
        enum RenameErrorChoice
        {
            /// <summary> From Dialog : "Specify a new Name" </summary>
            SpecifyNewName = 1001,
            /// <summary> From Dialog : "Remain the old Name" </summary>
            RemainOldName = 1002
        }
        /// <summary> User selected a result from the "Yes/No" choices</summary>
        enum YesOrNoChoice
        {
            /// <summary> From Dialog : "Yes" </summary>
            Yes = 1001,
            /// <summary> From Dialog : "No" </summary>
            No = 1002
        }

        /// <summary>
        /// Stores the owner's delegates before CustomiseUI runs, because CustomiseUI wires handlers
        /// that later call them. The play mask image is loaded last and only returned by
        /// GetPlayMaskImage.
        /// </summary>
        public ShowMotionViewsControl(QuickViewControl.GetListBoxData getListBoxData, LoopStatusChange LoopStatusChange, StopPlayBack StopPlayBack, AllPlayBack AllPlayBack, ShowMotionClose ShowMotionClose, int nMouseWheel)
            : base(getListBoxData, nMouseWheel)
        {
            isOEMReadOnly = Autodesk.AutoCAD.Internal.Utils.IsFlagOn(IDS_OPEN_READ_ONLY, false);
            mLoopStatusChange = LoopStatusChange;
            mStopPlayBack = StopPlayBack;
            mAllPlayBack = AllPlayBack;
            mShowMotionClose = ShowMotionClose;
            CustomiseUI();
            mPlayMaskImage = Autodesk.AutoCAD.Windows.Properties.Resources.PlayMaskImage;
        }

        /// <summary>
        /// Wires and sizes the double-click timer before the base setup runs. It then builds the
        /// editing context menu, or in read-only mode only ensures an empty ContextMenu exists.
        /// Image_MouseDown and the right-click handler read this.ContextMenu without a null check.
        /// </summary>
        protected override void CustomiseUI()
        {
            mDoubleClickTimer.Tick += new EventHandler(DoubleClickTimer_Tick);
            // The Win32 value is in milliseconds. For example, 500 gives a 500 ms interval, so a
            // click resolves half a second after the press.
            mDoubleClickTimer.Interval = new TimeSpan(0, 0, 0, 0, (int)GetDoubleClickTime());
            base.CustomiseUI();

            //Customize the context menu
            if (!isOEMReadOnly)
            {
                CustomizeContextMenu();
                return;
            }
            if (this.ContextMenu == null)
            {
                this.ContextMenu = new System.Windows.Controls.ContextMenu();
            }
        }

        /// <summary>
        /// Builds the menu in a fixed order that ListBoxItem_MouseRightButtonUp reaches by index: 0
        /// New View, 1 Update Thumbnail For (submenu 0 This View, 1 This Category, 2 All), 2 Move
        /// Left, 3 Move Right, 4 Rename, 5 Delete, 6 Properties. Inserting or reordering items
        /// breaks those index lookups.
        /// </summary>
        public void CustomizeContextMenu()
        {
            if (this.ContextMenu == null)
            {
                this.ContextMenu = new System.Windows.Controls.ContextMenu();
            }
            System.Windows.Controls.MenuItem menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_NewView");
            menuItem.Click += new System.Windows.RoutedEventHandler(NewView_Clicked);
            this.ContextMenu.Items.Add(menuItem);
            menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_UpdateThumbnailFor");
            this.ContextMenu.Items.Add(menuItem);
            System.Windows.Controls.MenuItem subMI = new System.Windows.Controls.MenuItem();
            subMI.Header = ResxResource.GetString("SMMenu_ThisView");
            subMI.Click += new System.Windows.RoutedEventHandler(UpdateThisView_Clicked);
            menuItem.Items.Add(subMI);
            // This View starts disabled and Properties starts disabled, matching the level 0
            // (sequence) setup that mContextMenuLevel = 0 records.
            subMI.IsEnabled = false;
            subMI = new System.Windows.Controls.MenuItem();
            subMI.Header = ResxResource.GetString("SMMenu_ThisCategory");
            subMI.Click += new System.Windows.RoutedEventHandler(UpdateThisCategory_Clicked);
            menuItem.Items.Add(subMI);
            subMI = new System.Windows.Controls.MenuItem();
            subMI.Header = ResxResource.GetString("SMMenu_All");
            subMI.Click += new System.Windows.RoutedEventHandler(UpdateAll_Clicked);
            menuItem.Items.Add(subMI);

            menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_MoveLeft");
            // Move and Delete start with the sequence handlers. The right-click handler swaps them
            // to the _Shot versions when the menu is opened on level 1.
            menuItem.Click += new System.Windows.RoutedEventHandler(MoveLeft_Clicked_Seq);
            this.ContextMenu.Items.Add(menuItem);

            menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_MoveRight");
            menuItem.Click += new System.Windows.RoutedEventHandler(MoveRight_Clicked_Seq);
            this.ContextMenu.Items.Add(menuItem);

            menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_Rename");
            menuItem.Click += new System.Windows.RoutedEventHandler(Rename_Clicked);
            this.ContextMenu.Items.Add(menuItem);

            menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_Delete");
            menuItem.Click += new System.Windows.RoutedEventHandler(Delete_Clicked_Seq);
            this.ContextMenu.Items.Add(menuItem);

            menuItem = new System.Windows.Controls.MenuItem();
            menuItem.Header = ResxResource.GetString("SMMenu_Properties");
            menuItem.Click += new System.Windows.RoutedEventHandler(Properties_Clicked);
            this.ContextMenu.Items.Add(menuItem);
            menuItem.IsEnabled = false;

            mContextMenuLevel = 0;
        }

        /// <summary>
        /// Starts the new-view command in the active drawing and does nothing when no document is
        /// active.
        /// </summary>
        private void NewView_Clicked(Object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            String strCmd = "_NEWSHOT";
            Util.RunCommand(doc, strCmd, "", true, false, true);
        }
        /// <summary>
        /// The boolean passed to SMManager picks the scope. False updates the single named view and
        /// true updates the named category.
        /// </summary>
        private void UpdateThisView_Clicked(Object sender, EventArgs e)
        {
            SMManager.UpdateThumbnailSequenceShot(false, mContextMenuListBoxName);
        }
        private void UpdateThisCategory_Clicked(Object sender, EventArgs e)
        {
            SMManager.UpdateThumbnailSequenceShot(true, mContextMenuListBoxName);
        }
        /// <summary>
        /// Updates all thumbnails only if the confirmation dialog returns 1001, the value the enums
        /// in this class name Yes.
        /// </summary>
        private void UpdateAll_Clicked(Object sender, EventArgs e)
        {
            TaskDialog warningDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "ShowMotion.UpdateAll", null);
            if (warningDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle) == 1001)
            {
                SMManager.UpdateThumbnailAll();
            }
        }
        /// <summary>
        /// In the move handlers, the first argument is true for a sequence and false for a shot,
        /// and the last is true for left and false for right. The right-click handler attaches only
        /// one pair at a time.
        /// </summary>
        private void MoveLeft_Clicked_Shot(Object sender, EventArgs e)
        {
            SMManager.MoveSequenceShot(false, mContextMenuListBoxName, true);
        }
        private void MoveLeft_Clicked_Seq(Object sender, EventArgs e)
        {
            SMManager.MoveSequenceShot(true, mContextMenuListBoxName, true);
        }
        private void MoveRight_Clicked_Shot(Object sender, EventArgs e)
        {
            SMManager.MoveSequenceShot(false, mContextMenuListBoxName, false);
        }
        private void MoveRight_Clicked_Seq(Object sender, EventArgs e)
        {
            SMManager.MoveSequenceShot(true, mContextMenuListBoxName, false);
        }
        /// <summary>
        /// Starts in-place editing in the item template's name box. The rename itself finishes in
        /// NameTextBox_Renamed.
        /// </summary>
        private void Rename_Clicked(Object sender, EventArgs e)
        {
            if (isOEMReadOnly)
                return;

            // Find NewName textbox in listboxitem
            NameTextBox tb = FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
            tb.Activate();
        }
        private void Delete_Clicked_Shot(Object sender, EventArgs e)
        {
            SMManager.DeleteSequenceShot(false, mContextMenuListBoxName);
        }
        /// <summary>
        /// Deleting a category asks for confirmation first, with 1001 as the accepting result.
        /// Deleting a single view (Delete_Clicked_Shot) does not ask.
        /// </summary>
        private void Delete_Clicked_Seq(Object sender, EventArgs e)
        {
            TaskDialog warningDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "ShowMotionQuickView.DeleteCategoryViews", null);
            if (warningDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle) == 1001)
            {
                SMManager.DeleteSequenceShot(true, mContextMenuListBoxName);
            }
        }
        /// <summary>
        /// Hands focus to the main window before the command runs, and sends the item name after a
        /// newline so it answers the command's prompt.
        /// </summary>
        private void Properties_Clicked(Object sender, EventArgs e)
        {
            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            String strCmd = "EditShot" + '\n' + mContextMenuListBoxName;
            Util.RunCommand(doc, strCmd, "", false, true, false);
        }

        /// <summary>
        /// Ignored while the control is not Idle. Finds the bound QuickViewData by walking up from
        /// the hovered Border: its templated parent is a ContentPresenter, whose templated parent
        /// is the ListBoxItem. The casts throw if the template changes shape. The play icons are
        /// refreshed after the base handling.
        /// </summary>
        protected override void ListBoxItem_MouseEnter(Object sender, MouseEventArgs e)
        {
            if (!Idle)
                return;

            Border tlboBorder = (Border)sender;
            ContentPresenter cp = (ContentPresenter)(tlboBorder.TemplatedParent);
            ListBoxItem tlbi = (ListBoxItem)(cp.TemplatedParent);
            QuickViewData tlboBinding = (QuickViewData)tlbi.DataContext;
            mActiveListBoxName = tlboBinding.ImageName;
            if (tlboBinding.HasChild)
                mActiveCategoryName = tlboBinding.ImageName;

            base.ListBoxItem_MouseEnter(sender, e);
            UpdateQuickViewPlayStatus();
        }

        /// <summary>
        /// Left presses only record the click count and start the timer. Single versus double click
        /// is decided in DoubleClickTimer_Tick. An open context menu is hidden first so it does not
        /// stay over the panel.
        /// </summary>
        protected override void Image_MouseDown(Object sender, MouseButtonEventArgs e)
        {
            if (!Idle)
                return;

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (this.ContextMenu.IsVisible)
                    this.ContextMenu.Visibility = Visibility.Hidden;
                // On a double-click, the second press sets this to 2 before the timer ticks, so
                // the tick sees the final count.
                mDoubleClick = e.ClickCount;
                mDoubleClickTimer.Start();
            }
        }

        /// <summary>
        /// A count of 2 opens the EditShot command for the hovered item, and only for level 1
        /// (view) items found in the level array. A count of 1 forwards a single-click to the base
        /// handler with null arguments. In read-only mode a count of 2 reaches the else branch and
        /// does nothing.
        /// </summary>
        protected void DoubleClickTimer_Tick(object sender, EventArgs e)
        {
            mDoubleClickTimer.Stop();

            // for double clicking the image we only want to work when it comes
            // from a viewType listbox

            if (mDoubleClick == 2 && !isOEMReadOnly)
            {
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc == null)
                    return;
                int nLevelIndex = -1;
                int nListIndex = -1;
                if (FindLevelIndex(mActiveLBI, ref nLevelIndex, ref nListIndex))
                {
                    if (nLevelIndex == 1)
                    {
                        SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                        String strCmd = "EditShot" + '\n' + mActiveListBoxName;
                        Util.RunCommand(doc, strCmd, "", false, true, false);
                    }
                }
            }
            else
            {
                if (mDoubleClick == 1)
                    base.Image_MouseDown(null, null);
            }
        }

        /// <summary>
        /// Hides the view context menu when a right-click lands on the control panel and not on an
        /// item.
        /// </summary>
        protected void ControlPanel_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            this.ContextMenu.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Configures the shared menu for the item under the pointer. It returns without showing
        /// anything when the menu was never built, the editor is not ready, or playback is running
        /// or not stopped. It then enables Move Left and Move Right by the item's list position,
        /// and swaps handlers only when the level differs from the last one used.
        /// </summary>
        protected override void ListBoxItem_MouseRightButtonUp(Object sender, MouseButtonEventArgs e)
        {
            if (mContextMenuLevel < 0 || !Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
                return;

            if (this.ContextMenu == null)
            {
                this.ContextMenu = new System.Windows.Controls.ContextMenu();
            }

            String szActiveSeqName = null;
            String szActiveShotName = null;
            SMManager.PlayMode playMode = default(SMManager.PlayMode);
            SMManager.PlayAction playAction = default(SMManager.PlayAction);
            bool bStopped = false;
            SMManager.GetPlayStatus(ref szActiveSeqName, ref szActiveShotName, ref playMode, ref playAction, ref bStopped);
            if (SMManager.IsShotPlaying() || !bStopped)
            {
                this.ContextMenu.Visibility = Visibility.Hidden;
                return;
            }

            // mActiveLBI is set here so that NameTextBox_Renamed and the play status code act on
            // the right-clicked item.
            mActiveLBI = GetListBoxItemFromImageBorder(sender);
            if (mActiveLBI == null)
                return;

            QuickViewData tlboBinding = mActiveLBI.DataContext as QuickViewData;
            if (tlboBinding == null)
                return;
            mContextMenuListBoxName = tlboBinding.ImageName;

            int nLevelIndex = -1;
            int nListIndex = -1;
            if (FindLevelIndex(mActiveLBI, ref nLevelIndex, ref nListIndex))
            {
                this.ContextMenu.Visibility = Visibility.Visible;
                System.Windows.Controls.MenuItem moveLeft = this.ContextMenu.Items[2] as System.Windows.Controls.MenuItem;
                System.Windows.Controls.MenuItem moveRight = this.ContextMenu.Items[3] as System.Windows.Controls.MenuItem;
                // Example: the first of three items (index 0) disables Move Left, and the last
                // (index 2 = Count - 1) disables Move Right. A single item disables both.
                if (nListIndex == 0)
                {
                    moveLeft.IsEnabled = false;
                }
                else
                {
                    moveLeft.IsEnabled = true;
                }
                if (nListIndex == mLevelArray[nLevelIndex].GetListBox().Items.Count - 1)
                {
                    moveRight.IsEnabled = false;
                }
                else
                {
                    moveRight.IsEnabled = true;
                }
                // Handlers are already wired for this level. Returning here skips the base call as
                // well.
                if (mContextMenuLevel == nLevelIndex)
                    return;
                mContextMenuLevel = nLevelIndex;
                // Level 0 is a category. Only This Category is enabled in the update submenu, Move
                // and Delete act on sequences, and Properties is disabled. Removing a handler that
                // is not attached is a no-op, so each swap leaves exactly one handler per item.
                if (nLevelIndex == 0)
                {
                    System.Windows.Controls.MenuItem UpdateThumbnailFor = this.ContextMenu.Items[1] as System.Windows.Controls.MenuItem;
                    System.Windows.Controls.MenuItem ThisView = UpdateThumbnailFor.Items[0] as System.Windows.Controls.MenuItem;
                    ThisView.IsEnabled = false;
                    ThisView = UpdateThumbnailFor.Items[1] as System.Windows.Controls.MenuItem;
                    ThisView.IsEnabled = true;
                    moveLeft.Click -= new RoutedEventHandler(MoveLeft_Clicked_Shot);
                    moveLeft.Click += new RoutedEventHandler(MoveLeft_Clicked_Seq);
                    moveRight.Click -= new RoutedEventHandler(MoveRight_Clicked_Shot);
                    moveRight.Click += new RoutedEventHandler(MoveRight_Clicked_Seq);
                    System.Windows.Controls.MenuItem deleteItem = this.ContextMenu.Items[5] as System.Windows.Controls.MenuItem;
                    deleteItem.Click -= new RoutedEventHandler(Delete_Clicked_Shot);
                    deleteItem.Click += new RoutedEventHandler(Delete_Clicked_Seq);
                    System.Windows.Controls.MenuItem propertiesItem = this.ContextMenu.Items[6] as System.Windows.Controls.MenuItem;
                    propertiesItem.IsEnabled = false;
                }
                else if (nLevelIndex == 1)
                {
                    System.Windows.Controls.MenuItem UpdateThumbnailFor = this.ContextMenu.Items[1] as System.Windows.Controls.MenuItem;
                    System.Windows.Controls.MenuItem ThisView = UpdateThumbnailFor.Items[0] as System.Windows.Controls.MenuItem;
                    ThisView.IsEnabled = true;
                    ThisView = UpdateThumbnailFor.Items[1] as System.Windows.Controls.MenuItem;
                    ThisView.IsEnabled = false;
                    moveLeft.Click -= new RoutedEventHandler(MoveLeft_Clicked_Seq);
                    moveLeft.Click += new RoutedEventHandler(MoveLeft_Clicked_Shot);
                    moveRight.Click -= new RoutedEventHandler(MoveRight_Clicked_Seq);
                    moveRight.Click += new RoutedEventHandler(MoveRight_Clicked_Shot);
                    System.Windows.Controls.MenuItem deleteItem = this.ContextMenu.Items[5] as System.Windows.Controls.MenuItem;
                    deleteItem.Click -= new RoutedEventHandler(Delete_Clicked_Seq);
                    deleteItem.Click += new RoutedEventHandler(Delete_Clicked_Shot);
                    System.Windows.Controls.MenuItem propertiesItem = this.ContextMenu.Items[6] as System.Windows.Controls.MenuItem;
                    propertiesItem.IsEnabled = true;
                }
            }
            base.ListBoxItem_MouseRightButtonUp(sender, e);
        }


        /// <summary>
        /// Shows a standard invalid-name dialog for a view. The parameters fill in the object and
        /// field wording and echo the rejected name.
        /// </summary>
        private void ShowTaskDialog(String key, String newName)
        {
            Dictionary<String, String> paramsMap = new Dictionary<String, String>();
            paramsMap.Add("ObjectName", "View");
            paramsMap.Add("FieldName", "name");
            paramsMap.Add("NewlyCreatedName", newName);
            TaskDialog warningDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), key, paramsMap);
            warningDialog.Show();
        }

        /// <summary>
        /// Ignores unchanged names. For views (level 1) it rejects names that are empty after
        /// trimming, longer than 255 trimmed characters, or that contain any listed character. For
        /// example, "  " trims to length 0 and gets the empty-name dialog. Category names skip
        /// these checks.
        /// </summary>
        protected override void NameTextBox_Renamed(Object sender, RenamedEventArgs e)
        {
            if (e == null)
                return;
            NameTextBox tb = sender as NameTextBox;
            if (e.OldName != e.NewName)
            {
                int nLevelIndex = -1;
                int nListIndex = -1;
                if (FindLevelIndex(mActiveLBI, ref nLevelIndex, ref nListIndex))
                {
                    if (nLevelIndex == 1)
                    {
                        if (e.NewName.Trim().Length == 0)
                        {
                            ShowTaskDialog("Standard.InvalidNameEmptyName", e.NewName);
                            return;
                        }
                        if (e.NewName.Trim().Length > 255)
                        {
                            ShowTaskDialog("Standard.InvalidNameTooLong", e.NewName);
                            return;
                        }
                        if (e.NewName.IndexOfAny(new char[] { '<', '>', '/', '\\', '\"', ':', ';', '?', '*', '|', ',', '=', '`' }) != -1)
                        {
                            ShowTaskDialog("Standard.InvalidNameUnsupportedCharacters", e.NewName);
                            return;
                        }
                    }
                    // The dialog title text depends on the level. Level 0 uses the category
                    // wording and marks the rename as a category for SMManager.
                    bool bIsCategoryOrNot = false;
                    String rwKey = ResxResource.GetString("SMRenameErrorTaskdialogTitleForView");
                    if (nLevelIndex == 0)
                    {
                        bIsCategoryOrNot = true;
                        rwKey = ResxResource.GetString("SMRenameErrorTaskdialogTitleForCategory");
                    }
                    // The bound data and the text box take the new name before SMManager is
                    // called.
                    QuickViewData qvData = (QuickViewData)mActiveLBI.DataContext;
                    if (qvData != null)
                        qvData.ImageName = e.NewName;
                    tb.ActualText = e.NewName;
                    // A true result is handled as a rename error. A dialog shows the title plus
                    // the new name, and the text box goes back to the old name. SameName is also
                    // set when the user picks SpecifyNewName.
                    if (SMManager.RenameSequenceShot(bIsCategoryOrNot, e.OldName, e.NewName))
                    {
                        rwKey += e.NewName;
                        Dictionary<String, String> paramsMap = new Dictionary<String, String>();
                        paramsMap.Add("ObjectName", rwKey);
                        TaskDialog warningDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "ShowMotionQuickView.RenameError", paramsMap);

                        ShowMotionViewsControl.RenameErrorChoice message =
                            (ShowMotionViewsControl.RenameErrorChoice)warningDialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);

                        if (message == ShowMotionViewsControl.RenameErrorChoice.SpecifyNewName)
                        {
                            tb.SameName = true;
                        }
                        tb.ActualText = e.OldName;
                    }
                }
            }
        }

        /// <summary>
        /// Loads the control panel template and adds buttons in this order: pin, play, stop, loop,
        /// new view (omitted in read-only mode), close. Each tooltip is set only if AddButton
        /// returned a button. Returns null when the dictionary cannot be loaded.
        /// </summary>
        protected override UIElement GetControlPanel()
        {
            ResourceDictionary dict = System.Windows.Application.LoadComponent(new Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml", System.UriKind.Relative)) as ResourceDictionary;
            if (dict != null)
            {
                Border cpBorder = (Border)dict["QVControlPanel"];
                cpBorder.ContextMenuOpening += new ContextMenuEventHandler(ControlPanel_ContextMenuOpening);
                StackPanel panel = cpBorder.Child as StackPanel;
                mQVPinButton = Autodesk.AutoCAD.Ribbon.Util.AddButton(dict, "QVPinButton", new RoutedEventHandler(QVPinButton_Click), panel);
                if (mQVPinButton != null)
                    mQVPinButton.ToolTip = ResxResource.GetString("TT_SM_CP_PIN");
                btnPlay = Autodesk.AutoCAD.Ribbon.Util.AddButton(dict, "SMPlayButton", new RoutedEventHandler(smPlayButton_Click), panel);
                if (btnPlay != null)
                    btnPlay.ToolTip = ResxResource.GetString("TT_SM_CP_PLAY");
                Button btnStop = Autodesk.AutoCAD.Ribbon.Util.AddButton(dict, "SMStopButton", new RoutedEventHandler(smStopButton_Click), panel);
                if (btnStop != null)
                    btnStop.ToolTip = ResxResource.GetString("TT_SM_CP_STOP");
                btnLoop = Autodesk.AutoCAD.Ribbon.Util.AddButton(dict, "SMLoopButton", new RoutedEventHandler(smLoopButton_Click), panel);
                if (btnLoop != null)
                    btnLoop.ToolTip = ResxResource.GetString("TT_SM_CP_LOOP");
                if (!isOEMReadOnly)
                {
                    Button btnNewView = Autodesk.AutoCAD.Ribbon.Util.AddButton(dict, "SMNewViewButton", new RoutedEventHandler(smNewViewButton_Click), panel);
                    if (btnNewView != null)
                        btnNewView.ToolTip = ResxResource.GetString("TT_SM_CP_NEW");
                }
                Button btnClose = Autodesk.AutoCAD.Ribbon.Util.AddButton(dict, "QVCloseButton", new RoutedEventHandler(QVCloseButton_Click), panel);
                if (btnClose != null)
                    btnClose.ToolTip = ResxResource.GetString("TT_SM_CP_CLOSE");
                return cpBorder;
            }
            return null;
        }

        /// <summary>
        /// Esc and Return both stop playback. Other keys are not passed on to the base handler.
        /// </summary>
        protected override void Control_KeyDown(Object sender, KeyEventArgs args)
        {
            // handle the keydown event of Esc and Return keys
            if (System.Windows.Input.Key.Escape == args.Key || System.Windows.Input.Key.Return == args.Key)
            {
                mStopPlayBack();
            }
        }

        /// <summary>
        /// The tooltip names the action the next click performs: Unpin while pinned, Pin otherwise.
        /// </summary>
        protected override void SetToolTipPinButton(bool bIsPinned)
        {
            if (bIsPinned)
            {
                mQVPinButton.ToolTip = ResxResource.GetString("TT_SM_CP_UNPIN");
            }
            else
            {
                mQVPinButton.ToolTip = ResxResource.GetString("TT_SM_CP_PIN");
            }
        }

        /// <summary>
        /// Each click flips mbPauseAllPlay and sends the new value. Starting from true, the first
        /// click sends false and the second sends true.
        /// </summary>
        private void smPlayButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Idle)
                return;

            mbPauseAllPlay = !mbPauseAllPlay;
            mAllPlayBack(mbPauseAllPlay);
        }

        private void smStopButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Idle)
                return;

            mStopPlayBack();
        }

        private void smLoopButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Idle)
                return;

            mLoopStatusChange();
        }

        /// <summary>
        /// When the panel is not pinned, a close command is queued before the new-view command so
        /// the panel does not stay open during view creation.
        /// </summary>
        private void smNewViewButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!Idle)
                return;

            Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null)
                return;
            if (!mIsPinned)
                doc.SendStringToExecute("NAVSMOTIONCLOSE" + '\n', false, true, true);
            String strCmd = "_NEWSHOT";
            Util.RunCommand(doc, strCmd, "", true, false, true);
        }

        /// <summary>
        /// Toggles the pinned state, updates the button, and stores it in the SHOWMOTIONPIN system
        /// variable as 1 or 0.
        /// </summary>
        private void QVPinButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mIsPinned = !mIsPinned;
            UpdatePinState(mIsPinned);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("SHOWMOTIONPIN", mIsPinned ? 1 : 0);
        }

        private void QVCloseButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            mShowMotionClose();
        }

        /// <summary>
        /// Runs only when GetPlayStatus returns true. It sets the panel play icon and then the
        /// hovered item's thumbnail buttons. After a stop or pause, it reloads the level 1 list so
        /// those items are rebuilt.
        /// </summary>
        public void UpdateQuickViewPlayStatus()
        {
            String strSeqName = null;
            String strShotName = null;
            SMManager.PlayMode playMode = default(SMManager.PlayMode);
            SMManager.PlayAction playAction = default(SMManager.PlayAction);
            bool bStopped = false;

            if (SMManager.GetPlayStatus(ref strSeqName, ref strShotName, ref playMode, ref playAction, ref bStopped))
            {
                ImageAligner ia = (ImageAligner)btnPlay.Content;
                System.Windows.Controls.Image qvImage = (System.Windows.Controls.Image)ia.Child;

                // In shot mode the panel button always shows Play. In sequence mode it shows Pause
                // only while playback is not stopped.
                if (playMode == SMManager.PlayMode.Shot)
                {
                    qvImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPlay.ico", System.UriKind.Relative));
                    btnPlay.ToolTip = ResxResource.GetString("TT_SM_CP_PLAY");
                }
                else
                {
                    if (bStopped)
                    {
                        qvImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPlay.ico", System.UriKind.Relative));
                        btnPlay.ToolTip = ResxResource.GetString("TT_SM_CP_PLAY");
                    }
                    else
                    {
                        qvImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPause.ico", System.UriKind.Relative));
                        btnPlay.ToolTip = ResxResource.GetString("TT_SM_CP_PAUSE");
                    }
                }

                // The buttons and images come from the template of the hovered list item. The
                // tooltips are new objects on each call and are assigned even when no left image
                // was found.
                Button ibLeftPlay = FindNameInListBoxDataTemplate<Button>("LeftButton");
                System.Windows.Controls.ToolTip t_ibLeftPlay = new System.Windows.Controls.ToolTip();
                System.Windows.Controls.Image lbiLeftPlayImage = FindNameInListBoxDataTemplate<System.Windows.Controls.Image>("LeftImage");

                Button ibRightPlay = FindNameInListBoxDataTemplate<Button>("RightButton");
                System.Windows.Controls.ToolTip t_ibRightPlay = new System.Windows.Controls.ToolTip();
                System.Windows.Controls.Image lbiRightPlayImage = FindNameInListBoxDataTemplate<System.Windows.Controls.Image>("RightImage");

                if (lbiLeftPlayImage != null)
                {
                    int nLevelIndex = -1;
                    int nListIndex = -1;
                    if (FindLevelIndex(mActiveLBI, ref nLevelIndex, ref nListIndex))
                    {
                        // The left thumbnail shows Pause only when the hovered item is the one now
                        // playing (a sequence at level 0, a shot at level 1) and playback is not
                        // stopped. Every other case shows Play. The right button always shows Go.
                        if (nLevelIndex == 0)
                        {
                            if (playMode == SMManager.PlayMode.Sequence && strSeqName == mActiveListBoxName)
                            {
                                if (bStopped)
                                {
                                    lbiLeftPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPlay.ico", System.UriKind.Relative));
                                    t_ibLeftPlay.Content = ResxResource.GetString("TT_SM_TN_PLAY");
                                    lbiRightPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMGo.ico", System.UriKind.Relative));
                                    t_ibRightPlay.Content = ResxResource.GetString("TT_SM_TN_GO");
                                }
                                else
                                {
                                    lbiLeftPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPause.ico", System.UriKind.Relative));
                                    t_ibLeftPlay.Content = ResxResource.GetString("TT_SM_TN_PAUSE");
                                    lbiRightPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMGo.ico", System.UriKind.Relative));
                                    t_ibRightPlay.Content = ResxResource.GetString("TT_SM_TN_GO");
                                }
                            }
                            else
                            {
                                lbiLeftPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPlay.ico", System.UriKind.Relative));
                                t_ibLeftPlay.Content = ResxResource.GetString("TT_SM_TN_PLAY");
                                lbiRightPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMGo.ico", System.UriKind.Relative));
                                t_ibRightPlay.Content = ResxResource.GetString("TT_SM_TN_GO");
                            }
                        }
                        else if (nLevelIndex == 1)
                        {
                            if (playMode == SMManager.PlayMode.Shot && strShotName == mActiveListBoxName)
                            {
                                if (bStopped)
                                {
                                    lbiLeftPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPlay.ico", System.UriKind.Relative));
                                    t_ibLeftPlay.Content = ResxResource.GetString("TT_SM_TN_PLAY");
                                    lbiRightPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMGo.ico", System.UriKind.Relative));
                                    t_ibRightPlay.Content = ResxResource.GetString("TT_SM_TN_GO");
                                }
                                else
                                {
                                    lbiLeftPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPause.ico", System.UriKind.Relative));
                                    t_ibLeftPlay.Content = ResxResource.GetString("TT_SM_TN_PAUSE");
                                    lbiRightPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMGo.ico", System.UriKind.Relative));
                                    t_ibRightPlay.Content = ResxResource.GetString("TT_SM_TN_GO");
                                }
                            }
                            else
                            {
                                lbiLeftPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMPlay.ico", System.UriKind.Relative));
                                t_ibLeftPlay.Content = ResxResource.GetString("TT_SM_TN_PLAY");
                                lbiRightPlayImage.Source = new BitmapImage(new Uri("../Resources/Images/SMGo.ico", System.UriKind.Relative));
                                t_ibRightPlay.Content = ResxResource.GetString("TT_SM_TN_GO");
                            }
                        }
                    }
                }
                ibLeftPlay.ToolTip = t_ibLeftPlay;
                ibRightPlay.ToolTip = t_ibRightPlay;

                // On Stop or Pause, if the level 1 list holds the current shot, new data is
                // fetched for level 1. The matched item's ImageWidth is copied to every new entry
                // so the rebuilt list keeps the current thumbnail width. Only the first match is
                // used.
                if (mLevelArray[1] != null)
                {
                    if (SMManager.PlayAction.Stop == playAction || SMManager.PlayAction.Pause == playAction)
                    {
                        foreach (QuickViewData item in this.mLevelArray[1].GetListBox().ItemsSource)
                        {
                            if (item.ImageName == strShotName)
                            {
                                List<QuickViewData> newItemsSource = mGetListBoxData(1, 0);
                                foreach (var s in newItemsSource)
                                {
                                    s.ImageWidth = item.ImageWidth;
                                }
                                mLevelArray[1].GetListBox().ItemsSource = newItemsSource;
                                break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True shows the loop image with an Unloop tooltip, and false shows the unloop image with
        /// a Loop tooltip, so the tooltip names the next action.
        /// </summary>
        public void UpdateLoopButtonStatus(bool bLoop)
        {
            ImageAligner ia = (ImageAligner)btnLoop.Content;
            System.Windows.Controls.Image qvImage = (System.Windows.Controls.Image)ia.Child;
            if (bLoop)
            {
                qvImage.Source = new BitmapImage(new Uri("../Resources/Images/SMLoop.png", System.UriKind.Relative));
                btnLoop.ToolTip = ResxResource.GetString("TT_SM_CP_UNLOOP");
            }
            else
            {
                qvImage.Source = new BitmapImage(new Uri("../Resources/Images/SMUnloop.png", System.UriKind.Relative));
                btnLoop.ToolTip = ResxResource.GetString("TT_SM_CP_LOOP");
            }
        }

        public System.Drawing.Image GetPlayMaskImage()
        {
            return mPlayMaskImage;
        }

        /// <summary>
        /// Lets the owner set the name that play status and double-click editing compare against,
        /// outside of mouse hover.
        /// </summary>
        public String ActiveListBoxName
        {
            set { mActiveListBoxName = value; }
            get { return mActiveListBoxName; }
        }

        public String ActiveCategoryName
        {
            set { mActiveCategoryName = value; }
            get { return mActiveCategoryName; }
        }

        /// <summary>
        /// Reads and writes the active index of the level 0 (category) list.
        /// </summary>
        public int NodeIndexArray
        {
            set { mLevelArray[0].ActiveIndex = value; }
            get { return mLevelArray[0].ActiveIndex; }
        }

        /// <summary>
        /// Setting this changes what the next Play click sends, because the click flips the stored
        /// value first.
        /// </summary>
        public bool PauseAllPlay
        {
            set { mbPauseAllPlay = value; }
            get { return mbPauseAllPlay; }
        }
    }
}
