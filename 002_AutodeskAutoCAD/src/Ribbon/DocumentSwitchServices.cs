/*
 * File tabs (document switching). The tab strip, DocumentSwitchControl, stands in the ribbon's dock
 * container below the ribbon (see RibbonControlDockContainer.xaml) and lists the open documents of
 * the shared FileTabsData. FILETABSTATE says whether the tabs are shown: the FILETAB and FILETABCLOSE
 * commands change it and the ribbon palette follows it (RibbonPaletteSet.UpdateFileTabDisplay). The
 * ribbon commands call PlaceDocumentSwitchControl whenever the ribbon is shown or hidden.
 */
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using Autodesk.AutoCAD.Ribbon;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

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
    /// The data of the file tabs: the open documents, as the document manager lists them.
    /// </summary>
    public class FileTabsData
    {
        public IEnumerable Documents
        {
            get { return AcadApp.DocumentManager; }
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
    /// The tab strip of the open documents; collapsed until FILETABSTATE shows it.
    /// </summary>
    public class DocumentSwitchControl : ItemsControl
    {
        public DocumentSwitchControl()
        {
            Visibility = Visibility.Collapsed;
            Height = 24;
            DisplayMemberPath = "Name";
            IsVisibleChanged += DocumentSwitchControl_IsVisibleChanged;
        }

        /// <summary>
        /// The tabs read the open documents from the shared file tabs data each time they are shown.
        /// </summary>
        private void DocumentSwitchControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ViewModel.DocumentSwitch.FileTabsData data = DataSource.Instance.DocumentGallery as ViewModel.DocumentSwitch.FileTabsData;
            ItemsSource = (IsVisible && data != null) ? data.Documents : null;
        }
    }
}
