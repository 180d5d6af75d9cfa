/*
 * Runs the interaction of the thumbnail levels. Hovers, clicks, keys and the wheel each resolve to
 * a ListBoxItem, and QuickViewDisplayChanged makes that item the new focus. Focusing a deeper item
 * opens its child level through the host data delegate, and focusing a shallower one removes the
 * levels below; both cases animate widths and left margins computed by GetImageBigSize and
 * GetLevelXMargin. Each level's margin comes from its parent's FinalMargin and ActiveIndex, so
 * parents are placed before children. Hovering near a level's edge animates its scroll offset; the
 * child level is emptied during the scroll and refilled when it stops.
 */
namespace Autodesk.AutoCAD.Windows
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Animation;
    using System.Windows.Media.Imaging;
    using System.Collections.Generic;
    using Autodesk.AutoCAD.Ribbon;
    using Autodesk.AutoCAD.Internal;
    using Autodesk.Internal.Windows;
    using Autodesk.AutoCAD.ApplicationServices.Core;

    /// <summary>
    /// Implementation of base class QuickViewControl.
    /// </summary>
    internal abstract partial class QuickViewControl : System.Windows.Controls.Control
    {
        /// <summary>
        /// Reloads the levels from the host delegate, re-centres them, or both. Levels are handled
        /// from 0 upward because each child's data request and margin depend on the ActiveIndex and
        /// FinalMargin its parent got just before.
        /// </summary>
        public void UpdateQuickViewUI(bool bUpdateData, bool bUpdateMargin)
        {
            if (IsEditMode)
                return;

            if (bUpdateMargin)
            {
                // Two connected displays are common. Window.Resized event handles too much irrelevant detection.
                InitScreenBounds();
                // The control panel is re-centred on the main window using the refreshed screen
                // span.
                mControlPanelHolder.Margin = new System.Windows.Thickness(GetControlPanelLeftEdge(), 0, 0, 0);
            }

            for (int i = 0; i < mnLevelTotal; i++)
            {
                if (bUpdateData)
                {
                    // Level 0 has no parent item, so it asks with -1.
                    int prevLevelitem = (i > 0) ? mLevelArray[i - 1].ActiveIndex : -1;
                    List<QuickViewData> r = null;
                    // When the delegate returns null for the parent's index, earlier indices are
                    // tried and the parent's ActiveIndex steps back with them. A parent at 3 whose
                    // data is gone retries with 2, then 1, and stops at the first non-null list or
                    // after index 0.
                    do
                    {
                        r = mGetListBoxData((int)i, prevLevelitem--);
                        if (r == null)
                        {
                            mLevelArray[i - 1].ActiveIndex = (mLevelArray[i - 1].ActiveIndex - 1);
                        }
                    } while (r == null && prevLevelitem >= 0);

                    double currentImageSize = 0;
                    // A lone level is always drawn at the focused size; otherwise only the active
                    // level is.
                    if (mnLevelTotal == 1)
                    {
                        currentImageSize = GetImageBigSize(true);
                    }
                    else
                    {
                        currentImageSize = GetImageBigSize(mLevelArray[i].Active);
                    }
                    if (r != null)
                    {
                        foreach (QuickViewData qvd in r)
                        {
                            qvd.ImageWidth = currentImageSize;
                        }
                    }

                    // On null the level keeps its previous items.
                    if (r != null)
                    {
                        mLevelArray[i].GetListBox().ItemsSource = r;
                    }
                }

                if (bUpdateMargin)
                {
                    // Margins are set directly here, without animation, and FinalMargin is stored
                    // for the child levels' calculation.
                    double margin = GetLevelXMargin(i);
                    mLevelArray[i].FinalMargin = margin;
                    mLevelArray[i].Margin = new System.Windows.Thickness(margin, 0, 0, 0);
                }
            }
        }

        /* We handle the events that belong to the template here (XAML) because we need to access the NameTextBox and eventArgs passed around. */
        private void ListBoxItem_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Controls.ListBoxItem lbiChild = sender as System.Windows.Controls.ListBoxItem;

            if (lbiChild != null)
            {
                QuickViewData qvd = lbiChild.DataContext as QuickViewData;
                // Containers are generated as items become visible, so an item marked Active gets
                // its highlight when its container appears. Its option grid is shown only while
                // nothing is focused yet or while it is the focused item itself.
                if (qvd != null && qvd.Active)
                {
                    /* mActiveLBI is only undefined when the default palette first 'loads' and no items are active. */
                    HighlightListBoxItem(lbiChild, mActiveLBI == null || mActiveLBI == lbiChild);

                    /* (mActiveLBI == null) means we are loading the default palette */
                    if (mActiveLBI != null)
                    {
                        QuickViewData activeData = mActiveLBI.DataContext as QuickViewData;
                        // While a level-0 item is focused, a newly loaded Active item becomes the
                        // focus through QuickViewDisplayChanged, which can open its child level.
                        if (activeData != null && activeData.Level == 0)
                        {
                            QuickViewDisplayChanged(lbiChild);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only records that a context menu was requested; nothing here clears the flag.
        /// </summary>
        protected virtual void ListBoxItem_MouseRightButtonUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            IsContextMenuVisible = true;
        }

        /* Fires the PerformTask() event. */
        protected virtual void RightIcon_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored until Idle, which also requires the editor to be ready.
            if (!Idle)
                return;

            int levelArray = -1;
            int index = -1;
            // The icon's own item is focused first, so FindLevelIndex below reads the clicked item
            // rather than the one hovered before.
            ActivateListBoxItem(GetLbiBorderFromIconButtons((System.Windows.Controls.Button)sender));


            if (FindLevelIndex(mActiveLBI, ref levelArray, ref index) && PerformTask != null)
            {
                PerformTaskEventArgs args = new PerformTaskEventArgs(TaskSource.RightIcon, levelArray, index);
                PerformTask(this, args);
            }
        }

        /// <summary>
        /// Same flow as RightIcon_Click, reporting TaskSource.LeftIcon.
        /// </summary>
        protected virtual void LeftIcon_Click(object sender, RoutedEventArgs e)
        {
            if (!Idle)
                return;

            int levelArray = -1;
            int index = -1;
            ActivateListBoxItem(GetLbiBorderFromIconButtons((System.Windows.Controls.Button)sender));

            if (FindLevelIndex(mActiveLBI, ref levelArray, ref index) && PerformTask != null)
            {
                PerformTaskEventArgs args = new PerformTaskEventArgs(TaskSource.LeftIcon, levelArray, index);
                PerformTask(this, args);
            }
        }

        /// <summary>
        /// The sender is the item's outer Border; the item is focused first and then reported to
        /// the host as a thumbnail task.
        /// </summary>
        protected virtual void Image_MouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (!Idle)
                return;

            int levelArray = -1;
            int index = -1;
            ActivateListBoxItem((System.Windows.Controls.Border)sender);

            if (FindLevelIndex(mActiveLBI, ref levelArray, ref index))
            {
                ActivatePreview(levelArray, index);
            }
        }

        /// <summary>
        /// Also used by the Return key, which passes the level's ActiveIndex directly.
        /// </summary>
        private void ActivatePreview(int level, int index)
        {
            if (PerformTask != null)
            {
                PerformTaskEventArgs args = new PerformTaskEventArgs(TaskSource.Thumbnail, level, index);
                PerformTask(this, args);
            }
        }

        /// <summary>
        /// Walks up the fixed data-template nesting: NameTextBox in a StackPanel, inside another
        /// StackPanel, inside the item Border, whose templated parent is the ContentPresenter of
        /// the ListBoxItem. Any other nesting gives null.
        /// </summary>
        private System.Windows.Controls.ListBoxItem GetLbiFromNameTextBox(NameTextBox ntb)
        {
            if (ntb == null)
            {
                return null;
            }
            System.Windows.Controls.ListBoxItem item = null;
            try
            {
                System.Windows.Controls.StackPanel mTextStackPanel = ntb.Parent as System.Windows.Controls.StackPanel;
                if (mTextStackPanel == null)
                {
                    return null;
                }
                System.Windows.Controls.StackPanel mListBoxItemStackPanel = mTextStackPanel.Parent as System.Windows.Controls.StackPanel;
                if (mListBoxItemStackPanel == null)
                {
                    return null;
                }
                System.Windows.Controls.Border mBorder = mListBoxItemStackPanel.Parent as System.Windows.Controls.Border;
                if (mBorder == null)
                {
                    return null;
                }
                System.Windows.Controls.ContentPresenter mContentPresenter = mBorder.TemplatedParent as System.Windows.Controls.ContentPresenter;
                if (mContentPresenter == null)
                {
                    return null;
                }
                item = mContentPresenter.TemplatedParent as System.Windows.Controls.ListBoxItem;
            }
            catch
            {
                return null;
            }
            return item;
        }

        /// <summary>
        /// Climbs from an option icon through two Grids, the options Border and a StackPanel to the
        /// item's outer Border, which is the form ActivateListBoxItem expects; null when the shape
        /// differs.
        /// </summary>
        private System.Windows.Controls.Border GetLbiBorderFromIconButtons(System.Windows.Controls.Button btn)
        {
            if (btn == null)
            {
                return null;
            }
            System.Windows.Controls.Border lbiBorder = null;
            try
            {
                System.Windows.Controls.Grid mGrid1 = btn.Parent as System.Windows.Controls.Grid;
                if (mGrid1 == null)
                {
                    return null;
                }
                System.Windows.Controls.Grid mGrid2 = mGrid1.Parent as System.Windows.Controls.Grid;
                if (mGrid2 == null)
                {
                    return null;
                }
                System.Windows.Controls.Border mOptionsBorder = mGrid2.Parent as System.Windows.Controls.Border;
                if (mOptionsBorder == null)
                {
                    return null;
                }
                System.Windows.Controls.StackPanel mStackPanel = mOptionsBorder.Parent as System.Windows.Controls.StackPanel;
                if (mStackPanel == null)
                {
                    return null;
                }
                lbiBorder = mStackPanel.Parent as System.Windows.Controls.Border;
            }
            catch
            {
                return null;
            }
            return lbiBorder;
        }

        /* For clicks on the Icons and the NameTextBox when we want the appropriate ListBoxItem to be activated client side. */
        protected void ActivateListBoxItem(System.Windows.Controls.Border bdr)
        {
            if (bdr == null)
            {
                return;
            }

            // The hard casts throw on an unexpected template shape, and the catch turns that into
            // no action.
            try
            {
                System.Windows.Controls.ContentPresenter activePres = (System.Windows.Controls.ContentPresenter)bdr.TemplatedParent;
                if (activePres == null)
                {
                    return;
                }
                System.Windows.Controls.ListBoxItem lbi = (System.Windows.Controls.ListBoxItem)activePres.TemplatedParent;
                // Focusing the already focused item again is skipped, so a click on its icon does
                // not leave edit mode.
                if (lbi == mActiveLBI)
                {
                    return;
                }
            }
            catch
            {
                return;
            }
            // Edit mode is cleared first because ListBoxItem_MouseEnter ignores input while
            // mIsEditMode is set; the null event args bypass its mouse-position check.
            mIsEditMode = false;
            ListBoxItem_MouseEnter((object)bdr, (System.Windows.Input.MouseEventArgs)null);
        }

        /// <summary>
        /// Restores the host Idle flag, then reports the rename. The owning item is found from the
        /// text box's place in the template, not from the current focus.
        /// </summary>
        protected virtual void NameTextBox_Renamed(object sender, RenamedEventArgs e)
        {
            Idle = true;
            System.Windows.Controls.ListBoxItem lbiChild = GetLbiFromNameTextBox((NameTextBox)sender);

            int levelArray = -1;
            int index = -1;

            if (FindLevelIndex(lbiChild, ref levelArray, ref index) && PerformTask != null)
            {
                RenameTaskEventArgs args = new RenameTaskEventArgs(TaskSource.TextLabel, levelArray, index, e.OldName, e.NewName);
                PerformTask(this, args);
            }
        }

        /// <summary>
        /// Double-clicking a name focuses its item, using the same template walk as
        /// GetLbiFromNameTextBox but stopping at the Border.
        /// </summary>
        private void NameTextBox_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            NameTextBox ntb = sender as NameTextBox;
            if (ntb == null)
                return;
            System.Windows.Controls.StackPanel spTexts = ntb.Parent as System.Windows.Controls.StackPanel;
            if (spTexts == null)
                return;
            System.Windows.Controls.StackPanel spMain = spTexts.Parent as System.Windows.Controls.StackPanel;
            if (spMain == null)
                return;
            System.Windows.Controls.Border bdr = spMain.Parent as System.Windows.Controls.Border;
            ActivateListBoxItem(bdr);
        }

        /* This method controls the scaling of images. */
        private double GetImageBigSize(bool bBig)
        {
            // The focused width is 64 + 8 per wheel step + 2 and the other widths are 32 + 4/3 per
            // step + 2: at step 0 that gives 66 and 34, and at the top step 24 it gives 258 and
            // 66.
            if (bBig)
            {
                return mnMinSize1 + mnMouseWheel * 8 + 1 + 1;
            }
            else
                return mnMinSize2 + mnMouseWheel * (4.0 / 3) + 1 + 1;
        }

        private System.Windows.Duration GetAnimationDuration()
        {
            // The animation time grows with the size gap at 1000/240 ms per pixel: (66 - 34) gives
            // about 133 ms at step 0, and (258 - 66) gives 800 ms at step 24.
            double time = (GetImageBigSize(true) - GetImageBigSize(false)) * (1000.0 / 240.0);
            return (System.Windows.Duration)System.TimeSpan.FromMilliseconds(time);
        }

        // IMPORTANT: NO ActiveIndexChanged Event Firing.
        private QuickViewLevel CreateChildLevel(System.Windows.Controls.ListBoxItem lbi, int iLevel, int index)
        {
            // Builds the level below iLevel only when the item's data has children; its items come
            // from the delegate for depth iLevel + 1 and the parent index, at the small width. A
            // null result means there is no child level. CreateLevel must run before the caller
            // raises mnLevelTotal, because it takes that count as the new level's depth.
            QuickViewLevel newLevel = null;
            QuickViewData qv = (QuickViewData)lbi.DataContext;
            if (qv != null && qv.HasChild)
            {
                newLevel = CreateLevel();
                List<QuickViewData> qvList = mGetListBoxData((int)iLevel + 1, index);
                if (qvList == null)
                {
                    return null;
                }
                foreach (QuickViewData r in qvList)
                {
                    r.ImageWidth = GetImageBigSize(false);
                }
                newLevel.GetListBox().ItemsSource = qvList;
            }

            return newLevel;
        }

        private void ListBoxItem_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Treated as a fresh enter, so a mouse that rests during keyboard navigation and then
            // moves takes the focus back.
            ListBoxItem_MouseEnter(sender, e);
        }

        /// <summary>
        /// Turns a hover into focus. The Border's templated parents lead to the ListBoxItem, which
        /// QuickViewDisplayChanged makes current unless it already is. The scroll arrows are
        /// refreshed unless that focus change fails.
        /// </summary>
        protected virtual void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            /* A mouse that has not moved since keyboard navigation started does not change the selection. */
            if (e != null)
            {
                Point ptr = e.MouseDevice.GetPosition(this);
                ptr = this.PointToScreen(ptr);
                if (mKeyBoardNavigation == true && ptr == mLastMousePoint)
                {
                    return;
                }
                mKeyBoardNavigation = false;
                mLastMousePoint = ptr;
            }
            if (mIsEditMode || !Idle)
                return;

            System.Windows.Controls.Border mCurrentBorder = (System.Windows.Controls.Border)sender;
            if (mCurrentBorder != null)
            {
                System.Windows.Controls.ContentPresenter mContentPresenter = (System.Windows.Controls.ContentPresenter)mCurrentBorder.TemplatedParent;
                if (mContentPresenter != null)
                {
                    System.Windows.Controls.ListBoxItem lbi = (System.Windows.Controls.ListBoxItem)mContentPresenter.TemplatedParent;
                    if (mActiveLBI != lbi && !QuickViewDisplayChanged(lbi))
                    {
                        return;
                    }
                }
            }
            ShowScrollArrows();
        }

        /// <summary>
        /// Central focus change; it returns false only when the item has no valid level and index.
        /// Depending on whether the new level is deeper than, shallower than or the same as the
        /// previously active one, it opens a child level, removes deeper levels, or refills the
        /// child list, and then highlights the new item.
        /// </summary>
        private bool QuickViewDisplayChanged(System.Windows.Controls.ListBoxItem mouseEnterLBI)
        {
            bool bUpdated = false;
            int newLevel = -1;
            int newIndex = -1;
            if (FindLevelIndex(mouseEnterLBI, ref newLevel, ref newIndex))
            {
                bUpdated = true;
                // Find current active level:
                int prevLevel = -1;
                // Scans from depth 0 for the first active level. The loop variable starts at -1
                // and skips that value, and it ends as -1 when no level is active.
                for (; prevLevel < mnLevelTotal; prevLevel++)
                {
                    if (prevLevel != -1 && mLevelArray[prevLevel].Active == true)
                    {
                        break;
                    }
                }
                if (prevLevel == mnLevelTotal)
                {
                    prevLevel = -1;
                }

                // Activate the new level's active index:
                mLevelArray[newLevel].ActiveIndex = newIndex;
                mLevelArray[newLevel].Active = true;

                // Deactivate the previous level's active index:
                if (prevLevel >= 0 && prevLevel != newLevel)
                {
                    mLevelArray[prevLevel].Active = false;
                }

                // The old focus becomes mActiveParentLBI or is unhighlighted below.
                System.Windows.Controls.ListBoxItem mLastLBI = mActiveLBI;
                mActiveLBI = mouseEnterLBI;
                // During edge auto-scroll only the highlight follows the mouse; the host is not
                // told, and no levels are added or removed until scrolling stops.
                if (mAutoScrollOn)
                {
                    HighlightListBoxItem(mActiveLBI);
                    return bUpdated;
                }

                // Tell the host that our display has changed so that the client side changes can be straightened out, since we are not handling any data.
                if (DisplayChanged != null)
                {
                    DisplayChangedEventArgs args = new DisplayChangedEventArgs(prevLevel, newLevel);
                    DisplayChanged(this, args);
                }

                // Moving deeper: going from level 0 to a level-1 item with children creates level
                // 2, raises mnLevelTotal from 2 to 3, shrinks level 0 and grows level 1.
                if (newLevel > prevLevel)
                {
                    // 1) create a level
                    QuickViewLevel newQvLevel = CreateChildLevel(mouseEnterLBI, newLevel, newIndex);
                    if (newQvLevel != null)
                    {
                        mnLevelTotal++;
                        // The new level takes slot mnLevelTotal - 1, which equals the Level that
                        // CreateLevel gave it from the count before the increment.
                        mLevelArray[mnLevelTotal - 1] = newQvLevel;

                        // 2) link the new level to the array
                        mLevelArray[mnLevelTotal - 1].ActiveIndex = -1;

                        // 3) append it to the stack panel
                        mRootPanel.Children.Insert(0, newQvLevel);

                        // The margin is set without animation because the level has just appeared.
                        double margin = GetLevelXMargin(mnLevelTotal - 1);
                        mLevelArray[mnLevelTotal - 1].FinalMargin = margin;

                        newQvLevel.Margin = new Thickness(margin, 0, 0, 0);
                    }

                    // 4) for level 0,1 change the width and animate (the sizes are known values)
                    if (newLevel > 0)
                    {
                        // The previously active level animates to the small width and the new one
                        // to the focused width, each toward the margin for its new size.
                        mAnimationON = true;
                        Duration duration = GetAnimationDuration();
                        mLevelArray[prevLevel].BeginWidthAnimation(GetImageBigSize(false), duration);
                        mLevelArray[prevLevel].BeginMarginAnimation(GetLevelXMargin(prevLevel), duration);
                        mLevelArray[newLevel].BeginWidthAnimation(GetImageBigSize(true), duration);
                        mLevelArray[newLevel].BeginMarginAnimation(GetLevelXMargin(newLevel), duration);
                    }
                    // The old focus is the parent of the new level; it keeps its rollover border
                    // but loses its option grid.
                    mActiveParentLBI = mLastLBI;
                    UnHighlightListBoxItem(mLastLBI, false);

                    // The next child-margin calculation will ignore the parent's scroll offset.
                    mLevelChanged = true;
                }
                else if (newLevel < prevLevel)
                {
                    // 1) update the stackpanel, remove all layers below the new level
                    while (mnLevelTotal - 1 > newLevel + 1)
                    {
                        // Free resources:
                        mLevelArray[mnLevelTotal - 1].GetListBox().ItemsSource = null;
                        // Each removed level loses its items, its focus index, its panel entry and
                        // its slot. The loop keeps newLevel and one child, so with 4 levels and
                        // newLevel 0, levels 3 and 2 are dropped.
                        mLevelArray[mnLevelTotal - 1].ActiveIndex = -1;
                        mRootPanel.Children.Remove(mLevelArray[mnLevelTotal - 1]);
                        mLevelArray[mnLevelTotal - 1] = null;

                        mnLevelTotal--;
                    }
                    // The child level that remains has no focused item after the move up.
                    mLevelArray[mnLevelTotal - 1].ActiveIndex = -1;

                    // 2) animate to target level
                    mAnimationON = true;
                    // The new level grows and its child shrinks; the margins are the targets
                    // computed for those sizes.
                    Duration duration = GetAnimationDuration();
                    mLevelArray[newLevel].BeginWidthAnimation(GetImageBigSize(true), duration);
                    mLevelArray[newLevel].BeginMarginAnimation(GetLevelXMargin(newLevel), duration);
                    mLevelArray[newLevel + 1].BeginWidthAnimation(GetImageBigSize(false), duration);
                    mLevelArray[newLevel + 1].BeginMarginAnimation(GetLevelXMargin(newLevel + 1), duration);

                    // The former parent item loses its rollover border as well.
                    if (mActiveParentLBI != null)
                    {
                        UnHighlightListBoxItem(mActiveParentLBI, true);
                    }
                }
                else if (!mAnimationON)
                {
                    // On the same level with no animation running, the child level is refilled for
                    // the new item; otherwise the child keeps its items until
                    // ShowChildLevelForActiveLBI runs.
                    ShowChildLevelForActiveLBI();
                }
                HighlightListBoxItem(mActiveLBI);
            }

            return bUpdated;
        }

        /// <summary>
        /// Without Ctrl the wheel moves the focus one item along the level under the mouse. With
        /// Ctrl it changes the zoom step within 0 to 24 and animates every level over 400 ms to its
        /// new width and margin.
        /// </summary>
        protected void QuickViewLevel_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            QuickViewLevel sourceLevel = sender as QuickViewLevel;
            if (sourceLevel.Level < 0 || mnLevelTotal <= sourceLevel.Level)
            {
                return;
            }

            if (IsCtrlKeyPressed() == false)
            {
                // Marks the change as keyboard navigation, so a mouse left in place does not take
                // the focus back on its next move event.
                mKeyBoardNavigation = true;
                if (e.Delta > 0)
                {
                    ScrollLeft(sourceLevel.Level);
                }
                else
                {
                    ScrollRight(sourceLevel.Level);
                }
                return;
            }

            if (e.Delta > 0)
            {
                if (mnMouseWheel >= 24)
                    return;
                mnMouseWheel++;
            }
            else if (e.Delta < 0)
            {
                if (mnMouseWheel <= 0)
                    return;
                mnMouseWheel--;
            }
            Duration duration = System.TimeSpan.FromMilliseconds(400);
            for (int i = 0; i < mnLevelTotal; i++)
            {
                mAnimationON = true;
                double imageWidth = 0;
                // The level under the mouse gets the focused size and every other level the small
                // size.
                if (i != sourceLevel.Level)
                {
                    imageWidth = GetImageBigSize(false);
                }
                else
                {
                    imageWidth = GetImageBigSize(true);
                }
                mLevelArray[i].BeginWidthAnimation(imageWidth, duration);

                double margin = GetLevelXMargin(i);
                mLevelArray[i].BeginMarginAnimation(margin, duration);
            }
        }

        /// <summary>
        /// Looks up a named part in the default level's ListBox control template.
        /// </summary>
        protected TypeofName FindNameInListBoxControlTemplate<TypeofName>(string name)
        {
            return (TypeofName)mDefaultLevel.GetListBox().Template.FindName(name, mDefaultLevel.GetListBox());
        }

        protected TypeofName FindNameInListBoxDataTemplate<TypeofName>(string name)
        {
            return FindNameInListBoxDataTemplate<TypeofName>(name, mActiveLBI);
        }

        /// <summary>
        /// An item's named parts live in its data template, so the lookup goes through the
        /// ContentPresenter found under the item. A null item, a null name, or an item whose
        /// template is not applied yet gives the default value.
        /// </summary>
        protected TypeofName FindNameInListBoxDataTemplate<TypeofName>(string name, System.Windows.Controls.ListBoxItem lbi)
        {
            if (name == null || lbi == null)
            {
                return default(TypeofName);
            }
            System.Windows.Controls.ContentPresenter mChildContentPresenter = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<System.Windows.Controls.ContentPresenter>(lbi);
            if (mChildContentPresenter != null)
            {
                DataTemplate dt = mChildContentPresenter.ContentTemplate;
                if (dt != null)
                {
                    return (TypeofName)dt.FindName(name, mChildContentPresenter);
                }
            }
            return default(TypeofName);
        }

        /// <summary>
        /// Walks from Border to StackPanel, outer Border, ContentPresenter and ListBoxItem; an
        /// unexpected element type ends the walk with null.
        /// </summary>
        protected System.Windows.Controls.ListBoxItem GetListBoxItemFromImageBorder(object sender)
        {
            System.Windows.Controls.ListBoxItem lbi = null;
            try
            {
                System.Windows.Controls.Border bdr = (Border)sender;
                if (bdr != null)
                {
                    System.Windows.Controls.StackPanel sp = (StackPanel)bdr.Parent;
                    if (sp != null)
                    {
                        Border bdrOuter = (Border)sp.Parent;
                        if (bdrOuter != null)
                        {
                            ContentPresenter cp = (ContentPresenter)bdrOuter.TemplatedParent;
                            if (cp != null)
                            {
                                lbi = (ListBoxItem)cp.TemplatedParent;
                            }
                        }
                    }
                }
            }
            catch (InvalidCastException)
            {
            }
            return lbi;
        }

        /// <summary>
        /// Width of a level's first item container, or 0 when none has been generated; it stands
        /// for the width of every item in the level.
        /// </summary>
        private double GetListBoxItemWidth(System.Windows.Controls.ListBox lb)
        {
            if (lb != null && lb.ItemContainerGenerator != null)
            {
                // Get the first container to determine the correct width.
                System.Windows.Controls.ListBoxItem itm = (System.Windows.Controls.ListBoxItem)lb.ItemContainerGenerator.ContainerFromIndex(0);

                if (itm != null)
                {
                    return itm.ActualWidth;
                }
            }
            return 0;
        }

        /// <summary>
        /// Caches the hovered level, its ListBox, ScrollViewer and arrow buttons for the move
        /// handler; ignored while not Idle.
        /// </summary>
        private void QuickViewLevel_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!Idle)
                return;

            mScrollLevel = sender as QuickViewLevel;
            if (mScrollLevel != null)
            {
                miScrollLevel = mScrollLevel.Level;
                mScrollListBox = mLevelArray[miScrollLevel].GetListBox();
                if (mScrollListBox != null)
                {
                    mScrollScrollViewer = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(mScrollListBox);
                }
            }
            mScrollLeftButton = GetArrow(mScrollLevel, "LeftScrollArrow");
            mScrollRightButton = GetArrow(mScrollLevel, "RightScrollArrow");
        }

        /// <summary>
        /// Auto-scrolls a level while the mouse is within half an item's width of either edge. At
        /// the left edge with an offset of 256 pixels, scrolling back to 0 gets 256 × 3.90625 =
        /// 1000 ms. The right edge scrolls to ScrollableWidth the same way, and the middle stops
        /// scrolling.
        /// </summary>
        private void QuickViewLevel_MouseMove(object sender, MouseEventArgs e)
        {
            // When the cache is incomplete it is rebuilt once from this event; if it is still
            // incomplete, the move is ignored.
            if (mScrollLevel == null || mScrollListBox == null || mScrollScrollViewer == null || mScrollLeftButton == null || mScrollRightButton == null || miScrollLevel == -1)
            {
                QuickViewLevel_MouseEnter(sender, e);
                if (mScrollLevel == null || mScrollListBox == null || mScrollScrollViewer == null || mScrollLeftButton == null || mScrollRightButton == null || miScrollLevel == -1)
                {
                    return;
                }
            }

            // Get the scrollable area width
            double scrollWidth = GetListBoxItemWidth(mScrollListBox) / 2.0;

            // Get the event point
            Point p = e.GetPosition(mScrollLevel);

            if (p.X < scrollWidth)
            {
                if (mScrollScrollViewer.HorizontalOffset != 0)
                {
                    // StartAutoScrolling ignores calls while a scroll runs, so the target and
                    // duration chosen on reaching the edge hold until scrolling stops.
                    double time = mScrollScrollViewer.HorizontalOffset * mMilliSecondsPerPixel;
                    StartAutoScrolling(0, System.TimeSpan.FromMilliseconds(time));
                }
                else
                {
                    StopAutoScrolling();
                }
            }
            else if (p.X > mScrollLevel.ActualWidth - scrollWidth)
            {
                if (mScrollScrollViewer.HorizontalOffset < mScrollScrollViewer.ScrollableWidth)
                {
                    double time = (mScrollScrollViewer.ScrollableWidth - mScrollScrollViewer.HorizontalOffset) * mMilliSecondsPerPixel;
                    StartAutoScrolling(mScrollScrollViewer.ScrollableWidth, System.TimeSpan.FromMilliseconds(time));
                }
                else
                {
                    StopAutoScrolling();
                }
            }
            else
            {
                StopAutoScrolling();
            }
            ShowScrollArrows();
        }

        /// <summary>
        /// Clears mAnimationON, then refills the child level of the focused item; nothing more
        /// happens when no item is focused.
        /// </summary>
        public void ShowChildLevelForActiveLBI()
        {
            mAnimationON = false;

            int fromLevel = -1;
            int fromIndex = -1;
            if (!FindLevelIndex(mActiveLBI, ref fromLevel, ref fromIndex))
            {
                return;
            }

            ShowChildLevel(fromLevel, fromIndex);
        }

        /// <summary>
        /// Reuses an existing child slot by replacing its items and margin; otherwise creates the
        /// child level and appends it. Null data from the delegate leaves the existing child as it
        /// was.
        /// </summary>
        private void ShowChildLevel(int iLevel, int index)
        {
            if (mLevelArray[iLevel + 1] != null && mLevelArray[iLevel + 1].GetListBox() != null)
            {
                List<QuickViewData> alData = mGetListBoxData((int)iLevel + 1, index);
                if (alData == null)
                {
                    return;
                }
                foreach (QuickViewData r in alData)
                {
                    r.ImageWidth = GetImageBigSize(false);
                }
                mLevelArray[iLevel + 1].GetListBox().ItemsSource = alData;

                double margin = GetLevelXMargin(iLevel + 1);
                mLevelArray[iLevel + 1].FinalMargin = margin;
                mLevelArray[iLevel + 1].Margin = new System.Windows.Thickness(margin, 0, 0, 0);
                return;
            }
            else
            {
                // The new level is built from mActiveLBI, so index must belong to that item.
                QuickViewLevel qvLevel = CreateChildLevel(mActiveLBI, iLevel, index);
                if (qvLevel != null)
                {
                    mnLevelTotal++;
                    mLevelArray[mnLevelTotal - 1] = qvLevel;
                    // Initialise the ActiveIndex:
                    mLevelArray[mnLevelTotal - 1].ActiveIndex = -1;
                    // Append it to the stack panel:
                    mRootPanel.Children.Insert(0, qvLevel);
                    double margin = GetLevelXMargin(mnLevelTotal - 1);
                    mLevelArray[mnLevelTotal - 1].FinalMargin = margin;
                    qvLevel.Margin = new System.Windows.Thickness(margin, 0, 0, 0);
                }
            }
            return;
        }

        /// <summary>
        /// Empties the child level but keeps it in mLevelArray, so ShowChildLevel later refills the
        /// same slot.
        /// </summary>
        private void HideChildLevel(int iLevel)
        {
            if (mLevelArray[iLevel + 1] != null && mLevelArray[iLevel + 1].GetListBox() != null)
            {
                mLevelArray[iLevel + 1].GetListBox().ItemsSource = null;
            }
        }

        private void QuickViewLevel_MouseLeave(object sender, MouseEventArgs e)
        {
            // StopAutoScrolling reads mScrollLevel, so it must run before the cache is cleared.
            HideScrollArrows();
            StopAutoScrolling();

            // Clear the variables we initialized at "MouseEnter" event
            mScrollLevel = null;
            mScrollListBox = null;
            mScrollScrollViewer = null;
            miScrollLevel = -1;
            mScrollLeftButton = null;
            mScrollRightButton = null;
        }

        private void StopAutoScrolling()
        {
            if (!mAutoScrollOn)
                return;

            // Freezes the scroll where it is. The animated value is read, the animation is removed
            // (which would otherwise return ScrollOffset to its base value), and the read value is
            // written back; the child level is then refilled.
            double currentPosition = mScrollLevel.ScrollOffset;
            mScrollLevel.BeginAnimation(QuickViewLevel.mScrollOffsetProperty, null);
            mScrollLevel.ScrollOffset = currentPosition;
            mAutoScrollOn = false;

            ShowChildLevelForActiveLBI();
        }

        private void StartAutoScrolling(double scrollTo, Duration duration)
        {
            if (mAutoScrollOn)
                return;

            Autodesk.AutoCAD.Ribbon.Util.CIPScrollModeLog("AUTO SCROLL");
            // During the scroll, focus changes only move the highlight, so this level's child is
            // emptied until StopAutoScrolling refills it.
            HideChildLevel(miScrollLevel);

            System.Windows.Media.Animation.DoubleAnimation scrollAnimation = new System.Windows.Media.Animation.DoubleAnimation();
            scrollAnimation.To = scrollTo;
            scrollAnimation.Duration = duration;
            mScrollLevel.BeginAnimation(QuickViewLevel.mScrollOffsetProperty, scrollAnimation);
            mAutoScrollOn = true;
        }

        /// <summary>
        /// The left arrow shows once the level is scrolled away from its start and the right arrow
        /// while more remains; Hidden keeps their layout space.
        /// </summary>
        private void ShowScrollArrows()
        {
            if (mScrollScrollViewer != null && mScrollLeftButton != null && mScrollRightButton != null)
            {
                if (mScrollScrollViewer.HorizontalOffset > 0)
                {
                    mScrollLeftButton.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    mScrollLeftButton.Visibility = System.Windows.Visibility.Hidden;
                }

                if (mScrollScrollViewer.HorizontalOffset < mScrollScrollViewer.ScrollableWidth)
                {
                    mScrollRightButton.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    mScrollRightButton.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private void HideScrollArrows()
        {
            if (mScrollLeftButton != null && mScrollRightButton != null)
            {
                mScrollLeftButton.Visibility = System.Windows.Visibility.Hidden;
                mScrollRightButton.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        /// <summary>
        /// Returns the first Button child of the level with the given name, as created by
        /// CreateLevel, or null.
        /// </summary>
        private System.Windows.Controls.Button GetArrow(QuickViewLevel qvLevel, string arrowName)
        {
            System.Collections.IEnumerator chEnum = qvLevel.Children.GetEnumerator();
            do
            {
                chEnum.MoveNext();
                System.Windows.Controls.Button currentScrollButton = chEnum.Current as System.Windows.Controls.Button;
                if (currentScrollButton != null)
                {
                    if (currentScrollButton.Name == arrowName)
                    {
                        return currentScrollButton;
                    }
                }
            } while (chEnum.Current != null);
            return null;
        }

        /// <summary>
        /// Centres the control panel 10 pixels right of the main window's middle, in coordinates
        /// measured from the leftmost screen edge, then keeps it on the screens. For a window at X
        /// 100 that is 1200 wide, mXScreenLeft 0 and a panel 300 wide: 100 + 600 + 10 = 710, so the
        /// left edge is 560.
        /// </summary>
        private double GetControlPanelLeftEdge()
        {
            Window mainWindow = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow;
            double left = mainWindow.DeviceIndependentLocation.X - mXScreenLeft + (mainWindow.DeviceIndependentSize.Width / 2) + 10;
            double right = left + (mControlPanelHolder.ActualWidth) / 2;
            double newLeft = left - (mControlPanelHolder.ActualWidth) / 2;

            if (right >= (mXScreenRight - mXScreenLeft))
            {
                newLeft = (mXScreenRight - mXScreenLeft - mControlPanelHolder.ActualWidth);
            }
            if (newLeft <= 0)
            {
                newLeft = 0;
            }
            return newLeft;
        }

        /// <summary>
        /// Left margin for a level, centred under its parent and kept within the screens' span. A
        /// level's width is count × (box + 8) + (count + 1) × 8, so 3 items of 66 give 222 + 32 =
        /// 254, and the level starts 127 left of the centre point. It moves left if it would pass
        /// the right edge and is clamped at 0.
        /// </summary>
        private double GetLevelXMargin(int iLevel)
        {
            bool active = false;
            double parentX = 0; // Parent LBI X position (not that of the panel holding the LBIs)
            double boxWidth = 0;
            double mScrollOffset = 0;

            // 1) Calculate parent X
            // 2) Calculate the size
            Window mainWindow = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow;
            // With a single level, or for the active level, the focused box size applies.
            if (mnLevelTotal == 1 || mLevelArray[iLevel].Active)
            {
                active = true;
            }
            if (iLevel == 0)
            {
                // Level 0 is centred 10 pixels right of the main window's middle, the same point
                // the control panel uses.
                parentX = mainWindow.DeviceIndependentLocation.X - mXScreenLeft + (mainWindow.DeviceIndependentSize.Width / 2) + 10;
                boxWidth = GetImageBigSize(active);
            }
            else if (iLevel >= 1)
            {
                boxWidth = GetImageBigSize(active);
                double itemWidth = 0;
                // An active child means its parent is not active and is drawn small.
                if (active == true)
                {
                    itemWidth = GetImageBigSize(false);
                }
                else
                {
                    // The parent's scroll offset counts only when the parent is the active level
                    // and no level change is pending; the flag is cleared on the first pass.
                    if (mLevelArray[iLevel - 1].Active == true && mLevelChanged == false)
                    {
                        System.Windows.Controls.ListBox lb = mLevelArray[iLevel - 1].GetListBox();
                        ScrollViewer sv = null;
                        if (lb != null)
                        {
                            sv = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(lb);
                        }
                        if (sv != null)
                        {
                            mScrollOffset = sv.HorizontalOffset;
                        }
                    }
                    mLevelChanged = false;
                    itemWidth = GetImageBigSize(mLevelArray[iLevel - 1].Active);
                }
                // Parent centre: the parent's FinalMargin plus the centre of its focused item with
                // 8-pixel gaps, minus its scroll. For FinalMargin 100, ActiveIndex 1, an item
                // width of 34 and no scroll: 100 + 1.5 × 42 + 2 × 8 = 179.
                parentX = mLevelArray[iLevel - 1].FinalMargin + ((mLevelArray[iLevel - 1].ActiveIndex + 0.5) * (itemWidth + mnMargin)) + ((mLevelArray[iLevel - 1].ActiveIndex + 1) * mnMargin) - mScrollOffset;
            }
            // The item count comes from the level's ListBox, so its ItemsSource must be set before
            // the margin is computed.
            int count = mLevelArray[iLevel].GetListBox().Items.Count;
            double levelWidth = (count * (boxWidth + mnMargin)) + ((count + 1) * mnMargin);

            double right = parentX + levelWidth / 2;
            double newLeft = parentX - levelWidth / 2;

            if (right >= (mXScreenRight - mXScreenLeft))
            {
                newLeft = (mXScreenRight - mXScreenLeft - levelWidth);
            }
            if (newLeft <= 0)
            {
                newLeft = 0;
            }
            return newLeft;
        }

        /// <summary>
        /// Runs once: adds the control panel holder and panel to the root panel, then places the
        /// default level in slot 0 with the index found in the constructor and sets its margin.
        /// </summary>
        private void QuickViewCtrl_Loaded(object sender, RoutedEventArgs e)
        {
            if (mControlLoaded == true)
                return;
            mControlLoaded = true;
            mRootPanel = Template.FindName("RootPanel", this) as System.Windows.Controls.StackPanel;

            AddControlPanelHolder();
            AddControlPanel();

            mDefaultLevel = Template.FindName("DefaultLevel", this) as QuickViewLevel;
            mDefaultLevel.ActiveIndexChanged += new QuickViewLevel.ActiveIndexChangedEventHandler(QuickViewLevel_ActiveIndexChanged);

            // For the default level, provides a link to the information the UI is showing.
            mLevelArray[0] = mDefaultLevel;
            mLevelArray[0].ActiveIndex = mDefaultLevelIndex;
            // Level 0 is placed from the main window's position and uses the focused size because
            // it is the only level.
            double margin = GetLevelXMargin(0);
            mLevelArray[0].FinalMargin = margin;
            mDefaultLevel.Margin = new System.Windows.Thickness(margin, 0, 0, 0);
        }

        /// <summary>
        /// Keeps the highlight on the level's ActiveIndex: the old item is fully unhighlighted and
        /// the new one highlighted. Indices below 0 and items without a generated container are
        /// skipped.
        /// </summary>
        private void QuickViewLevel_ActiveIndexChanged(object sender, QuickViewLevel.ActiveIndexChangedArgs e)
        {
            QuickViewLevel sourceLevel = sender as QuickViewLevel;
            if (sourceLevel != null)
            {
                int lastActiveIndex = e.Old;
                if (lastActiveIndex >= 0)
                {
                    System.Windows.Controls.ListBoxItem lastLBI = (System.Windows.Controls.ListBoxItem)sourceLevel.GetListBox().ItemContainerGenerator.ContainerFromIndex(lastActiveIndex);
                    UnHighlightListBoxItem(lastLBI, true);
                }
                int newIndex = e.New;
                if (newIndex >= 0)
                {
                    System.Windows.Controls.ListBoxItem newLBI = (System.Windows.Controls.ListBoxItem)sourceLevel.GetListBox().ItemContainerGenerator.ContainerFromIndex(newIndex);
                    HighlightListBoxItem(newLBI);
                }
            }
        }

        /// <summary>
        /// Child levels later inserted at index 0 of the root panel leave this holder last.
        /// </summary>
        private void AddControlPanelHolder()
        {
            mControlPanelHolder = (System.Windows.Controls.StackPanel)FindResource("ControlPanelHolder");
            mControlPanelHolder.Loaded += new RoutedEventHandler(ControlPanelHolder_Loaded);
            if (mRootPanel != null && mControlPanelHolder != null)
            {
                mRootPanel.Children.Add(mControlPanelHolder);
            }
        }

        /// <summary>
        /// The margin is set on Loaded because the panel's ActualWidth, used for centring, is 0
        /// before layout.
        /// </summary>
        private void ControlPanelHolder_Loaded(object sender, RoutedEventArgs e)
        {
            mControlPanelHolder.Margin = new Thickness(GetControlPanelLeftEdge(), mnMargin / 2, 0, 0);
        }

        private void AddControlPanel()
        {
            System.Windows.UIElement controlPanel = GetControlPanel();
            if (mControlPanelHolder != null && controlPanel != null)
            {
                mControlPanelHolder.Children.Add(controlPanel);
            }
        }

        /// <summary>
        /// Reads depth and index from the item's QuickViewData. It returns false for a null item,
        /// for negative values, or for a DataContext of another type, where the null cast makes the
        /// property read throw into the catch. The ref values may already be overwritten when false
        /// is returned.
        /// </summary>
        protected bool FindLevelIndex(System.Windows.Controls.ListBoxItem lbi, ref int iLevel, ref int index)
        {
            if (lbi == null || lbi.DataContext == null)
            {
                return false;
            }
            try
            {
                QuickViewData qv = lbi.DataContext as QuickViewData;
                iLevel = qv.Level;
                index = qv.Index;
                if (iLevel < 0 || index < 0)
                {
                    return false;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Builds an empty level whose Level is mnLevelTotal, the next free slot. Its children are
        /// the ListBox and the two arrow buttons whose names GetArrow looks for.
        /// </summary>
        private QuickViewLevel CreateLevel()
        {
            QuickViewLevel newLevel = new QuickViewLevel();
            newLevel.Level = mnLevelTotal;
            newLevel.Style = (Style)this.FindResource("QuickViewLevelStyle");
            newLevel.ActiveIndexChanged += new QuickViewLevel.ActiveIndexChangedEventHandler(QuickViewLevel_ActiveIndexChanged);

            // Create ListBox
            System.Windows.Controls.ListBox listBox = new System.Windows.Controls.ListBox();

            listBox.Style = (Style)this.FindResource("ListBoxStyle1");
            listBox.ItemContainerStyle = (Style)this.FindResource("ListBoxItemStyle1");
            listBox.ItemsPanel = (ItemsPanelTemplate)this.FindResource("ItemsPanelTemplate1");
            newLevel.Children.Add(listBox);

            // Create LeftScrollArrow
            System.Windows.Controls.Button leftScrollArrow = new System.Windows.Controls.Button();
            leftScrollArrow.Name = "LeftScrollArrow";
            leftScrollArrow.Style = (Style)this.FindResource("LeftArrowButton");
            newLevel.Children.Add(leftScrollArrow);

            // Create RightScrollArrow
            System.Windows.Controls.Button rightScrollArrow = new System.Windows.Controls.Button();
            rightScrollArrow.Name = "RightScrollArrow";
            rightScrollArrow.Style = (Style)this.FindResource("RightArrowButton");
            newLevel.Children.Add(rightScrollArrow);

            return newLevel;
        }

        /// <summary>
        /// Keys act on the focused level. Up goes to item 0 of the next deeper level if that level
        /// exists, Down goes to the parent's focused item, Left and Right step with wrap-around,
        /// and Return sends a thumbnail task and then focuses the same item again.
        /// </summary>
        private void QuickViewLevel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (!Idle)
                return;
            if (IsEditMode)
                return;

            if (e.Key != Key.Up
                && e.Key != Key.Down
                && e.Key != Key.Left
                && e.Key != Key.Right
                && e.Key != Key.Return
                )
            {
                return;
            }
            // Set before any move, so highlighting takes keyboard focus and a still mouse cannot
            // take it back.
            mKeyBoardNavigation = true;

            QuickViewLevel sourceLevel = sender as QuickViewLevel;

            if (sourceLevel.Level >= 0)
            {
                if (e.Key == Key.Up)
                {
                    MoveToLevelItem(sourceLevel.Level + 1, 0);
                }
                else if (e.Key == Key.Down)
                {
                    if (sourceLevel.Level > 0)
                    {
                        // Going down returns to the item that opened the current level.
                        int prevActiveIndex = mLevelArray[sourceLevel.Level - 1].ActiveIndex;
                        MoveToLevelItem(sourceLevel.Level - 1, prevActiveIndex);
                    }
                }
                else if (e.Key == Key.Left)
                {
                    ScrollLeft(sourceLevel.Level);
                }
                else if (e.Key == Key.Right)
                {
                    ScrollRight(sourceLevel.Level);
                }
                else if (e.Key == Key.Return)
                {
                    ActivatePreview(sourceLevel.Level, sourceLevel.ActiveIndex);
                    // With no level change, focusing the same item again refills its child level.
                    MoveToLevelItem(sourceLevel.Level, sourceLevel.ActiveIndex);
                }
            }
        }

        /// <summary>
        /// Steps right and wraps to 0 after the last item: with 5 items, index 4 becomes -1 and
        /// then 0. An unfocused level at -1 goes to 0.
        /// </summary>
        private void ScrollRight(int currentLevel)
        {
            int newActiveIndex = mLevelArray[currentLevel].ActiveIndex;
            if (newActiveIndex == mLevelArray[currentLevel].GetListBox().Items.Count - 1)
            {
                newActiveIndex = -1;
            }
            MoveToLevelItem(currentLevel, newActiveIndex + 1);
        }

        /// <summary>
        /// Steps left and wraps to the last item: index 0 or -1 becomes 5 in a list of 5 and then
        /// 4. An empty list does not move.
        /// </summary>
        private void ScrollLeft(int currentLevel)
        {
            int newActiveIndex = mLevelArray[currentLevel].ActiveIndex;
            if (newActiveIndex <= 0)
            {
                newActiveIndex = mLevelArray[currentLevel].GetListBox().Items.Count;
            }
            if (newActiveIndex > 0)
            {
                MoveToLevelItem(currentLevel, newActiveIndex - 1);
            }
        }

        /// <summary>
        /// Focuses the item at index in an existing level; a missing container gives null, which
        /// QuickViewDisplayChanged rejects.
        /// </summary>
        private void MoveToLevelItem(int level, int index)
        {
            if (level < mnLevelTotal)
            {
                QuickViewLevel qvLevel = mLevelArray[level];
                if (qvLevel != null)
                {
                    System.Windows.Controls.ListBoxItem listItm = (System.Windows.Controls.ListBoxItem)qvLevel.GetListBox().ItemContainerGenerator.ContainerFromIndex(index);
                    QuickViewDisplayChanged(listItm);
                }
            }
        }

        /// <summary>
        /// Applies the rollover brushes from the resources to the item's outer border and shows or
        /// hides its option icons.
        /// </summary>
        protected void HighlightListBoxItem(System.Windows.Controls.ListBoxItem lbi, bool visibleGrid = true)
        {
            if (lbi != null)
            {
                // Keyboard focus follows the highlight only during keyboard navigation, so mouse
                // hover does not move focus.
                if (this.mKeyBoardNavigation)
                {
                    lbi.Focus();
                }
                System.Windows.Controls.Border mOuterBorder = FindNameInListBoxDataTemplate<Border>("mOuterBorder", lbi);
                if (mOuterBorder != null)
                {
                    mOuterBorder.Background = (LinearGradientBrush)FindResource("QuickViewThumbBorderBackgroundRollover");
                    mOuterBorder.BorderBrush = (SolidColorBrush)FindResource("QuickViewThumbBorderBorderBrushRollover");
                }

                System.Windows.Controls.Grid mOptionsGrid = FindNameInListBoxDataTemplate<Grid>("OptionsGrid", lbi);
                if (mOptionsGrid != null)
                {
                    mOptionsGrid.Visibility = visibleGrid ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
                }
            }
        }

        /// <summary>
        /// With unhighlightBorder false the rollover border stays and only the options hide, which
        /// marks the parent of an open level.
        /// </summary>
        protected void UnHighlightListBoxItem(System.Windows.Controls.ListBoxItem lbi, bool unhighlightBorder)
        {
            if (lbi != null)
            {
                if (unhighlightBorder)
                {
                    System.Windows.Controls.Border mOuterBorder = FindNameInListBoxDataTemplate<Border>("mOuterBorder", lbi);
                    if (mOuterBorder != null)
                    {
                        mOuterBorder.Background = (SolidColorBrush)FindResource("QuickViewThumbBorderBackgroundBrushIdle");
                        mOuterBorder.BorderBrush = (SolidColorBrush)FindResource("QuickViewThumbBorderBorderBrushIdle");
                    }
                }

                System.Windows.Controls.Grid mOptionsGrid = FindNameInListBoxDataTemplate<Grid>("OptionsGrid", lbi);
                if (mOptionsGrid != null)
                {
                    mOptionsGrid.Visibility = System.Windows.Visibility.Hidden;
                }
            }
        }

        private bool IsCtrlKeyPressed()
        {
            bool bCtrl = false;
            if ((Keyboard.GetKeyStates(Key.LeftCtrl) & KeyStates.Down) > 0 || (Keyboard.GetKeyStates(Key.RightCtrl) & KeyStates.Down) > 0)
            {
                bCtrl = true;
            }
            return bCtrl;
        }

        protected virtual void Control_KeyDown(object sender, System.Windows.Input.KeyEventArgs args)
        {
        }

        /// <summary>
        /// Entering ReadWrite sets edit mode, which stops hover, key and refresh handling. It also
        /// stretches the text box to the item's width minus its own left and right margins: a width
        /// of 74 with margins of 4 and 4 gives 66. Read clears edit mode and sets Width to NaN,
        /// which returns the box to automatic sizing.
        /// </summary>
        private void NameTextBox_EditStateChanged(object sender, EditStateChangedEventArgs e)
        {
            NameTextBox ntb = sender as NameTextBox;
            if (ntb == null)
                return;

            System.Windows.Controls.StackPanel spTop = ntb.Parent as System.Windows.Controls.StackPanel;
            Thickness margin = ntb.Margin;
            double totalXMargin = margin.Left + ntb.Margin.Right;
            if (spTop != null)
            {
                System.Windows.Controls.StackPanel spParent = spTop.Parent as System.Windows.Controls.StackPanel;
                if (spParent != null)
                {
                    if (e.State == EditState.Read)
                    {
                        mIsEditMode = false;
                        ntb.Width = double.NaN;
                    }
                    else if (e.State == EditState.ReadWrite)
                    {
                        mIsEditMode = true;
                        ntb.Width = spParent.ActualWidth - totalXMargin;
                    }
                }
            }
        }

        /// <summary>
        /// During keyboard navigation, a scrolled level moves its child level so the child stays
        /// centred under the focused item. The deepest level and unknown senders are skipped, and
        /// any exception is swallowed.
        /// </summary>
        private void ScrollViewer_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            if (mKeyBoardNavigation == false)
                return;

            try
            {
                System.Windows.Controls.ListBox mTestListBox = sender as System.Windows.Controls.ListBox;
                if (mTestListBox == null)
                    return;

                int i = 0;
                for (; i < mnLevelTotal; i++)
                {
                    if (mLevelArray[i].GetListBox() == mTestListBox)
                    {
                        break;
                    }
                }
                // i equals mnLevelTotal when no level owns the ListBox, and mnLevelTotal - 1 when
                // the ListBox belongs to the deepest level, which has no child to move.
                if (i == mnLevelTotal - 1 || i == mnLevelTotal)
                {
                    return;
                }
                double margin = GetLevelXMargin(i + 1);

                mLevelArray[i + 1].FinalMargin = margin;
                mLevelArray[i + 1].Margin = new Thickness(margin, 0, 0, 0);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Switches the pin button image between the PinOn and PinOff icons; the button's content
        /// must be an ImageAligner that holds an Image.
        /// </summary>
        public void UpdatePinState(bool bPin)
        {
            ImageAligner img = (ImageAligner)mQVPinButton.Content;
            if (img == null)
                return;

            Image imageRef = (Image)img.Child;
            if (imageRef == null)
                return;

            if (bPin)
            {
                imageRef.Source = new BitmapImage(new System.Uri("../Resources/Images/PinOn.ico", UriKind.Relative));
            }
            else
            {
                imageRef.Source = new BitmapImage(new System.Uri("../Resources/Images/PinOff.ico", UriKind.Relative));
            }
        }
    }
}
