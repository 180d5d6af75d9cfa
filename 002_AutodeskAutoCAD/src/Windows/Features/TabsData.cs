using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;

namespace Autodesk.AutoCAD.Windows.Features
{
  /// <summary>
  /// The view model of a strip of tabs: the tabs' data in display order. The tab drag of
  /// DragDropManager tells it when a drag starts, asks it whether the clicked tab may be dropped
  /// and hands it the dragged tabs and the slot where the clicked one lands.
  /// </summary>
  internal class
    TabsData
  {
    private readonly ObservableCollection<TabItemData> mTabs = new ObservableCollection<TabItemData>();
    private TabItemData mDragged;

    public ObservableCollection<TabItemData> Tabs
    {
      get { return mTabs; }
    }

    public virtual void DragStarted() { }

    /// <summary>
    /// A tab may be dropped on a tab of this strip when both can be dragged.
    /// </summary>
    public virtual bool IsDropAllowed(
      UIElement dragged,
      UIElement target)
    {
      TabItemData draggedData = mDragged = GetTabItemData(dragged);
      if (draggedData == null || !draggedData.IsDraggable())
        return false;
      if (target == null)
        return true;
      TabItemData targetData = GetTabItemData(target);
      return targetData == null || targetData.IsDraggable();
    }

    /// <summary>
    /// Moves the dropped tabs, kept in their order, so that the clicked one (the one last asked
    /// about in IsDropAllowed, else the first) is at index.
    /// </summary>
    public virtual void DropTab(
      List<TabItemData> tabs,
      int index)
    {
      index -= System.Math.Max(0, tabs.IndexOf(mDragged));
      foreach (TabItemData tab in tabs)
        mTabs.Remove(tab);
      if (index < 0)
        index = 0;
      if (index > mTabs.Count)
        index = mTabs.Count;
      foreach (TabItemData tab in tabs)
        mTabs.Insert(index++, tab);
    }

    private static TabItemData GetTabItemData(
      UIElement element)
    {
      FrameworkElement fe = element as FrameworkElement;
      return fe == null ? null : fe.DataContext as TabItemData;
    }
  }
}
