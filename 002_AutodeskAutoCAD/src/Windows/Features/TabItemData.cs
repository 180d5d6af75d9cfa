/*
 * Provides an abstract WPF dependency object for tab items whose Title and IsSelected properties
 * forward each change through static callbacks to virtual instance hooks, so subclasses react by
 * overriding those hooks and supply their own width and draggability.
 */
using System.Windows;


namespace Autodesk.AutoCAD.Windows.Features
{
  abstract internal class
    TabItemData : DependencyObject
  {
    /// <summary>
    /// Defaults to an empty string; each change reaches OnTitleChanged, which passes it to the
    /// instance hook.
    /// </summary>
    public static readonly DependencyProperty
      TitleProperty =
        DependencyProperty.Register(
          "Title",
          typeof (string),
          typeof (TabItemData),
          new PropertyMetadata("",
            new PropertyChangedCallback(OnTitleChanged)));

    public string Title
    {
      get { return (string)GetValue(TitleProperty); }
      set { SetValue(TitleProperty, value); }
    }

    public static readonly DependencyProperty
      IsSelectedProperty =
      DependencyProperty.Register("IsSelected",
        typeof(bool),
        typeof(TabItemData),
        new PropertyMetadata(false,
          new PropertyChangedCallback(OnIsSelectedChanged)));

    public bool IsSelected
    {
      get { return (bool)GetValue(IsSelectedProperty); }
      set { SetValue(IsSelectedProperty, value); }
    }

    public static void OnTitleChanged(
      object sender,
      DependencyPropertyChangedEventArgs e)
    {
      TabItemData
        tabItemData = sender as TabItemData;
      if (tabItemData != null)
        tabItemData.OnTabItemTitleChanged(sender, e);
    }

    private static void OnIsSelectedChanged(
      object sender,
      DependencyPropertyChangedEventArgs e)
    {
      var item = sender as TabItemData;
      if (item == null)
        return;
      // e.NewValue is the bool just stored, so the hook receives the new selection state rather
      // than reading the property again.
      item.SetSelected((bool) e.NewValue);
    }

    public abstract double GetTabItemWidth();

    public abstract bool IsDraggable();

    /// <summary>
    /// Does nothing by default; subclasses override it to react to title changes.
    /// </summary>
    protected virtual void OnTabItemTitleChanged(
      object sender,
      DependencyPropertyChangedEventArgs e) { }

    protected virtual void SetSelected(
      bool value) { }
  }
}
