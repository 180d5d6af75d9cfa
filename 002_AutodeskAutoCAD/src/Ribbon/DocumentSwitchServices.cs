/*
 * File tabs (document switching). The tab strip, DocumentSwitchControl, is a TabControl that stands
 * in the ribbon's dock container below the ribbon (see RibbonControlDockContainer.xaml). Its data is
 * the shared FileTabsData, a TabsData with one WindowData tab per open document window that follows
 * the document manager as drawings open, close and become active. Selecting a tab activates its
 * window, and DragDropManager drags tabs to another place. FILETABSTATE says whether the tabs are
 * shown: the FILETAB and FILETABCLOSE commands change it and the ribbon palette follows it
 * (RibbonPaletteSet.UpdateFileTabDisplay). The ribbon commands call PlaceDocumentSwitchControl
 * whenever the ribbon is shown or hidden.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Features;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;
using Util = Autodesk.AutoCAD.Ribbon.Util;

namespace Autodesk.AutoCAD.ViewModel
{
    /// <summary>
    /// The shared data the document UI binds to.
    /// </summary>
    public class DataSource
    {
        private static DataSource mInstance = null;
        private object mDocumentGallery = null;

        public static DataSource Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new DataSource();
                }
                return mInstance;
            }
        }

        /// <summary>
        /// The data of the file tabs; null until the tabs are placed.
        /// </summary>
        public object DocumentGallery
        {
            get { return mDocumentGallery; }
            set { mDocumentGallery = value; }
        }
    }
}

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
    /// <summary>
    /// The data of the file tabs: a tab per open document window, a drawing's tab added when the
    /// drawing opens, removed when it closes and selected when it becomes active.
    /// </summary>
    internal class FileTabsData : TabsData
    {
        public FileTabsData()
        {
            foreach (DocumentWindow window in AcadApp.DocumentWindowCollection)
                Tabs.Add(window.Document != null ? (WindowData)new DrawingWindowData(window) : new NonDrawingWindowData(window));
            AcadApp.DocumentManager.DocumentCreated += (sender, e) => Tabs.Add(new DrawingWindowData(e.Document.Window));
            AcadApp.DocumentManager.DocumentToBeDestroyed += (sender, e) => Tabs.Remove(FindTab(e.Document));
            AcadApp.DocumentManager.DocumentActivated += (sender, e) =>
            {
                DrawingWindowData tab = FindTab(e.Document);
                if (tab != null)
                    tab.IsSelected = true;
            };
        }

        private DrawingWindowData FindTab(Document document)
        {
            foreach (TabItemData tab in Tabs)
            {
                DrawingWindowData drawingTab = tab as DrawingWindowData;
                if (drawingTab != null && drawingTab.Document == document)
                    return drawingTab;
            }
            return null;
        }
    }

    /// <summary>
    /// The tab of a drawing's window, titled with the drawing's name less its extension. Activating
    /// it activates the drawing, or the named layout of it.
    /// </summary>
    internal class DrawingWindowData : WindowData
    {
        public DrawingWindowData(DocumentWindow docWindow)
        {
            DocWindow = docWindow;
            Document = docWindow.Document;
            IsReadOnly = Document.IsReadOnly;
            FileExists = System.IO.File.Exists(Document.Name);
            IsFileBased = true;
            HasTooltip = true;
            IsDrawingPartiallyLoaded = false;
            Title = Util.GetFileNameWithoutExtension(Document.Name, DocumentSwitchUtility.ExtensionsToRemoveList());
            Tooltip = Document.Name;
            IsSaveAllowed = true;
            IsSelected = Document.IsActive;
        }

        public Document Document { get; private set; }

        public override void Close()
        {
            QuickViewManagerUtility.CloseDocument(Document);
        }

        public override bool Activate(string layoutName, bool quickSwitch)
        {
            if (!string.IsNullOrEmpty(layoutName))
                return Util.ActivateLayout(Document, layoutName);
            AcadApp.DocumentManager.MdiActiveDocument = Document;
            return true;
        }

        public override bool IsActive(string layoutName)
        {
            return Document.IsActive && (string.IsNullOrEmpty(layoutName) || LayoutManager.Current.CurrentLayout == layoutName);
        }
    }

    public static class DocumentSwitchServices
    {
        /// <summary>
        /// Gives the tabs their data and lets the ribbon palette show or hide them as FILETABSTATE
        /// says. With the ribbon closed there is no place for the tabs and nothing is shown.
        /// </summary>
        public static void PlaceDocumentSwitchControl()
        {
            if (DataSource.Instance.DocumentGallery == null)
            {
                DataSource.Instance.DocumentGallery = new FileTabsData();
            }

            RibbonPaletteSet ribbonPaletteSet = RibbonServices.RibbonPaletteSet;
            if (ribbonPaletteSet != null && ribbonPaletteSet.Visible)
            {
                // The tabs stand in the palette's template, which WPF applies once the shown palette
                // is laid out.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Loaded, new Action(ribbonPaletteSet.UpdateFileTabDisplay));
            }
        }
    }
}

namespace Autodesk.AutoCAD.UserControls
{
    using Autodesk.AutoCAD.ViewModel;

    /// <summary>
    /// The tab strip of the open document windows; collapsed until FILETABSTATE shows it. A tab
    /// shows its title, is selected as its data is, and is dragged by DragDropManager.
    /// </summary>
    public class DocumentSwitchControl : TabControl
    {
        public DocumentSwitchControl()
        {
            Visibility = Visibility.Collapsed;
            Height = 24;
            DisplayMemberPath = "Title";
            ContentTemplate = new DataTemplate();
            IsVisibleChanged += DocumentSwitchControl_IsVisibleChanged;
        }

        /// <summary>
        /// The tabs take the shared file tabs data each time they are shown; the drag reads it as
        /// the tab control's DataContext.
        /// </summary>
        private void DocumentSwitchControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewModel.DocumentSwitch.FileTabsData data = DataSource.Instance.DocumentGallery as ViewModel.DocumentSwitch.FileTabsData;
            DataContext = data;
            ItemsSource = (IsVisible && data != null) ? data.Tabs : null;
        }

        /// <summary>
        /// A tab is selected when its data is, and the other way round; each tab is a drag source
        /// and a drop target.
        /// </summary>
        protected override void PrepareContainerForItemOverride(DependencyObject element, object item)
        {
            base.PrepareContainerForItemOverride(element, item);
            BindingOperations.SetBinding(element, TabItem.IsSelectedProperty, new Binding("IsSelected") { Source = item, Mode = BindingMode.TwoWay });
            DragDropManager.SetDragSourceAdvisor(element, new FileTabAdvisor(this));
            DragDropManager.SetDropTargetAdvisor(element, new FileTabAdvisor(this));
        }

        /// <summary>
        /// Lets a tab with draggable data be moved within the strip.
        /// </summary>
        private class FileTabAdvisor : IDragSourceAdvisor, IDropTargetAdvisor
        {
            private readonly UIElement mTopContainer;

            public FileTabAdvisor(UIElement topContainer)
            {
                mTopContainer = topContainer;
            }

            public UIElement SourceUI { get; set; }

            public UIElement TargetUI { get; set; }

            public DragDropEffects SupportedEffects
            {
                get { return DragDropEffects.Move; }
            }

            public DataObject GetDataObject(UIElement draggedElt)
            {
                return new DataObject(((FrameworkElement)draggedElt).DataContext);
            }

            public void FinishDrag(UIElement draggedElt, DragDropEffects finalEffects)
            {
            }

            public bool IsDraggable(UIElement dragElt)
            {
                TabItem tabItem = dragElt as TabItem;
                TabItemData data = tabItem == null ? null : tabItem.DataContext as TabItemData;
                return data != null && data.IsDraggable();
            }

            public bool IsValidDataObject(IDataObject obj)
            {
                return true;
            }

            public UIElement GetTopContainer()
            {
                return mTopContainer;
            }
        }
    }
}
