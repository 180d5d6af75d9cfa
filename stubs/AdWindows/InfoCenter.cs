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

    public partial class WebServicesLoginButton : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
        public bool IsLoggedIn { get; set; }
        public event EventHandler<EventArgs> DropDownOpened;
        public void StopAnimation(WebServicesAnimationType type) { }
    }

    public partial class InfoToolbar
    {
        public bool IsEnabled { get; set; } = true;
        public bool KeepFocus { get; set; }
        public bool IsExchangeButtonVisible { get; set; }
        public bool IsLiveUpdateVisibleOnStayConnectedButton { get; set; }
        public WebServicesLoginButton WebServicesLoginButton { get; } = new WebServicesLoginButton();
        public RibbonItem StayConnectedButton { get; } = new RibbonItem();
        public RibbonItemCollection StayConnectedButtonItems { get; } = new RibbonItemCollection();
        public event EventHandler<EventArgs> ToolbarFocusChanged;
        public void Moved() { }
        public void Refresh() { }
    }

    public partial class ProductProfile
    {
        public string UserDataFilePath { get; set; }
        public string ProductHKCUPath { get; set; }
        public string ProductHKLMPath { get; set; }
        public string Locale { get; set; }
        public string SerialNumber { get; set; }
        public string ProductPath { get; set; }
        public string ProductMsiGuid { get; set; }
        public string ProductNameVersion { get; set; }
        public string ProductName { get; set; }
        public string ProductLine { get; set; }
        public string Release { get; set; }
    }

    // What the InfoCenter asks of the product it runs in.
    public interface ICommunicationCenterConnector
    {
        ProductProfile GetProductProfile();
        string ProductRootKey { get; }
        string SubAwareClientInfo { get; }
        void LaunchSubAwareModule(short resReqId, string courseId, string moduleId);
        System.Globalization.CultureInfo CurrentUICulture();
        string CurrentProfileKey { get; }
    }

    public partial class BalloonFunctionClickedEventArgs : EventArgs
    {
    }

    public delegate void BalloonFunctionClickedEventHandler(object sender, BalloonFunctionClickedEventArgs e);

    public partial class InfoToolbarItemClickedEventArgs : EventArgs
    {
        public int PaletteIndex { get; set; }
        public string QueryText { get; set; }
    }

    public partial class IcLaunchEventArgs : EventArgs
    {
        public string mCategory;
        public string mGroup;
        public string mIcType;
        public string mTitle;
        public string mUrl;
    }

    public partial class HelpEventArgs : EventArgs
    {
        public bool IsChmFile { get; set; }
        public string ChmFilename { get; set; }
        public string Topic { get; set; }
        public string HTM { get; set; }
        public string Uri { get; set; }
    }

    // The InfoCenter's balloons and events. A shown balloon is recorded by its message id.
    public partial class PaletteMgr : IDisposable
    {
        public bool Initialized { get; private set; }
        public List<string> ShownBalloons { get; } = new List<string>();

        /// <summary>
        /// Nothing in this stub raises ICQuery, IcLaunch or HelpClicked, so handlers added to them
        /// never run. In the library, the InfoCenter raises them when the user acts in it.
        /// </summary>
        public event EventHandler<InfoToolbarItemClickedEventArgs> ICQuery;
        public event EventHandler<IcLaunchEventArgs> IcLaunch;
        public event EventHandler<HelpEventArgs> HelpClicked;

        public void Initialize() { Initialized = true; }

        /// <summary>
        /// Both ShowBalloon overloads only add the message id to ShownBalloons and show nothing. In
        /// the library, InfoCenter shows a balloon notification. Neither overload here ever calls
        /// the clicked handler.
        /// </summary>
        public void ShowBalloon(string messageId, string appName, string title, object content) { ShownBalloons.Add(messageId); }

        public void ShowBalloon(string messageId, string appName, string title, string message, string action, BalloonFunctionClickedEventHandler clicked) { ShownBalloons.Add(messageId); }

        public void CloseBalloon(string messageId) { ShownBalloons.Remove(messageId); }

        public void Dispose() { Initialized = false; }
    }
}
