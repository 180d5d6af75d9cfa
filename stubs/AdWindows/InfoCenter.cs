// Stand-in for the UI library AdWindows, namespaces Autodesk.Internal.InfoCenter and
// Autodesk.Private.InfoCenter: the InfoCenter toolbar, palette manager and their events, only with the
// members that the files of 002_AutodeskAutoCAD use, written from those callers. Objects keep the values
// set on them. Compiled only (WPF); not the library.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.Windows;

namespace Autodesk.Private.InfoCenter
{
    internal static class NamespaceMarker { }
}

namespace Autodesk.Internal.InfoCenter
{
    public enum WebServicesAnimationType { DataSync }

    public class WebServicesLoginButton : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsLoggedIn { get; set; }
        public event EventHandler<EventArgs> DropDownOpened;
        public void StopAnimation(WebServicesAnimationType type) { }
    }

    public class InfoToolbar
    {
        public bool IsEnabled { get; set; } = true;
        public WebServicesLoginButton WebServicesLoginButton { get; } = new WebServicesLoginButton();
    }

    public class BalloonFunctionClickedEventArgs : EventArgs
    {
    }

    public class InfoToolbarItemClickedEventArgs : EventArgs
    {
        public int PaletteIndex { get; set; }
    }

    public class IcLaunchEventArgs : EventArgs
    {
    }

    public class PaletteMgr
    {
        public bool Initialized { get; private set; }
        public event EventHandler<InfoToolbarItemClickedEventArgs> ICQuery;
        public event EventHandler<IcLaunchEventArgs> IcLaunch;
        public void Initialize() { Initialized = true; }
    }
}
