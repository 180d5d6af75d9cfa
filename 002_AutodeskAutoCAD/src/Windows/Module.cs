/*
 * Registers an extension application that wires the add-in into the host on start-up and ends the
 * download service on shutdown. Start-up runs in a fixed order: the ribbon host service, then the
 * info center, then the download service, the dock sites and the live-preview manager. Two static
 * properties load shared XAML resource dictionaries on first access and return the cached object
 * afterwards.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Controls;


using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Layout;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.LivePreview;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using System.Windows.Resources;

[assembly: ExtensionApplication(typeof(Autodesk.AutoCAD.Windows.Module))]

namespace Autodesk.AutoCAD.Windows
{
    internal class Module : IExtensionApplication
    {
        internal static ResourceDictionary mRibbonResourceDictionary = null;
        private static ResourceDictionary mResourceDictionary = null;

        internal static ResourceDictionary Resources
        {
            get
            {
                if (mResourceDictionary == null)
                {
                    Uri uri = new Uri("/AcWindows;component/Resources/Resource.xaml", UriKind.Relative);
                    mResourceDictionary = (ResourceDictionary)System.Windows.Application.LoadComponent(uri); 
                }
                return mResourceDictionary;
            }
        }

        internal static ResourceDictionary RibbonResources
        {
            get
            {
                if (mRibbonResourceDictionary == null)
                {
                    Uri uri = new Uri("/AcWindows;component/Ribbon/AcControls.xaml", UriKind.Relative);
                    mRibbonResourceDictionary = (ResourceDictionary)System.Windows.Application.LoadComponent(uri);
                }
                return mRibbonResourceDictionary;
            }
        }

        public void Initialize()
        {
			// Runs first, so the command handler, host service and application window are set on
			// the component manager before the later start-up steps run.
			ComponentHostService.Initialize();
			// The application menu needs the component manager set above; an empty product name
			// makes the menu take the host's product name.
			Autodesk.AutoCAD.Internal.Windows.MenuServices.Initialize(null, 9);
            Autodesk.AutoCAD.AcInfoCenterConn.AcInfoCenterConn.LoadInfoCenter();
			// The toolbar adds its cloud entry to the info center's sign-in button, so it loads after
			// the info center; the sync menu items wait for the first Idle.
			Autodesk.AutoCAD.Internal.Windows.QuickAccessToolbarService.LoadQuickAccessToolbar();
			Autodesk.AutoCAD.Windows.Sync.SyncService.Initialize();
            MLibDownloadHelper.RegisterTimerCallback(); 
			// Tries to defer the download service start until the host UI is up; if registration
			// returns false, the service starts right away, so it starts in both cases.
			if (Utils.RegisterStartupUiCallback(3.0, new UiCallback(MLibDownloadHelper.DownloadServiceStartUp), 500)==false)
			{
				MLibDownloadHelper.DownloadServiceStartUp();
			}

            //register dock sites
            DockService.RegisterDockSite(AnchorArea.Instance);
            DockService.RegisterDockSite(MainframeDockSite.Instance);

            PreviewContextManager.Initialize();
        }

        /// <summary>
        /// Undoes only the download service start; the event subscriptions made during start-up
        /// stay in place.
        /// </summary>
        public void Terminate()
        {
            MLibDownloadHelper.DownloadServicEndUp();
        }
    }

   
}
