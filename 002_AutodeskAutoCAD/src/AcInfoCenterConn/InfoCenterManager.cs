/*
 * Wires the host application's information toolbar into the rest of the program. The constructor
 * creates or reuses the toolbar and subscribes to palette, profile, document and balloon events.
 * It also schedules a one-time flush of queued balloons and a startup check for a one-time
 * notification dialog. Values under the machine product registry key choose the toolbar style and
 * which buttons and menu items show, while a value under the user key records that the dialog was
 * already handled. Balloon requests reach the palette manager through ShowInfoBalloonHandler,
 * which builds their XAML with ConvertMessageToXaml, and search, launch and help events from the
 * palette are logged and passed to the host application.
 */
using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ExchangeServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.ExchangeXamlPalette;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.Windows;
using Microsoft.Win32;
using System;
using System.IO;
using System.Windows.Media;
using System.Xml;
using System.Text;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Windows.InfoCenterAcconn;
using System.Windows.Threading;
using System.Windows.Markup;
using System.Windows.Controls;
using System.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Owns the toolbar-side wiring; an instance should be disposed so the balloon subscription
    /// made in InitToolbar is removed.
    /// </summary>
    public class InfoCenterManager : IDisposable
    {
        /// <summary>
        /// Palette index that IcQueryHandler compares against; queries from that index are not
        /// posted as searches.
        /// </summary>
        private const int mExchangeIndex = 4;

        /// <summary>
        /// Palette manager whose search, launch and help events are handled here; it stays null
        /// when InitToolbar yields no toolbar, and ShowInfoBalloonHandler then drops every balloon.
        /// </summary>
        private PaletteMgr mInfoCenter = null;
        private ProductProfile mProdProfile = null;
        /// <summary>
        /// One-shot timer: its Tick handler stops it after the first run, so queued balloons are
        /// flushed once, about a second after construction.
        /// </summary>
        private DispatcherTimer mFlushBalloonQueueTimer = null;
        private CommCntrAcCon mCommCntrConn = null;

        private InfoToolbar mToolbar = null;
        /// <summary>
        /// Cleared by ToolbarFocusChanged once the toolbar no longer keeps focus, after which the
        /// host is told the toolbar size changed.
        /// </summary>
        private bool mTempRolloutActive = false;

        /// <summary>
        /// True while no drawing is open; the document event handlers use it to fill the Stay
        /// Connected menu on the first document and empty it when the last one closes.
        /// </summary>
        private bool mbIsZeroDoc = false;

        /// <summary>
        /// Holds the handler attached to the sign-in item; each opening of the drop-down while
        /// signed out replaces it.
        /// </summary>
        private SignInHandler mLoginHandler = null;

        public InfoCenterManager()
        {
            // The connection object is created first because InitToolbar passes it to the toolbar
            // factory.
            mCommCntrConn = new CommCntrAcCon();

            mProdProfile = mCommCntrConn.GetProductProfile();

            // InitToolbar must run before the palette subscriptions below, since they are attached
            // only when it produced a toolbar.
            InitToolbar();

            if (mToolbar != null)
            {
                mInfoCenter = ComponentManager.InfoCenterPaletteManager;
    
                mInfoCenter.ICQuery += new EventHandler<InfoToolbarItemClickedEventArgs>(IcQueryHandler);
                mInfoCenter.IcLaunch += new EventHandler<IcLaunchEventArgs>(IcLaunchHandler);
                mInfoCenter.HelpClicked += new EventHandler<HelpEventArgs>(InvokeHelp);
            }

            // A positive initial width recorded by the host is applied at once, which refreshes
            // the toolbar layout.
            InfoCenter ic = Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter;
            if (ic.mInitWidth > 0) {
                ToolbarResizeTo(ic.mInitWidth);
            }

            Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileChanged +=
                new ProfileEventHandler(CurrProfileChanged);

            // Balloons queued during startup are flushed one second from now by a single tick of
            // this timer.
            mFlushBalloonQueueTimer = new DispatcherTimer();
            mFlushBalloonQueueTimer.Tick += new EventHandler(FlushBalloonQueue);
            mFlushBalloonQueueTimer.Interval = new TimeSpan(0, 0, 1);
            mFlushBalloonQueueTimer.Start();

            // The balloon and dialog check are deferred through the startup UI callback; when
            // registration returns false they run at once instead, so they happen on either path.
            if (!Utils.RegisterStartupUiCallback(2.0, ShowInfoBalloon, 500))
            {
                ShowInfoBalloon();
            }
        }

        /// <summary>
        /// Runs once: the finally block stops the timer whatever happens, and any exception from
        /// the balloon manager is swallowed so the tick cannot disturb startup.
        /// </summary>
        void FlushBalloonQueue(object sender, EventArgs e)
        {
            // Shouldn't ever be a problem, but to be safe...
            try 
            {
                InfoBalloonManager mgr = InfoBalloonManager.GetManager();
                
                if (mgr != null)
                {
                    mgr.FlushQueue();
                }
            }
            catch (Exception) {	}

            finally {
                mFlushBalloonQueueTimer.Stop();
            }
        }

        void CurrProfileChanged(object sender, ProfileEventArgs e)
        {
            mCommCntrConn.OnCurrentProfileChanged();
        }

        /// <summary>
        /// Shows the ribbon migration balloon, then runs the one-time dialog check, either once
        /// startup UI is ready or immediately when the callback could not be registered.
        /// </summary>
        private void ShowInfoBalloon()
        {
            CUIRibbonMigrationBalloon.ShowInfoBalloon();

            CheckCommCenterForShorelineDialog();
        }

        /// <summary>
        /// Reads the product's machine-level settings key to build or reuse the toolbar and hook it
        /// into the host; values missing from the registry fall back to the defaults passed to
        /// ReadProperty.
        /// </summary>
        private void InitToolbar()
        {
            string rootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey adProductRootKey = Registry.LocalMachine.OpenSubKey(rootKey))
            {
                // InfoCenterStyle 0, also the default, selects the exchange variant of the toolbar
                // and any other value the classic one; when a toolbar already exists it is reused
                // and this setting has no effect.
                int toolbarType = (int) RibbonUtil.ReadProperty(adProductRootKey,
                    @"CadManagerControl\InfoCenter", "InfoCenterStyle", 0);
                if (ComponentManager.InfoCenterToolBar == null)
                {
                    if (toolbarType == 0)
                    {
                        ComponentManager.CreateExchangeInfoCenter(
                            Utils.GetApplicationFrameHWnd(), mCommCntrConn);
                    }
                    else
                    {
                        ComponentManager.CreateInfoCenter(
                            Utils.GetApplicationFrameHWnd(), mCommCntrConn);
                    }
                }

                mToolbar = ComponentManager.InfoCenterToolBar;

                InfoCenter ic = Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter;
                // The host calls ToolbarMoved and ToolbarResizeTo through these delegates when its
                // frame moves or resizes.
                ic.Host = ComponentManager.InfoCenterToolBarHost;
                ic.m_pToolbarMoveDelegate = new InfoToolbarMoveDelegate(
                    ToolbarMoved);
                ic.m_pToolbarResizeDelegate = new InfoToolbarResizeTo(
                    ToolbarResizeTo);

                mToolbar.ToolbarFocusChanged += new EventHandler<EventArgs>(
                    ToolbarFocusChanged);

                // Every balloon request raised through the balloon manager reaches
                // ShowInfoBalloonHandler; Dispose removes this subscription.
                InfoBalloonManager mgr = InfoBalloonManager.GetManager();
               
                mgr.OnShowInfoBalloon += new ShowInfoBalloonDelegate(
                    ShowInfoBalloonHandler);

                // A default icon for task dialogs is filled in only when none was set, so an icon
                // set elsewhere is kept.
                if (Autodesk.Windows.TaskDialog.DefaultWindowIcon == null)
                {
                    Autodesk.Windows.TaskDialog.DefaultWindowIcon = Visuals.ApplicationIcon;
                }

                // Captured before the menu is loaded: with no drawing open, the Stay Connected
                // menu starts empty.
                mbIsZeroDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 0;

                int readState = (int) RibbonUtil.ReadProperty(adProductRootKey,
                    @"CadManagerControl\InfoCenter", "EnableCADConnecting", 0);
                // Document tracking and the Stay Connected menu are set up only when the setting
                // is not FalseType and there are menu items to copy; otherwise the document events
                // are never hooked.
                if (readState != (int) FalseTrueType.FalseType &&
                    RibbonContent.StayConnectedButtonItems != null && RibbonContent.StayConnectedButtonItems.Count != 0)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated +=
                        new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed +=
                        new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
                    LoadStayConnectedMenu(!mbIsZeroDoc);
                }

                //Default tooltip of StayConntectedButton
                CommandToolTipData m_tooltipTitle = new CommandToolTipData();
                m_tooltipTitle.Title = ResxResource.GetString("TT_StayConnectedButtonTitle");
                m_tooltipTitle.BasicContent = string.Format(ResxResource.GetString("TT_StayConnectedButtonContent"),
                    HostApplicationServices.Current.Product);
                mToolbar.StayConnectedButton.ToolTip = ToolTipUtil.CreateToolTip(m_tooltipTitle);

                readState = (int)RibbonUtil.ReadProperty(adProductRootKey,
                    @"CadManagerControl\CommunicationCenter", "MaintenancePatchNotificationOption", 
                    (int)FalseTrueType.TrueType);
                // The live update entry on the Stay Connected button is hidden only when the
                // option reads 3; the TrueType default and every other value keep it visible.
                mToolbar.IsLiveUpdateVisibleOnStayConnectedButton = (readState != 3);

                mToolbar.IsExchangeButtonVisible = ExchangeSettings.IsButtonVisible;

                // Hooks sign-in each time the login drop-down opens; see
                // WebServicesLoginButton_DropDownOpened.
                mToolbar.WebServicesLoginButton.DropDownOpened +=
                                                        new EventHandler<EventArgs>(WebServicesLoginButton_DropDownOpened);
            }
        }

        //Event handler fired when sign in bubble is showing.
        //Make sure signing in without triggering the toolbar
        void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
        {
            // Once signed in there is nothing to do, so the item keeps its current handler.
            if (WSUtils.IsLoggedIn())
                return;

            WebServicesLoginButton login = sender as WebServicesLoginButton;
            if (login == null)
                return;
            // Scans the drop-down for the sign-in entry; only the first match that is a
            // RibbonMenuItem gets the handler, and a fresh SignInHandler replaces the previous one
            // in mLoginHandler on every opening.
            for (int i = 0; i < login.Items.Count; i++)
            {
                if (login.Items[i].Id == "ID_SIGN_IN")
                {
                    RibbonMenuItem item = login.Items[i] as RibbonMenuItem;
                    if (item != null)
                    {
                        if (item.Id == "ID_SIGN_IN")
                        {
                            mLoginHandler = new SignInHandler();
                            item.CommandHandler = mLoginHandler;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Always empties the menu first, so false leaves it blank and true replaces its contents
        /// with a copy of the ribbon content items rather than appending.
        /// </summary>
        private void LoadStayConnectedMenu(bool bShowItems)
        {
            mToolbar.StayConnectedButtonItems.Clear();
            if (bShowItems)
            {
                mToolbar.StayConnectedButtonItems.CopyFrom(RibbonContent.StayConnectedButtonItems);
            }
        }

        private void DocumentManager_DocumentActivated(
            object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // Both conditions hold only when the first drawing opens after none were open: going
            // from 0 to 1 document fills the menu, while opening a second one leaves it as is.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1 &&
                mbIsZeroDoc)
            {
                mbIsZeroDoc = false;
                LoadStayConnectedMenu(true);
            }
        }

        private void DocumentManager_DocumentToBeDestroyed(
            object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            // The count still includes the closing document, so 1 here means the last drawing is
            // about to close and the menu is emptied.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1)
            {
                mbIsZeroDoc = true;
                LoadStayConnectedMenu(false);
            }
        }

        public InfoToolbar Toolbar
        {
            get { return mToolbar; }
        }

        public PaletteMgr PaletteManager
        {
            get
            {
                // The palette manager is initialized lazily on first access; later reads return it
                // directly.
                if (!mInfoCenter.Initialized)
                {
                    mInfoCenter.Initialize();
                }

                return mInfoCenter;
            }
        }

        private void ToolbarFocusChanged(object sender, EventArgs e)
        {
            InfoCenter ic = Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter;

            // Mirrors the toolbar's focus state into the host each time it changes.
            ic.KeepFocus = mToolbar.KeepFocus;

            // The flag is cleared before the size-changed notification so that the notification is
            // sent only once per release of focus.
            if (!mToolbar.KeepFocus && mTempRolloutActive)
            {
                mTempRolloutActive = false;

                ic.InfoToolbarSizeChanged(false);
            }
        }

        private void ToolbarMoved()
        {
            if (mToolbar != null)
            {
                mToolbar.Moved();
            }
        }

        private void ToolbarResizeTo(int width)
        {
            if (mToolbar != null)
            {
                mToolbar.Refresh();
            }
        }

        private void ShowInfoBalloonHandler(object sender,
            InfoBalloonEventArgs args)
        {
            // Balloons are dropped when no palette manager exists, which happens when no toolbar
            // was created.
            if (mInfoCenter == null || args == null)
            {
                return;
            }

            // Three paths: a ready XAML fragment is passed through, an in-memory ImageSource is
            // inserted into a parsed element tree, and otherwise the image, if any, goes into the
            // template as a URI string.
            if (args.UseXaml)
            {
                mInfoCenter.ShowBalloon(args.MessageID, args.AppName,
                    args.Title, args.XamlFragment);
            }
            else
            {
                if (args.ImageSource != null)
                {
                    try
                    {
                        // The no-image template is used here because the picture is added
                        // afterwards as an Image element rather than by URI.
                        string xaml = ConvertMessageToXaml(args.MainMessage,
                            args.DetailMessage, null);
                        XmlTextReader xmlReader = new XmlTextReader(new StringReader(xaml));
                        // XamlReader.Load turns the template text into live elements so that the
                        // image can be inserted.
                        FrameworkElement element = (FrameworkElement) XamlReader.Load(xmlReader);
                        xmlReader.Close();

                        if (element == null)
                        {
                            return;
                        }
                        if (element is StackPanel)
                        {
                            StackPanel sp = element as StackPanel;
                            // Expects the root panel's second child to be a StackPanel; index 0
                            // puts the image above that panel's text, and if the child is missing
                            // the resulting exception is caught below and no balloon is shown.
                            StackPanel sp1 = sp.Children[1] as StackPanel;

                            Image img = new Image();
                            img.Stretch = System.Windows.Media.Stretch.Fill;
                            img.Margin = new Thickness(0.0, 5.0, 0.0, 5.0);
                            img.Source = args.ImageSource;

                            sp1.Children.Insert(0, img);
                        }

                        // The element is shown even when its root is not a StackPanel, just
                        // without the image.
                        mInfoCenter.ShowBalloon(args.MessageID, args.AppName,
                            args.Title, element);
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    // Image is converted to a string with ToString and used as the image URI; a
                    // null Image selects the no-image template.
                    string msg = ConvertMessageToXaml(args.MainMessage,
                        args.DetailMessage,
                        args.Image == null ? null :
                        args.Image.ToString());

                    // A null result means the template resource was missing, so no balloon is
                    // shown.
                    if (msg == null)
                    {
                        return;
                    }

                    mInfoCenter.ShowBalloon(args.MessageID, args.AppName,
                        args.Title, msg);
                }
            }
        }

        /// <summary>
        /// Builds balloon XAML by filling a template stored as bytes in the resources: with an
        /// image URI, {0} is the image, {1} the main message and {2} the detail; without one, {0}
        /// is the main message and {1} the detail. Returns null when the resource is absent.
        /// </summary>
        internal string ConvertMessageToXaml(string mainMessage, string detailMessage, string imageUri)
        {
            if (imageUri != null)
            {
                byte[] dykTemplate = ResxResource.GetObject("DykTemplate") as byte[];
                if (dykTemplate == null)
                {
                    return null;
                }

                // The bytes are decoded as ASCII, so any non-ASCII byte in the template becomes a
                // question mark.
                string templateXaml = System.Text.Encoding.ASCII.GetString(dykTemplate);
                if (templateXaml == null)
                {
                    return null;
                }

                // The messages are inserted as given, so they must already be valid inside XAML;
                // for example, a main message of "Try it" simply replaces {1}.
                return String.Format(templateXaml, imageUri, mainMessage, detailMessage);
            }
            else
            {
                byte[] noImageDykTemplate = ResxResource.GetObject("DykTemplateNoImage") as byte[];
                if (noImageDykTemplate == null)
                {
                    return null;
                }

                string noImageTemplateXaml = System.Text.Encoding.ASCII.GetString(noImageDykTemplate);
                if (noImageTemplateXaml == null)
                {
                    return null;
                }

                return String.Format(noImageTemplateXaml, mainMessage, detailMessage);
            }
        }

        /// <summary>
        /// Shows a one-time notification dialog taken from the downloaded message file, guarded by
        /// a value under the user's product registry key.
        /// </summary>
        internal void CheckCommCenterForShorelineDialog()
        {
            string rootKey = HostApplicationServices.Current.UserRegistryProductRootKey;
            string program = HostApplicationServices.Current.Program;
            string commCentrFile = Path.Combine(
                HostApplicationServices.Current.LocalRootFolder, @"WebServices\WsCommCntrData.xml");

            // Only the two program names checked here take part; any other host program returns
            // without touching the registry.
            if (!program.Equals("acad") && !program.Equals("acadlt"))
            {
                return;
            }

            using (RegistryKey userProductRootKey = Registry.CurrentUser.OpenSubKey(rootKey, false))
            {
                if (userProductRootKey == null)
                {
                    return;
                }

                // Any stored value ends the check, whether it records a shown dialog or an earlier
                // failure.
                object val = userProductRootKey.GetValue("DidDisplayShorelineDialog");
                if (val != null)
                {
                    return;
                }
            }

            // When the file does not exist yet, nothing is recorded, so the check repeats on the
            // next start.
            if (!File.Exists(commCentrFile))
            {
                return;
            }

            try
            {
                XmlDocument doc = new XmlDocument();
                // With no resolver, external entities and DTDs referenced by the file are not
                // fetched while loading.
                doc.XmlResolver = null;
                doc.Load(commCentrFile);
                XmlNodeList nodeList = doc.GetElementsByTagName("message");
                foreach (XmlNode node in nodeList)
                {
                    XmlAttributeCollection nodeAttribList = node.Attributes;
                    XmlAttribute nameAttrib = nodeAttribList.GetNamedItem("Name") as XmlAttribute;
                    XmlAttribute urlAttrib = nodeAttribList.GetNamedItem("TargetURL") as XmlAttribute;
                    // The first message whose Name contains "Shoreline" and that has a TargetURL
                    // is shown, with its name as the window title and its URL as the page to
                    // display.
                    if (nameAttrib != null && nameAttrib.Value.Contains("Shoreline") && urlAttrib != null)
                    {
                        ShorelineNotificationDialog dlg = new ShorelineNotificationDialog()
                        {
                            WindowTitle = nameAttrib.Value,
                            DisplayUrl = urlAttrib.Value,
                        };
                        // ShowDialog blocks until the user closes the dialog, so the flag below is
                        // written only afterwards.
                        dlg.ShowDialog();

                        // Persist that we did display this once already.
                        using (RegistryKey userProductRootKey = Registry.CurrentUser.OpenSubKey(rootKey, true))
                        {
                            if (userProductRootKey != null)
                            {
                                userProductRootKey.SetValue("DidDisplayShorelineDialog", (int)FalseTrueType.TrueType);
                            }
                        }
                        return; //we only need check for the first message
                    }
                }
            }
            catch (System.Exception)
            {
                // Any failure while loading or reading the file stores 2; because any stored value
                // ends the check, this also stops later checks.
                using (RegistryKey userProductRootKey = Registry.CurrentUser.OpenSubKey(rootKey, true))
                {
                    if (userProductRootKey != null)
                    {
                        userProductRootKey.SetValue("DidDisplayShorelineDialog", 2);
                    }
                }
            }
        }

        /// <summary>
        /// Only events whose sender is an InfoToolbar and whose palette index is 0 pass; each query
        /// is logged and then posted to the host's search.
        /// </summary>
        public void IcQueryHandler(object sender, InfoToolbarItemClickedEventArgs e)
        {             
            if (!(sender is InfoToolbar) || e.PaletteIndex != 0)
                return;

            CipUtils.Instance().LogIcQuery(e.QueryText, e.PaletteIndex);
            if (e.PaletteIndex != mExchangeIndex)
            {
                Autodesk.AutoCAD.ApplicationServices.Application
                                    .PostSearchQuery(e.QueryText);
            }


        }

        public void IcLaunchHandler(object sender, IcLaunchEventArgs e)
        {
            // Records the launch details; nothing else happens here.
            Autodesk.AutoCAD.Internal.CipUtils.Instance().LogIcLaunch(e.mIcType, e.mGroup, e.mCategory, e.mTitle, e.mUrl);
        }

        internal void InvokeHelp(object sender, HelpEventArgs e)
        {
            // Topics in a compiled help file are looked up by keyword without the .htm extension;
            // other requests go by URI with an empty keyword.
            if (e.IsChmFile)
            {
                string helpKeyword = e.Topic;
                FileInfo fi = new FileInfo(helpKeyword);
                // The launch source is recorded before help is invoked.
                CipUtils.Instance().SetUaLaunchType("InfoCenter");

                // Example: for the topic "files/line.HTM" the extension matches
                // case-insensitively, LastIndexOf finds it at 10 and Remove(10, 4) leaves
                // "files/line"; a .html topic has a different extension and passes unchanged.
                if (fi.Extension.Equals(".htm", StringComparison.InvariantCultureIgnoreCase))
                {
                    int index = helpKeyword.LastIndexOf(".htm", StringComparison.OrdinalIgnoreCase);
                    helpKeyword = helpKeyword.Remove(index, 4);
                }

                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(e.ChmFilename, helpKeyword);
            }
            else
            {
                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(e.Uri, string.Empty);
            }
        }


        #region IDisposable Members

        public void Dispose()
        {
            // Disposes the palette manager, then detaches the balloon handler; the new delegate
            // removes the earlier one because delegates compare equal by target and method.
            mInfoCenter.Dispose();

            InfoBalloonManager mgr = InfoBalloonManager.GetManager();

            if (mgr != null)
            {
                mgr.OnShowInfoBalloon -= new ShowInfoBalloonDelegate(ShowInfoBalloonHandler);
            }
        }

        #endregion
    }
}
