/*
 * Connects the ribbon component library to the host. A one-time static setup installs the command
 * handler, this host service and the main window handle on the component manager, and subscribes
 * static handlers to host and dispatcher events. Those handlers save hideable-dialog settings on
 * profile save, lock the info center toolbar and system buttons during customization mode, swallow
 * certain keys while key tips show, and log executed ribbon, toolbar and menu items. The instance
 * method opens help for a sender.
 */
using System.Windows.Interop;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using AcUtils=Autodesk.AutoCAD.Internal.Utils;
using System;
using System.Windows.Data;
using System.Windows.Controls;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Internal;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.Internal.Windows;
using System.Windows;
using Core = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Win32 = Autodesk.AutoCAD.Ribbon.Win32;

namespace Autodesk.AutoCAD.Windows
{
	//------------ Impliment IComponentHostService-
	//IComponentHostService implimentation allows Autodesk.Windows.dll to be completely decoupled
	//from AutoCAD.  Any customization for Autodesk.Windows' behavior should be impliments in
	//IComponentHostService - like showing/hide dialogs, registering for esc, activating outside documents, etc...

	class ComponentHostService : IComponentHostService
	{
		/// <summary>
		/// One-shot suppression flag: when true, the next ItemExecuted event is ignored and the
		/// flag is cleared; Initialize resets it to false.
		/// </summary>
		public static bool LogCIPExecutedEvent
		{
			get;
			set;
		}
		/// <summary>
		/// Must run once: every call creates new handler objects and adds another subscription to
		/// each event, so a second call would make each handler run twice.
		/// </summary>
		internal static void Initialize()
		{
			Autodesk.Windows.ComponentManager.CommandHandler = new RibbonCommandHandler();
			Autodesk.Windows.ComponentManager.HostService = new ComponentHostService();
			Autodesk.Windows.ComponentManager.ApplicationWindow = Autodesk.AutoCAD.ApplicationServices.
				Application.NonInPlaceMainWindow.Handle;
            // The settings loaded here are written back by the handler subscribed below each time
            // the current profile is saved.
            ProfileManager.LoadHideableDialogSettingsDictionary();
			Core.UserConfigurationManager.CurrentProfileSaving += new ProfileEventHandler(UserConfigurationManager_CurrentProfileSaving);
            Autodesk.AutoCAD.ApplicationServices.Application.BeginCustomizationMode += AcadApplication_BeginCustomizationMode;
            Autodesk.AutoCAD.ApplicationServices.Application.EndCustomizationMode += AcadApplication_EndCustomizationMode;
			ComponentDispatcher.ThreadFilterMessage += new ThreadMessageEventHandler(ComponentDispatcher_ThreadFilterMessage);
            ComponentManager.ItemExecuted += ComponentManager_ItemExecuted;
            LogCIPExecutedEvent = false;
		}

        /// <summary>
        /// Disables the info center toolbar, when it exists, and the system buttons while
        /// customization mode is on; the end handler below re-enables both.
        /// </summary>
        static void AcadApplication_BeginCustomizationMode(object sender, EventArgs e)
        {
            if (ComponentManager.InfoCenterToolBar != null)
                ComponentManager.InfoCenterToolBar.IsEnabled = false;
            AcUtils.EnableSysButtons(false);
        }
        static void AcadApplication_EndCustomizationMode(object sender, EventArgs e)
        {
            if (ComponentManager.InfoCenterToolBar != null)
                ComponentManager.InfoCenterToolBar.IsEnabled = true;
            AcUtils.EnableSysButtons(true);
        }

		/// <summary>
		/// Acts only on key-down messages while key tips are visible and the application menu is
		/// closed. Escape is marked handled and reposted to the same window as a character message
		/// with the same parameters. The navigation and editing keys listed are marked handled and
		/// dropped. Every other key passes through untouched.
		/// </summary>
		static void ComponentDispatcher_ThreadFilterMessage(ref MSG msg, ref bool handled)
		{
            if(!ComponentManager.ApplicationMenu.IsOpen &&
                    ComponentManager.AreKeyTipsVisible &&
                    msg.message == (int)WM._KEYDOWN)
            {
                switch (msg.wParam.ToInt32())
                {
                    case (int)VirtualKeys.VK_ESCAPE:
                        handled = true;
                        Win32.PostMessage(msg.hwnd, (int)WM._CHAR, msg.wParam, msg.lParam);
                        break;
                    case (int)VirtualKeys.VK_BACK:
                    case (int)VirtualKeys.VK_TAB:
                    case (int)VirtualKeys.VK_RETURN:
                    case (int)VirtualKeys.VK_PRIOR:
                    case (int)VirtualKeys.VK_NEXT:
                    case (int)VirtualKeys.VK_END:
                    case (int)VirtualKeys.VK_HOME:
                    case (int)VirtualKeys.VK_LEFT:
                    case (int)VirtualKeys.VK_UP:
                    case (int)VirtualKeys.VK_RIGHT:
                    case (int)VirtualKeys.VK_DOWN:
                    case (int)VirtualKeys.VK_INSERT:
                    case (int)VirtualKeys.VK_DELETE:
                        handled = true;
                        break;
                }
            }
		}

		static void UserConfigurationManager_CurrentProfileSaving(object sender, ProfileEventArgs e)
		{
			try
			{
				ProfileManager.SaveHideableDialogSettingsDictionary();
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Tries external help by the topic from HelpInformation first. Only when that returns
		/// false does it set the CipUtils launch type to "Tooltip" (if the instance is operational)
		/// and open the host help with the source and topic. In every case it then records whether
		/// the sender was a tooltip.
		/// </summary>
		public void InvokeHelp(object sender)
		{
			Autodesk.Internal.Windows.ToolTip toolTip = sender as Autodesk.Internal.Windows.ToolTip;
			HelpInformation info = new HelpInformation(sender);
			if (!Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelpForExternal(info.Topic))
			{
                CipUtils instance = CipUtils.Instance();
                if (instance.IsOperational())
                {
                    instance.SetUaLaunchType("Tooltip");
                }
                Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(info.Source, info.Topic);
			}
            AcadToolTip.SetToolTipProcessedHelp(toolTip != null);
		}

        static void ComponentManager_ItemExecuted(object sender, RibbonItemExecutedEventArgs e)
        {
            // When LogCIPExecutedEvent is set, skip this event to avoid duplicate logs
            if (LogCIPExecutedEvent)
            {
                LogCIPExecutedEvent = false;
                return;
            }

            // Return if Event or CIPUtils handler are null
            if (e == null || CipUtils.Instance() == null)
            {
                return;
            }

            // These stay empty when the item is neither type, or when a command item has no
            // handler binding; such items are still logged as native.
            string commandId = "";
            string commandName = "";
            bool isNativeUICommand = true;

            if (e.Item is RibbonCommandButton)
            {
                RibbonCommandButton ribbonCommandButton = e.Item as RibbonCommandButton;
                commandName = ribbonCommandButton.Macro;
                commandId = ribbonCommandButton.Id;
            }
            else if (e.Item is RibbonCommandItem)
            {
                RibbonCommandItem ribbonCommandItem = e.Item as RibbonCommandItem;
                // A bound item is logged under its binding path and marked non-native. For
                // example, a path "Open" logs name "Open" with isNativeUICommand false. A binding
                // that is not a Binding, or that has no path, leaves the name empty but still
                // records the id.
                if(ribbonCommandItem.CommandHandlerBinding != null)
                {
                    Binding commandHandlerBinding = ribbonCommandItem.CommandHandlerBinding as Binding;
                    if (commandHandlerBinding != null && commandHandlerBinding.Path != null)
                    {
                        commandName = commandHandlerBinding.Path.Path;
                    }
                    commandId = ribbonCommandItem.Id;
                    isNativeUICommand = false;
                }
            }

            // Based on quickaccesstoolbar/ribbon/applicationmenu, raise the respective log event
            if (e.ItemHost == RibbonItemHost.Ribbon)
            {
                // Only ribbon events carry tab and panel titles, each left empty when missing.
                // Toolbar and menu events log the id and name instead, and items from any other
                // host are not logged.
                string tabName = "";
                if (e.Tab != null)
                {
                    tabName = e.Tab.Title;
                }

                string panelName = "";
                if (e.Panel != null && e.Panel.Source != null)
                {
                    panelName = e.Panel.Source.Title;
                }
                RibbonUtil.LogRibbonExecutedCIPEvent(commandName, tabName, panelName, isNativeUICommand);
            }
            else if (e.ItemHost == RibbonItemHost.QuickAccessToolBar)
            {
                RibbonUtil.LogQuickAccessToolbarExecutedCIPEvent(commandId, commandName);
            }
            else if (e.ItemHost == RibbonItemHost.ApplicationMenu)
            {
                RibbonUtil.LogApplicationMenuExecutedCIPEvent(commandId, commandName);
            }
        }
	}
}
