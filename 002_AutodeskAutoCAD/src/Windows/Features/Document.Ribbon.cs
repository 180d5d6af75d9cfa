/*
 * Reorders tab items by drag and drop through two attached advisor properties: a source advisor
 * hooks mouse handlers onto an element, and a target advisor hooks drag-over and drop handlers. A
 * press records the clicked tab and the press point. A move past the system drag distance then
 * builds a model of every tab's original and current X position, gathers all selected draggable
 * tabs into one contiguous block around the clicked tab, and runs a blocking DoDragDrop. While
 * that runs, each drag-over swaps the block with its neighbour once the block's edge crosses the
 * neighbour's midpoint, and shifts tabs with TranslateTransforms clamped to the strip. The drop
 * hands the selected tabs' data and the final index to the TabsData view model. All drag state is
 * static, lives for one drag only and is cleared after DoDragDrop returns; the file also declares
 * rename event arguments and a thumbnail action record.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Autodesk.AutoCAD.Windows.Features;

namespace Autodesk.AutoCAD.Windows.Features
{
    #region Event Args
    internal class TitleRenamedEventArgs : EventArgs
    {
        public string PrevName { get; private set; }
        public string NewName { get; private set; }
        /// <summary>
        /// A null or empty argument leaves the matching property null, so an empty-string name is
        /// reported as null and handlers must test both properties for null.
        /// </summary>
        public TitleRenamedEventArgs(string prevDrawingName, string newDrawingName)
        {
            // Previous name could be null in the case of when a doc was first created and renamed before having a name
            if (!string.IsNullOrEmpty(prevDrawingName))
                PrevName = prevDrawingName;
            if (!string.IsNullOrEmpty(newDrawingName))
                NewName = newDrawingName;
        }
    }
    #endregion //Event Args
}

namespace Autodesk.AutoCAD.Windows
{
    #region DragDropManager

    /// <summary>
    /// Every field is static, so only one drag can be tracked at a time across all elements that
    /// use these attached properties.
    /// </summary>
    internal static class DragDropManager
    {
        #region private fields

        /// <summary>
        /// Set from e.Source on mouse down and cleared at the end of DragStarted; ParentTabControl
        /// is found from it, so nearly every handler depends on it being set.
        /// </summary>
        private static UIElement mDraggedElt;           // Item that the mouse clicked on to start the DragDrop
        /// <summary>
        /// The last element that raised PreviewDragEnter; it is passed with mDraggedElt to
        /// IsDropAllowed.
        /// </summary>
        private static UIElement mDropTarget;

        /// <summary>
        /// Measured in the source advisor's top-container coordinates; it is also the origin for
        /// the drag-gesture threshold and for the pointer offset in drag-over.
        /// </summary>
        private static Point mDragStartPoint;           // Point where the drag and drop started
        /// <summary>
        /// X of the tab at item index 0 relative to the tab control; when positions are repacked,
        /// slot 0 always starts here.
        /// </summary>
        private static double mFirstElementStartPoint = 0;
        private static int mDraggedElementIndex; 
        /// <summary>
        /// Recomputed on every drag-over as the order-list slot of the neighbour the block may swap
        /// with.
        /// </summary>
        private static int mCurrDropElementIndex;
        /// <summary>
        /// Item index of the clicked tab in the tab control, or -1 when the clicked tab is not both
        /// selected and draggable.
        /// </summary>
        private static int mMainDraggedElementIndex = -1;
        /// <summary>
        /// Position of the clicked tab inside mDraggedElements; it splits the block into tabs
        /// before it and after it for the width sums in WidthOfSelectedElements.
        /// </summary>
        private static int mMainDraggedEltIdxInDragList = -1;
        private static bool mIsMouseDown;
        /// <summary>
        /// Distance from the press point to the clicked tab's left edge (negative when the press is
        /// inside the tab); adding it to the pointer X gives the tab's left edge during the drag.
        /// </summary>
        private static double mTabStartPointOffset = 0;
        /// <summary>
        /// Distance from the press point to the clicked tab's right edge; adding it to the pointer
        /// X gives the tab's right edge during the drag.
        /// </summary>
        private static double mTabEndPointOffset = 0;
        private static Point mDraggedElementStartPoint; // Draged element's start point before performing DragDrop operation.
        /// <summary>
        /// Starts at the clicked tab's index and changes only when drag-over performs a swap;
        /// DropTab passes it to the view model.
        /// </summary>
        private static int mDraggedElementFinalIndex;   // Final index of the dragged element after performing Drop operation.

        /// <summary>
        /// Holds both the dragged tabs and the neighbours they displaced, each with its X offset
        /// from its original position; ApplyRenderTransform re-applies every entry.
        /// </summary>
        private static Dictionary<UIElement, double> mRenderTransformedElements; // Collection of tabItems and their offset values.
        /// <summary>
        /// Only the X of successive drag-over positions is compared, to find the direction of the
        /// latest move.
        /// </summary>
        private static Point mPrevMouseLocation;

        /// <summary>
        /// Slots are display order, not item order; the dragged tabs always sit in consecutive
        /// slots, and every tab's CurrentStartPosition is kept equal to its slot's left edge.
        /// </summary>
        private static List<DragDropData> mCurrentOrderTabCollection;   // Temporary collection of TabItems with order during DragDrop operation.
        /// <summary>
        /// Maps each tab to the same DragDropData object held in the order list, so a position
        /// change made through either one is seen by both.
        /// </summary>
        private static Dictionary<System.Windows.Controls.TabItem, DragDropData> mCurrentOrderTabCollectionMap = null;
        /// <summary>
        /// Selected draggable tabs in item order, which also matches their order inside the block.
        /// </summary>
        private static List<System.Windows.Controls.TabItem> mDraggedElements;
        /// <summary>
        /// Each dragged tab's target slot; after DragStarted adjusts it, the values are consecutive
        /// and the clicked tab keeps its own item index.
        /// </summary>
        private static Dictionary<System.Windows.Controls.TabItem, int> mDraggedElementsMap;
        #endregion

        #region Public Dependency Properties

        /// <summary>
        /// Attached properties; their change callbacks subscribe and unsubscribe the element's
        /// event handlers.
        /// </summary>
        public static readonly DependencyProperty DragSourceAdvisorProperty =  DependencyProperty.RegisterAttached("DragSourceAdvisor", typeof(IDragSourceAdvisor), typeof(DragDropManager), new FrameworkPropertyMetadata(OnDragSourceAdvisorChanged));
        public static readonly DependencyProperty DropTargetAdvisorProperty =  DependencyProperty.RegisterAttached("DropTargetAdvisor", typeof(IDropTargetAdvisor), typeof(DragDropManager), new FrameworkPropertyMetadata(OnDropTargetAdvisorChanged));
        #endregion

        #region Private Properties

        /// <summary>
        /// Read from the pressed element on mouse down; during the drag it supplies the top
        /// container, the data object, the allowed effects and FinishDrag.
        /// </summary>
        private static IDragSourceAdvisor CurrentDragSourceAdvisor { get; set; }
        private static IDropTargetAdvisor CurrentDropTargetAdvisor { get; set; }

        /// <summary>
        /// Walks the visual tree from mDraggedElt on every access, so it is null whenever no tab is
        /// being pressed or dragged.
        /// </summary>
        private static TabControl ParentTabControl
        {
            get
            {
                return Autodesk.AutoCAD.Ribbon.Util.FindVisualParent<TabControl>(mDraggedElt);
            }
        }
        #endregion

        public static void SetDragSourceAdvisor(DependencyObject depObj, IDragSourceAdvisor advisor)
        {
            depObj.SetValue(DragSourceAdvisorProperty, advisor);
        }

        public static void SetDropTargetAdvisor(DependencyObject depObj, IDropTargetAdvisor advisor)
        {
            depObj.SetValue(DropTargetAdvisorProperty, advisor);
        }

        public static IDragSourceAdvisor GetDragSourceAdvisor(DependencyObject depObj)
        {
            return depObj.GetValue(DragSourceAdvisorProperty) as IDragSourceAdvisor;
        }

        public static IDropTargetAdvisor GetDropTargetAdvisor(DependencyObject depObj)
        {
            return depObj.GetValue(DropTargetAdvisorProperty) as IDropTargetAdvisor;
        }

        /// <summary>
        /// Called when the value of the DragSourceProperty changes.
        /// </summary>
        private static void OnDragSourceAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            // Handlers are added only on a null-to-value change and removed only on a
            // value-to-null change; switching straight from one advisor to another changes neither
            // the handlers nor SourceUI.
            UIElement uiElt = depObj as UIElement;

            if (args.NewValue != null && args.OldValue == null)
            {
                uiElt.PreviewMouseLeftButtonDown += DragSource_PreviewMouseLeftButtonDown;
                uiElt.PreviewMouseMove += DragSource_PreviewMouseMove;
                uiElt.PreviewMouseUp += DragSource_PreviewMouseUp;
                uiElt.GiveFeedback += DragSource_GiveFeedback;

                IDragSourceAdvisor advisor = args.NewValue as IDragSourceAdvisor;
                // The advisor receives the element it was attached to.
                advisor.SourceUI = uiElt;
            }
            else if (args.NewValue == null && args.OldValue != null)
            {
                uiElt.PreviewMouseLeftButtonDown -= DragSource_PreviewMouseLeftButtonDown;
                uiElt.PreviewMouseMove -= DragSource_PreviewMouseMove;
                uiElt.PreviewMouseUp -= DragSource_PreviewMouseUp;
                uiElt.GiveFeedback -= DragSource_GiveFeedback;
            }
        }

        /// <summary>
        /// Called when the value of the DropTargeteProperty changes.
        /// </summary>
        private static void OnDropTargetAdvisorChanged(DependencyObject depObj, DependencyPropertyChangedEventArgs args)
        {
            UIElement uiElt = depObj as UIElement;

            if (args.NewValue != null && args.OldValue == null)
            {
                uiElt.PreviewDragEnter += DropTarget_PreviewDragEnter;
                uiElt.PreviewDrop += DropTarget_PreviewDrop;
                uiElt.PreviewDragOver += DropTarget_PreviewDragOver;
                // WPF raises drag events on an element only when AllowDrop is true, so the drop
                // handlers depend on this.
                uiElt.AllowDrop = true;

                IDropTargetAdvisor advisor = args.NewValue as IDropTargetAdvisor;
                advisor.TargetUI = uiElt;
            }
            else if (args.NewValue == null && args.OldValue != null)
            {
                uiElt.PreviewDragEnter -= DropTarget_PreviewDragEnter;
                uiElt.PreviewDrop -= DropTarget_PreviewDrop;
                uiElt.PreviewDragOver -= DropTarget_PreviewDragOver;
                uiElt.AllowDrop = false;
            }
        }

        /// <summary>
        /// Handles a TabControl drop.
        /// </summary>
        private static void DropTarget_PreviewDrop(object sender, DragEventArgs e)
        {
            // DropTab may return without changing anything, but the event is marked handled in
            // every case.
            DropTab();
            e.Handled = true;
        }

        /// <summary>
        /// Handles a TabControl DragOver.
        /// </summary>
        private static void DropTarget_PreviewDragOver(object sender, DragEventArgs e)
        {
            // Nothing happens unless a tab drag started by DragStarted is in progress, because
            // mDraggedElements only exists during that drag.
            if (ParentTabControl == null) return;
            TabItem draggedElement = mDraggedElt as TabItem;
            if (draggedElement == null || mDraggedElements.Count == 0) return;

            Point curPoint = e.GetPosition(CurrentDragSourceAdvisor.GetTopContainer());
            DragDropData mainDraggedTabData = mCurrentOrderTabCollectionMap[draggedElement];

            // Total horizontal pointer movement since the press; the dragged block is translated
            // by this amount, after clamping.
            double offset = curPoint.X - mDragStartPoint.X; //offset of the dragged element
            // A move with no horizontal change is ignored, so vertical movement alone never swaps
            // tabs and moveRight always reflects a real direction.
            if (curPoint.X == mPrevMouseLocation.X)
                return;
            bool moveRight = (curPoint.X - mPrevMouseLocation.X) > 0 ? true : false;
            mPrevMouseLocation = curPoint;

            bool swap = false;
            TabItem swapElement = null;
            int elementFirst = -1;
            int elementLast = -1;
            // Calculate index of the first and last element after dragged element selection changed.
            TabItem firstElement = mDraggedElements[0];
            if (firstElement != null)
            {
                DragDropData firstElementData = mCurrentOrderTabCollectionMap[firstElement];
                elementFirst = mCurrentOrderTabCollection.IndexOf(firstElementData);
            }
            TabItem lastElement = mDraggedElements[mDraggedElements.Count - 1];
            if (lastElement != null)
            {
                DragDropData lastElementData = mCurrentOrderTabCollectionMap[lastElement];
                elementLast = mCurrentOrderTabCollection.IndexOf(lastElementData);
            }
            
            // get curr display IMIN drop index for the Current Drag Tab
            if (moveRight)
            {
                mCurrDropElementIndex = elementLast + 1;
            }
            else
            {
                mCurrDropElementIndex = elementFirst - 1;
            }

            // At either end of the list there is nothing to swap with, so the block only follows
            // the pointer, clamped by UpdateOffsetIfExceedsBoundary.
            if (mCurrDropElementIndex >= mCurrentOrderTabCollection.Count || mCurrDropElementIndex < 0)
            {
                setRenderTransform(offset);
                ApplyRenderTransform();
                return;
            }
            
            DragDropData currentDropData = mCurrentOrderTabCollection[mCurrDropElementIndex];      //drop locaton for the dragged tab
            swapElement = currentDropData.tabItem;
            if (swapElement == null)
            {
                setRenderTransform(offset);
                ApplyRenderTransform();
                return;
            }
            TabItemData swapElementData = swapElement.DataContext as TabItemData;

            // A non-draggable neighbour is never swapped, so it acts as a wall that the block
            // slides against.
            if (swapElementData != null && (swapElementData.IsDraggable() == false))
            {
                setRenderTransform(offset);
                ApplyRenderTransform();
                return;
            }

            double draggedElementStartX = currentDropData.CurrentStartPosition;
            // The neighbour's midpoint, from its current slot position rather than its original
            // one.
            double draggedElementMiddleX = draggedElementStartX + swapElement.ActualWidth / 2;

            // Example: tabs A(0, width 100), B(100, width 80), C(180, width 120), B pressed at
            // X=130 so the end offset is 50; C's midpoint is 240, so moving right past X=191 puts
            // B's right edge at 241 and triggers a swap. The width of the selected tabs after the
            // clicked one extends the edge to the whole block's end.
            if (moveRight && ((curPoint.X + mTabEndPointOffset) + (WidthOfSelectedElements(false)) > draggedElementMiddleX))
            {
                swap = true;
            }
            else if (!moveRight && ((curPoint.X + mTabStartPointOffset) - (WidthOfSelectedElements(true))) < draggedElementMiddleX)
            {
                swap = true;
            }

            if (swap)
            {
                // The neighbour's slot becomes the final index, which is the slot the clicked tab
                // moves toward.
                mDraggedElementFinalIndex = mCurrDropElementIndex;

                // the tab being moved to will be inserted before the current dropped target.
                DragDropData tabDropPositionElement = mCurrentOrderTabCollection[mCurrDropElementIndex];
                if (tabDropPositionElement != null)
                {
                    // Removing the neighbour and reinserting it on the other side of the block
                    // moves the block by one slot. For [A,B,C] with B dragged: moving right, C is
                    // removed and inserted at 1, giving [A,C,B]; moving left, A is removed and
                    // inserted at 1, giving [B,A,C].
                    mCurrentOrderTabCollection.Remove(tabDropPositionElement);
                    #region Update mCurrentOrderTabCollection
                    if (mCurrDropElementIndex > elementLast)
                    {
                        // Moving right, the neighbour takes the block's old first slot and is
                        // placed right after the tab before the block; the block is then repacked
                        // after it.
                        mCurrentOrderTabCollection.Insert(elementFirst, tabDropPositionElement);
                        if (elementFirst == 0)
                        {
                            // drop position is at the beginning of the list
                            tabDropPositionElement.CurrentStartPosition = mFirstElementStartPoint;
                        }
                        else
                        {
                            // Order of the elements are changed in the mCurrentOrderTabCollection list
                            // get the current start position of the element that is before the drop position
                            DragDropData previousTabElementAtDropPositon = mCurrentOrderTabCollection[elementFirst - 1];
                            if (previousTabElementAtDropPositon != null)
                            {
                                currentDropData.CurrentStartPosition = previousTabElementAtDropPositon.CurrentStartPosition + previousTabElementAtDropPositon.tabItem.ActualWidth;
                            }
                        }
                        UpdateDraggedElementsData();
                    }
                    else
                    {
                        // Moving left, the block is repacked first, because after removing the
                        // neighbour it starts one slot earlier; the neighbour is then placed right
                        // after the block's last tab.
                        mCurrentOrderTabCollection.Insert(elementLast, tabDropPositionElement);
                        UpdateDraggedElementsData();
                    
                        // Order of the elements are changed in the mCurrentOrderTabCollection list; so update the CurrentStartPosition
                        // get the current start position of the element that is before the drop position
                        DragDropData previousTabElementAtDropPositon = mCurrentOrderTabCollection[elementLast - 1];
                        if (previousTabElementAtDropPositon != null)
                        {
                            currentDropData.CurrentStartPosition = previousTabElementAtDropPositon.CurrentStartPosition + previousTabElementAtDropPositon.tabItem.ActualWidth;
                        }
                    }
                    #endregion
                    #region Update mRenderTransformedElements
                    // In the example, C's new start is 100 and its original start is 180, so it is
                    // translated by -80 while B's slot moves to 220.
                    double offsetValue = currentDropData.CurrentStartPosition - currentDropData.OriginalStartPosition;
                    if (mRenderTransformedElements.ContainsKey(swapElement))
                    {
                        mRenderTransformedElements[swapElement] = offsetValue;
                    }
                    else
                    {
                        mRenderTransformedElements.Add(swapElement, offsetValue);
                    }
                    #endregion //Update mRenderTransformedElements
                }
            }

            // The block is always moved with the pointer, whether or not a swap happened, and
            // every recorded transform is re-applied.
            setRenderTransform(offset);
            ApplyRenderTransform();
        }

        /// <summary>
        /// Repacks each dragged tab directly after the tab in the previous slot. Since
        /// mDraggedElements follows block order, each predecessor inside the block is updated
        /// before it is read.
        /// </summary>
        private static void UpdateDraggedElementsData()
        {
            foreach (TabItem draggedElem in mDraggedElements)
            {
                DragDropData draggedElementData = mCurrentOrderTabCollectionMap[draggedElem];
                int elemOrderIdx = mCurrentOrderTabCollection.IndexOf(draggedElementData);
                if (elemOrderIdx == 0)
                {
                    draggedElementData.CurrentStartPosition = mFirstElementStartPoint;
                }
                else
                {
                    DragDropData previousElementData = mCurrentOrderTabCollection[elemOrderIdx - 1];
                    draggedElementData.CurrentStartPosition = previousElementData.CurrentStartPosition + previousElementData.tabItem.ActualWidth;
                }
            }
        }

        /// <summary>
        /// Clamps the pointer offset so the block's visual left edge stays at or right of the
        /// strip's left bound, and its right edge stays at or left of the last slot's end.
        /// </summary>
        private static double UpdateOffsetIfExceedsBoundary(double mainDraggedElementOffset)
        {
            DragDropData draggedElementData = mCurrentOrderTabCollectionMap[mDraggedElt as TabItem];
            if (draggedElementData == null) return mainDraggedElementOffset;
            // How far the clicked tab's visual position would be from its current slot; every tab
            // in the block moves by this same amount.
            double deltaChangeOnBoundary = (draggedElementData.OriginalStartPosition + (mainDraggedElementOffset) - draggedElementData.CurrentStartPosition);

            if (mCurrentOrderTabCollection.Count == 0 || mDraggedElements.Count == 0)
                return mainDraggedElementOffset;

            DragDropData firstTabElementData = mCurrentOrderTabCollection[0];
            if (firstTabElementData.tabItem == null) return mainDraggedElementOffset;
            TabItemData firstTabItmData = firstTabElementData.tabItem.DataContext as TabItemData;
            if (firstTabItmData == null) return mainDraggedElementOffset;
            bool isFirstTabDraggable = firstTabItmData.IsDraggable();

            // The left bound is the first slot's start, or its end when that tab is not draggable,
            // so a fixed first tab is never covered.
            double currentStartPointOfFirstTabElement = isFirstTabDraggable ? firstTabElementData.CurrentStartPosition : 
                                                        firstTabElementData.CurrentStartPosition + firstTabElementData.tabItem.ActualWidth;

            DragDropData lastTabElementData = mCurrentOrderTabCollection[mCurrentOrderTabCollection.Count - 1];
            if ((lastTabElementData == null) || (lastTabElementData.tabItem == null))
                return mainDraggedElementOffset;

            // The right bound is the end of the last slot in display order.
            double currentEndPointOfLastTabElement = lastTabElementData.CurrentStartPosition + lastTabElementData.tabItem.ActualWidth;

            DragDropData firstElementData = mCurrentOrderTabCollectionMap[mDraggedElements[0]];
            DragDropData lastElementData = mCurrentOrderTabCollectionMap[mDraggedElements[mDraggedElements.Count - 1]];
            if (firstElementData == null || lastElementData == null)
                return mainDraggedElementOffset;

            double firstElementCurrStartPos = firstElementData.CurrentStartPosition + deltaChangeOnBoundary - firstElementData.OriginalStartPosition;
            // The block's first tab's visual left edge if the offset were applied unclamped.
            double firstElementCurrStartPosActual = firstElementData.OriginalStartPosition + firstElementCurrStartPos;

            // Check on right to left dragging
            if (firstElementCurrStartPosActual < currentStartPointOfFirstTabElement)
            {
                // The offset is solved so that the first dragged tab lands exactly on the bound.
                // Example: a single tab with original and current start 100 is dragged by -150
                // with a bound of 0; this yields -100, so it stops at X=0.
                double deltaBetwFirstElementStartAndHeadOfBoundary = (currentStartPointOfFirstTabElement - firstElementData.OriginalStartPosition - firstElementData.CurrentStartPosition) + firstElementData.OriginalStartPosition;

                double deltaDiff = deltaBetwFirstElementStartAndHeadOfBoundary - draggedElementData.OriginalStartPosition + draggedElementData.CurrentStartPosition;
                
                mainDraggedElementOffset = deltaDiff;
                return mainDraggedElementOffset;
            }

            // The block's last tab's visual right edge if the offset were applied unclamped.
            double lastElementCurrEndPos = (lastElementData.OriginalStartPosition + lastElementData.tabItem.ActualWidth) + (lastElementData.CurrentStartPosition + deltaChangeOnBoundary - lastElementData.OriginalStartPosition);
            // check on left to right dragging
            if (lastElementCurrEndPos > currentEndPointOfLastTabElement)
            {
                // Same solution as on the left, so the last dragged tab's right edge lands exactly
                // on the strip's end.
                double deltaBetweenLastElementLeftBoundaryAndRightBoundary = currentEndPointOfLastTabElement - lastElementData.OriginalStartPosition - lastElementData.tabItem.ActualWidth - lastElementData.CurrentStartPosition + lastElementData.OriginalStartPosition;

                double deltaDiff = deltaBetweenLastElementLeftBoundaryAndRightBoundary - draggedElementData.OriginalStartPosition + draggedElementData.CurrentStartPosition;

                mainDraggedElementOffset = deltaDiff;
                return mainDraggedElementOffset;
            }

            return (mainDraggedElementOffset);
        }

        /// <summary>
        /// Sets the new TranslateTransform on the selected Elements that are being Dragged
        /// </summary>
        private static void setRenderTransform(double mainDraggedElementOffset)
        {
            //Setting the TranslateTransform on the draggedElement
            mainDraggedElementOffset = UpdateOffsetIfExceedsBoundary(mainDraggedElementOffset);
            
            // The whole block moves together: each dragged tab is shifted from its current slot by
            // the same amount as the clicked tab, so their spacing inside the block is kept.
            DragDropData draggedElementData = mCurrentOrderTabCollectionMap[mDraggedElt as TabItem];
            if (draggedElementData == null) return;

            double deltaChange = (draggedElementData.OriginalStartPosition + (mainDraggedElementOffset) - draggedElementData.CurrentStartPosition);
            foreach (TabItem elem in mDraggedElements)
            {
                DragDropData tabDropData = mCurrentOrderTabCollectionMap[elem];
                if (tabDropData == null)
                    continue;

                double offsetValue = 0;

                // The transform is relative to where the tab originally stood. Example: a tab with
                // original 180 and current slot 220, with a shift of +15, is translated by 55.
                offsetValue = tabDropData.CurrentStartPosition + deltaChange - tabDropData.OriginalStartPosition;
                
                if (mRenderTransformedElements.ContainsKey(tabDropData.tabItem))
                {
                    mRenderTransformedElements[tabDropData.tabItem] = offsetValue;
                }
                else
                {
                    mRenderTransformedElements.Add(tabDropData.tabItem, offsetValue);
                }
            }
        }

        /// <summary>
        /// Applies the Transformations on the selected Tabs being Dragged
        /// </summary>
        private static void ApplyRenderTransform()
        {
            foreach (KeyValuePair<UIElement, double> item in mRenderTransformedElements)
            {
                // A new TranslateTransform is created for every recorded tab on every call,
                // replacing any previous one.
                TranslateTransform Animation = new TranslateTransform();
                Animation.X = item.Value;

                item.Key.RenderTransform = Animation;
            }
        }

        /// <summary>
        /// Sums the widths of the dragged tabs before (true) or after (false) the clicked tab in
        /// mDraggedElements. When the clicked tab is not in the list (index -1), the "before" sum
        /// is 0 and the "after" sum covers every dragged tab.
        /// </summary>
        private static double WidthOfSelectedElements(bool elementsBeforeMainDragElement)
        {
            double width = 0;

            if (mMainDraggedEltIdxInDragList >= mDraggedElements.Count)
                return width;

            if (elementsBeforeMainDragElement)
            {
                for (int idx = 0; idx < mMainDraggedEltIdxInDragList; idx++)
                {
                    width += mDraggedElements[idx].ActualWidth;
                }
            }
            else
            {
                for (int idx = mMainDraggedEltIdxInDragList + 1; idx < mDraggedElements.Count; idx++)
                {
                    width += mDraggedElements[idx].ActualWidth;
                }
            }
            return width;
        }

        private static void DropTab()
        {
            if (ParentTabControl == null)
                return;
            // The view model bound to the tab control decides whether the drop is allowed and
            // performs the reordering.
            TabsData tabsData = ParentTabControl.DataContext as TabsData;
            if (tabsData == null)
                return;

            // Check with RibbonEngine if the drop is a valid Tab operation
            if (tabsData.IsDropAllowed(mDraggedElt, mDropTarget) == false)
                return;

            // Only tabs with TabItemData are passed, in item order, together with the clicked
            // tab's final slot.
            List<TabItemData> dropTabData = new List<TabItemData>();
            foreach (TabItem tabItem in mDraggedElements)
            {
                TabItemData tabItemData = tabItem.DataContext as TabItemData;
                if (tabItemData != null)
                {
                    dropTabData.Add(tabItemData);
                }
            }
            tabsData.DropTab(dropTabData, mDraggedElementFinalIndex);
            
            mDraggedElementIndex = mDraggedElementFinalIndex;
            // The view model has applied the new order, so the temporary translations are removed.
            ResetRenderTransform();
        }

        /// <summary>
        /// Clears the clicked tab's transform and every recorded one. It iterates
        /// mRenderTransformedElements, which exists only from DragStarted until the cleanup after
        /// DoDragDrop returns.
        /// </summary>
        public static void ResetRenderTransform()
        {
            if (mDraggedElt != null)
            {
                mDraggedElt.RenderTransform = null;
            }

            foreach (KeyValuePair<UIElement, double> item in mRenderTransformedElements)
            {
                item.Key.RenderTransform = null;
            }
        }

        /// <summary>
        /// Handles the DragEnter event of the DropTarget control.
        /// </summary>
        private static void DropTarget_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // Entering the clicked tab itself records it as the drop target but leaves the drop
            // index unchanged and the event unhandled.
            mDropTarget = sender as UIElement;

            if (mDropTarget == mDraggedElt)
                return;

            if (ParentTabControl != null)
            {
                // IndexFromContainer returns -1 for an element that is not one of this control's
                // item containers; drag-over recomputes this index anyway.
                mCurrDropElementIndex = ParentTabControl.ItemContainerGenerator.IndexFromContainer(mDropTarget);
            }
            e.Handled = true;
        }

#region DragSource Event handling

        /// <summary>
        /// Handles the PreviewMouseLeftButtonDown event of the Window control.
        /// </summary>
        private static void DragSource_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The advisor is taken from the element whose handler fired, and the press is ignored
            // when it refuses the clicked element.
            CurrentDragSourceAdvisor = GetDragSourceAdvisor(sender as DependencyObject);
            if (CurrentDragSourceAdvisor.IsDraggable(e.Source as UIElement) == false)
                return;

            mDraggedElt = e.Source as UIElement; //the draggedEelement is the one that our mouse pointer is clicking on, it may or may not be selected

            if (ParentTabControl == null)
                return;
            // The current drop index and the final index both start at the clicked tab's own
            // index, so a drop without any swap leaves the order unchanged.
            mDraggedElementIndex = ParentTabControl.ItemContainerGenerator.IndexFromContainer(mDraggedElt);
            mCurrDropElementIndex = mDraggedElementIndex;
            mDraggedElementFinalIndex = mDraggedElementIndex;

            mDraggedElementStartPoint = mDraggedElt.TranslatePoint(new Point(0, 0), ParentTabControl);

            // only drag when user moved the mouse by a reasonable amount
            mDragStartPoint = e.GetPosition(CurrentDragSourceAdvisor.GetTopContainer());
            // Seeding the previous location with the press point makes the first drag-over measure
            // its direction from the press.
            mPrevMouseLocation = mDragStartPoint;
            // Arms DragSource_PreviewMouseMove; a mouse up or the start of a drag clears it again.
            mIsMouseDown = true;
        }

        /// <summary>
        /// Handles the GiveFeedback event of the DropSource control.
        /// </summary>
        private static void DragSource_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Default drag cursors are turned off and the event is marked handled.
            e.UseDefaultCursors = false;
            e.Handled = true;
        }

        /// <summary>
        /// Handles the PreviewMouseMove event of the Window control.
        /// </summary>
        private static void DragSource_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (mIsMouseDown)
            {
                Point curPoint = e.GetPosition(CurrentDragSourceAdvisor.GetTopContainer());
                // The drag starts only on the first move past the system drag distance;
                // DragStarted clears mIsMouseDown, so it runs once per press.
                if (IsDragGesture(curPoint))
                {
                    DragStarted(sender as UIElement);
                }
            }
        }

        /// <summary>
        /// Handles the PreviewMouseUp event of the Window control.
        /// </summary>
        private static void DragSource_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Releasing any button disarms a pending drag that never passed the threshold.
            mIsMouseDown = false;
        }

        /// <summary>
        /// Initiates a DragDrop operation.
        /// </summary>
        private static void DragStarted(UIElement uiElt)
        {
            // Builds the per-drag model, runs the blocking DoDragDrop and then tears everything
            // down; the drag-over and drop handlers work only while DoDragDrop is running.
            TabItem draggedElement = mDraggedElt as TabItem;
            if (draggedElement == null || (ParentTabControl == null))
                return;

            TabsData tabsData = ParentTabControl.DataContext as TabsData;
            if (tabsData == null) return;
            // Notifies the view model before any transforms or collections exist.
            tabsData.DragStarted();
            
            mRenderTransformedElements = new Dictionary<UIElement, double>();

            Point selectedtabStartPoint = mDraggedElt.TranslatePoint(new Point(0, 0), ParentTabControl);
            // Example: the tab's left edge at 100 and width 80 with a press at X=130 give a start
            // offset of -30 and an end offset of 50.
            mTabStartPointOffset = (double)(selectedtabStartPoint.X - mDragStartPoint.X);
            mTabEndPointOffset = (double)(selectedtabStartPoint.X + draggedElement.ActualWidth - mDragStartPoint.X);
            mIsMouseDown = false;
            // Capturing the mouse keeps mouse input with the clicked tab while it is dragged.
            Mouse.Capture(mDraggedElt);
            try
            {
                DataObject dataObj = CurrentDragSourceAdvisor.GetDataObject(mDraggedElt);
                DragDropEffects dragdropEffects = CurrentDragSourceAdvisor.SupportedEffects;

                mCurrentOrderTabCollection = new List<DragDropData>();
                mCurrentOrderTabCollectionMap = new Dictionary<TabItem, DragDropData>();
                mDraggedElements = new List<TabItem>();
                mDraggedElementsMap = new Dictionary<TabItem, int>();
                // Running slot counter for the block; it starts at the clicked tab's item index
                // once that tab is reached.
                int draggedElementsZIndex = -1;
                mMainDraggedElementIndex = -1;
                for (int idx = 0; idx < ParentTabControl.Items.Count; idx++)
                {
                    // ContainerFromIndex returns null for items without a generated container;
                    // those tabs, and tabs without TabItemData, are left out of the order list
                    // entirely.
                    TabItem tabElement = ParentTabControl.ItemContainerGenerator.ContainerFromIndex(idx) as TabItem;
                    if (tabElement != null)
                    {
                        TabItemData tabItemData = tabElement.DataContext as TabItemData;
                        if (tabItemData != null)
                        {
                            if (IsSelected(tabElement) && tabItemData.IsDraggable())
                            {
                                mDraggedElements.Add(tabElement);
                                // Dragged tabs from the clicked one onward get consecutive slots
                                // starting at its item index; tabs before it get -1 until they are
                                // corrected below.
                                if (draggedElement == tabElement)
                                {
                                    mMainDraggedElementIndex = idx;
                                    draggedElementsZIndex = mMainDraggedElementIndex;
                                }
                                int tabElementZIndex = -1;
                                if (mMainDraggedElementIndex != -1)
                                {
                                    // calcaulate with respect to draggedElemen. dragged element's preceding tabs are indexed as -1, -2 and so on.
                                    tabElementZIndex = draggedElementsZIndex++;
                                }
                                mDraggedElementsMap.Add(tabElement, tabElementZIndex);

                            }

                            // Each tab's original and current start are both its present X
                            // relative to the tab control.
                            Point currElementStartPoint = tabElement.TranslatePoint(new Point(0, 0), ParentTabControl);
                            if (idx == 0)
                            {
                                mFirstElementStartPoint = currElementStartPoint.X;
                            }
                            DragDropData tabInfo = new DragDropData();
                            tabInfo.tabItem = tabElement;
                            tabInfo.OriginalStartPosition = currElementStartPoint.X;
                            tabInfo.CurrentStartPosition = currElementStartPoint.X;
                            mCurrentOrderTabCollection.Add(tabInfo);
                            mCurrentOrderTabCollectionMap.Add(tabElement, tabInfo);
                        }
                    }
                }

                mMainDraggedEltIdxInDragList = mDraggedElements.IndexOf(draggedElement);
                #region Update mDraggedElementsMapAdjust the index
                /** We need to update the mDraggedElementsMap similar to mCurrentOrderTabCollection. 
                 *  The index stored in the mDraggedElementsMap for the elements preceding to draggedElement are calculated in the perspective 
                 *  of draggedElement as  (-1,-2,...,n)
                 *  But for the tabs succeding the draggedElement, the index start from 1.
                 *  For example if we drag the CommunicationCenter then in the mDraggedElementsMap the indices are 
                 *  HOME = -1, AutoCAD = -2
                 *  But during  mixed selection (that is doing a Ctrl + Click at AutoCAD before CommunicationCenter) 
                 *  then the mDraggedElementsMap the indices are 
                 *  AutoCAD - -5, HOME - -4,
                 *  because the mCurrentOrderTabCollection has updated with order, we need to update the indices in mDraggedElementsMap
                 *  to suits the order in mCurrentOrderTabCollection
                 */
                int currZIndex = mMainDraggedElementIndex;
                // Walking backwards from the clicked tab assigns the earlier dragged tabs the
                // slots just before it. Example: tabs 0 to 5 with 1, 3 (clicked) and 5 selected
                // give 5→4 above, and 1→2 here.
                for (int idx = mMainDraggedEltIdxInDragList - 1; idx >= 0 ; idx--)
                {
                    TabItem elem = mDraggedElements[idx];
                    mDraggedElementsMap[elem] = --currZIndex;
                }
                #endregion

                // Rebuilds the order list with the dragged tabs inserted as one block at the first
                // dragged tab's slot. In the example the loop yields [0,2,1,3,5,4], so the clicked
                // tab 3 stays in slot 3 and tabs 1 and 5 move next to it.
                if (mDraggedElements.Count > 1) // mixed selection
                {
                    // Reorder to bring the draggedelements together (by index)
                    List<DragDropData> reorderedTabCollection = new List<DragDropData>();
                    int idx = 0;
                    for (int count = 0; count < mCurrentOrderTabCollection.Count; count++)
                    {
                        DragDropData data = mCurrentOrderTabCollection[count];
                        TabItem tabElem = (TabItem)data.tabItem;
                        // idx counts slots filled so far; the block is inserted once, when idx
                        // reaches the first dragged tab's slot.
                        if (idx == mDraggedElementsMap[mDraggedElements[0]])
                        {
                            foreach (TabItem elem in mDraggedElements)
                            {
                                DragDropData elemData = mCurrentOrderTabCollectionMap[elem];
                                AddToList(reorderedTabCollection, elemData);
                                idx++;
                            }
                        }
                        if (!mDraggedElementsMap.ContainsKey(tabElem))
                        {
                            AddToList(reorderedTabCollection, data);
                            idx++;
                        }
                    }
                    mCurrentOrderTabCollection = reorderedTabCollection;
                }
                // Start the drag-drop process
                {
                    // DoDragDrop blocks until the user drops or cancels; the advisor then receives
                    // the resulting effect.
                    DragDropEffects de = DragDrop.DoDragDrop(mDraggedElt, dataObj, dragdropEffects);
                    CurrentDragSourceAdvisor.FinishDrag(mDraggedElt, de);
                    ResetRenderTransform();
                    // The collections are dropped so no later event can act on this drag's state.
                    mCurrentOrderTabCollection = null;
                    mCurrentOrderTabCollectionMap = null;
                    mRenderTransformedElements = null;
                    mDraggedElements = null;
                    mDraggedElementsMap = null;
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.TraceError(ex.ToString());
                if (mRenderTransformedElements != null)
                    ResetRenderTransform();
                mCurrentOrderTabCollection = null;
                mCurrentOrderTabCollectionMap = null;
                mRenderTransformedElements = null;
                mDraggedElements = null;
                mDraggedElementsMap = null;
            }

            // Clean up
            Mouse.Capture(null);
            // Mouse capture is released and mDraggedElt is cleared even if the drag threw, because
            // the exception is caught, traced and the drag state cleared.
            mDraggedElt = null;
        }

        /// <summary>
        /// Appends data to the rebuilt list at the next packed position, right after the previous
        /// entry's end or at the first start point for slot 0.
        /// </summary>
        private static void AddToList(List<DragDropData> collection, DragDropData data)
        {
            if (collection.Count > 0)
            {
                DragDropData preData = collection[collection.Count - 1];
                data.CurrentStartPosition = preData.CurrentStartPosition + preData.tabItem.ActualWidth;
            }
            else
            {
                data.CurrentStartPosition = mFirstElementStartPoint;
            }
            if (data.CurrentStartPosition != data.OriginalStartPosition)
            {
                // A tab that moved from where it stands is recorded for translation; the transform
                // is applied on the first drag-over. Add throws on a duplicate key, which cannot
                // happen because each tab is added once to a new dictionary.
                mRenderTransformedElements.Add(data.tabItem, (data.CurrentStartPosition - data.OriginalStartPosition));
            }
            collection.Add(data);
        }

        /// <summary>
        /// Returns whether or not the user is performing a drag gesture.
        /// </summary>
        private static bool IsDragGesture(Point point)
        {
            // Movement past the system minimum on either axis counts as a drag gesture.
            bool hasHorizontalDragOccurred = Math.Abs(point.X - mDragStartPoint.X) > SystemParameters.MinimumHorizontalDragDistance;
            bool hasVerticalDragOccurred = Math.Abs(point.Y - mDragStartPoint.Y) > SystemParameters.MinimumVerticalDragDistance;
            //Old behaviour replicated in the new tabbed docs
            return hasHorizontalDragOccurred || hasVerticalDragOccurred;

        }

        /// <summary>
        /// Checks whether the tab item is selected.
        /// </summary>
        private static bool IsSelected(TabItem tabItem)
        {
            // Selection is read from the bound TabItemData, not from the TabItem; a tab without
            // that data counts as unselected.
            if (tabItem != null)
            {
                TabItemData tabItemData = tabItem.DataContext as TabItemData;
                if(tabItemData != null)
                    return tabItemData.IsSelected;
            }
            return false;
        }

#endregion

    }
    #endregion
    /// <summary>
    /// One per tab during a drag: OriginalStartPosition is the X where the tab stands untranslated,
    /// and CurrentStartPosition is the left edge of its present slot; their difference is the tab's
    /// translation.
    /// </summary>
    class DragDropData // This is used while the drag is in progress to compute the changes in the tab
    {
        public TabItem tabItem { get; set; }
        public double OriginalStartPosition { get; set; }
        public double CurrentStartPosition { get; set; }
    }
}
namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// This class defines the information related to Thumbnail action performed using a DropDownButton Item.
    /// A valid name must be given for each ACTION type defined in ActionType .
    /// 'ActionTargetName' refers to name of the selected Layout or Sheets, which are pass as a   
    /// (list of layout names for Publish / Plot or single layout name for ActivateLayout) argument in CommandManager.
    /// This argument will be used by CommandManager to perform appropriate action.
    /// </summary>
    internal class ThumbnailActionData
    {
        #region Members
        private ActionType mAction;
        private string mActionTargetName;
        #endregion //Members

        #region Public Properties
        /// <summary>
        /// Plain stored values; the setters accept any ActionType and any name, including null.
        /// </summary>
        public ActionType Action
        {
            get 
            {
                return mAction; 
            }
            set
            {
                mAction = value;
            }
        }

        public string ActionTargetName
        {
            get 
            { 
                return mActionTargetName; 
            }
            set
            {
                mActionTargetName = value;
            }
        }
        #endregion //Public Properties

        public enum ActionType
        {
            Publish,
            Plot,
            ActivateLayout,
            PreviewActivateLayout
        }
    }

}
