/*
 * Supplies ribbon support types for the AutoCAD host: enums for sender and host event kinds, an
 * event-args class carrying the event kind, WPF value converters, and a static Util helper class.
 * The hatch island-style converter does its work in ConvertBack, turning a selected index into a
 * -hatchedit command string that it queues to the editor. Util provides visual-tree search, button
 * and menu construction, and two RunCommand variants that prefix cancel characters before sending
 * a command. Both RunCommand variants finish by calling CIPClickedLog when given a non-empty
 * value.
 */
using System;
using System.Windows;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Private.Windows;
using Autodesk.Windows;
using System.Windows.Data;
using System.Globalization;
using System.Windows.Controls;
using Autodesk.AutoCAD.Internal.Windows.InfoCenter;
using Autodesk.AutoCAD.Internal.PropertyInspector;
using Autodesk.Internal.InfoCenter;
using RibbonControl = Autodesk.Windows.RibbonControl;
using RibbonTab = Autodesk.Windows.RibbonTab;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    #region enums

    internal enum SenderType
    {
        Ribbon,
        ApplicationMenu
    }

    #endregion // enums

    #region Ribbon Event Args

    /// <summary>
    /// Members are numbered 1 through 10 with no 0, so a freshly constructed AcadHostEventArgs has
    /// an EventType that matches no named member.
    /// </summary>
    internal enum AcadHostEventType
    {
        DocumentCreated = 1,
        DocumentBecameCurrent = 2,
        DocumentActivated = 3,
        DocumentToBeDestroyed = 4,
        DocumentDestroyed = 5,
        LayoutSwitched = 6,
        IPEUpdateUI = 7,
        CellSelected = 8,
        SystemVariableChanged = 9,
		AcadApplicationIdle = 10,
	}

    internal class AcadHostEventArgs : Autodesk.Internal.Windows.HostEventArgs
    {
        public AcadHostEventArgs()
            : base()
        {
        }

        public AcadHostEventArgs(bool bStopIfHandled)
            : base(bStopIfHandled)
        {
        }

        private AcadHostEventType mnEventType;
        public AcadHostEventType EventType
        {
            get { return mnEventType; }
            set { mnEventType = value; }
        }
    }
	#endregion // Event Args

	#region gradient name <--> text label conversion

	/// <summary>
	/// Works one way in effect. Convert maps a gradient name string to its display text through
	/// Utils.GetGradientDisplayText and passes null or non-string values through unchanged, while
	/// ConvertBack returns its input as is.
	/// </summary>
	internal class GradientNameToDislayTextConverter : IValueConverter
	{
		#region IValueConverter Members

		// Gradient Display name to Text conversion
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (value == null || !(value is string))
			{
				return value;
			}
			else
			{
				return Autodesk.AutoCAD.Internal.Utils.GetGradientDisplayText((string)value);
			}


		}

		// Gradient Display Text to Name Conversion
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		#endregion
	}

	#endregion // gradient name <--> text label conversion

	#region Hatch Island Style <--> command convert

	/// <summary>
	/// Used for its ConvertBack side: Convert passes the value through, and ConvertBack queues a
	/// hatch edit command for the chosen island style instead of producing a source value.
	/// </summary>
	internal class HatchIslandStyleToCommandConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return value;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{

			// Skip the first binding call due to initialization of the SelectedValue (by design)
			if (value == DependencyProperty.UnsetValue)
			{
				return DependencyProperty.UnsetValue;
			}
			
			// Send the cancel command followed by the command to the editor
			const char CR = '\n';
			string strCommand = "";
			// The value 0 maps to _N, 1 to _O and 2 to _I; any other number leaves the option
			// empty, so an empty response line is sent.
			switch (System.Convert.ToInt16(value))
			{
				case 0:
					strCommand = "_N";
					break;
				case 1:
					strCommand = "_O";
					break;
				case 2:
					strCommand = "_I";
					break;
				default:
					break;
			}
			// With CR as a newline, a value of 1 yields "^R^C^C_-hatchedit\n_S\n_O\n", where each
			// {0} ends one prompt response.
			string strCmd = string.Format("^R^C^C_-hatchedit{0}_S{0}{1}{0}", CR, strCommand);
			Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
			RibbonUtil.SendStringToExecute(strCmd, true, false, false, true, (string)null, Autodesk.Internal.Windows.RibbonItemHost.kRibbonPanel, true, true);

			// UnsetValue tells the binding to transfer nothing back to the source, so queuing the
			// command is the only effect.
			return DependencyProperty.UnsetValue;
		}

		#endregion
	}

	#endregion // Hatch Island Style <--> command convert

}

namespace Autodesk.AutoCAD.Windows
{
	#region Util class

	internal static class Util
	{
		/// <summary>
		/// Depth-first pre-order search: each child is tested before its descendants, so the first
		/// match in that order wins even if a later sibling also matches. Returns null for a null
		/// root or when nothing matches.
		/// </summary>
		public static childItem FindVisualChild<childItem>(DependencyObject obj)
			where childItem : DependencyObject
		{
			if (null != obj)
			{
				for (int iIndex = 0, iCount = System.Windows.Media.VisualTreeHelper.GetChildrenCount(obj); iIndex < iCount; iIndex++)
				{
					DependencyObject childOfChild = System.Windows.Media.VisualTreeHelper.GetChild(obj, iIndex);
					if (null != childOfChild && childOfChild is childItem)
					{
						return (childItem)childOfChild;
					}

					childItem childOfChild_childItem = FindVisualChild<childItem>(childOfChild);
					if (null != childOfChild_childItem)
					{
						return childOfChild_childItem;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Looks the button up in rd by key rather than constructing one, then attaches the handler
		/// and appends the button to stackPanel.
		/// </summary>
		public static System.Windows.Controls.Button AddButton(ResourceDictionary rd, string buttonName, RoutedEventHandler routedEventHandler, System.Windows.Controls.StackPanel stackPanel)
		{
			System.Windows.Controls.Button oButton = (System.Windows.Controls.Button)rd[buttonName];
			oButton.Click += new System.Windows.RoutedEventHandler(routedEventHandler);
			stackPanel.Children.Add(oButton);
			return oButton;
		}

		// ContextMenu helper Functions
		public static System.Windows.Controls.MenuItem AddChildToMenu(System.Windows.Controls.MenuItem parentMenu, string childMenuHeader, System.Windows.RoutedEventHandler routedEventHandler)
		{
			System.Windows.Controls.MenuItem childMenuItem = new System.Windows.Controls.MenuItem();
			childMenuItem.Header = childMenuHeader;
			if (null != routedEventHandler)
				childMenuItem.Click += new RoutedEventHandler(routedEventHandler);

			parentMenu.Items.Add(childMenuItem);
			return childMenuItem;
		}
		/// <summary>
		/// Convenience overload that always adds an enabled item.
		/// </summary>
		public static System.Windows.Controls.MenuItem AddChildtoContextMenu(System.Windows.Controls.ContextMenu contextMenu, string menuHeader, RoutedEventHandler routedEventHandler)
		{
			return AddChildtoContextMenu(contextMenu, menuHeader, routedEventHandler, true);
		}

		public static System.Windows.Controls.MenuItem AddChildtoContextMenu(System.Windows.Controls.ContextMenu contextMenu, string menuHeader, RoutedEventHandler routedEventHandler, bool bEnabled)
		{
			System.Windows.Controls.MenuItem newMenuItem = new System.Windows.Controls.MenuItem();
			newMenuItem.Header = menuHeader;
			if (null != routedEventHandler)
				newMenuItem.Click += new RoutedEventHandler(routedEventHandler);

			newMenuItem.IsEnabled = bEnabled;
			contextMenu.Items.Add(newMenuItem);
			return newMenuItem;
		}

        // Run a command (including runMacro)
        public static void RunCommand(Autodesk.AutoCAD.ApplicationServices.Document doc, string command, string cipvalue, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // Two Ctrl+C characters are prepended only when the editor is not quiescent. For
            // example, "LINE" becomes "\x03\x03LINE\n" on a busy editor but "LINE\n" on an idle
            // one.
            string cancel = "";
            if (doc.Editor != null && !doc.Editor.IsQuiescent)
                cancel = "\x0003\x0003";
            string text = cancel + command + "\n";
            try
            {
                doc.SendStringToExecute(text, activate, wrapUpInactiveDoc, echoCommand);
            }
            catch
            {
            }
            
            // Logging runs even when sending threw and was swallowed; cipvalue must be non-null,
            // and an empty string skips logging.
            if (cipvalue.Length > 0)
                CIPClickedLog(cipvalue);
        }

        // Run a command (including runMacro)
        public static void RunCommand(Autodesk.AutoCAD.ApplicationServices.Document doc, string command, string cipvalue, bool echoCommand)
        {
            // Unlike the other overload, the cancel prefix is always added. The text is queued
            // only when Utils.IsEditorReady, so a command sent while the editor is not ready is
            // dropped silently, yet logging below still happens.
            string cancel = "\x0003\x0003";
            string text = cancel + command + "\n";
            try
            {
                // Send the command only if the Editor is Ready
                if (Autodesk.AutoCAD.Internal.Utils.IsEditorReady)
                {
                    Autodesk.AutoCAD.Internal.Utils.SendMenuStringToExecute(doc, text, echoCommand);
                }
            }
            catch
            {
            }

            if (cipvalue.Length > 0)
                CIPClickedLog(cipvalue);
        }
      
        /// <summary>
        /// Records a quick-view click waypoint through CipUtils only when it reports operational
        /// and the attribute is non-empty. The waypoint, state and attribute names are resolved
        /// through getMacroString on each call.
        /// </summary>
        public static void CIPClickedLog(string sAttributeValue)
        {
            if(Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() && sAttributeValue.Length>0 )
                Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_CLICKED"),
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_CLICKED"), 
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_CLICKED"),
                    sAttributeValue
                );
        }

        /// <summary>
        /// Same pattern as CIPClickedLog, but with the quick-view scroll waypoint, the scroll state
        /// and the scroll-mode attribute names.
        /// </summary>
        public static void CIPScrollModeLog(string sAttributeValue)
        {
            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
                Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_SCROLL"),
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_SCROLL"),
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_SCROLL_MODE"),
                    sAttributeValue
                );
        }
    }

	#endregion // Util class

}
