using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Resources;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.Internal.Windows.Core.Theming;
using Autodesk.Internal.Windows.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows;
using Drawing=System.Drawing;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Utility;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime.Serialization;
using System.Windows.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Media;
using AcWin32=Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime.Interop;
using Microsoft.Win32;
using System.ComponentModel;
using AcApp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;



namespace Autodesk.AutoCAD.Ribbon
{
	/// <summary>
	/// Helper utilities for Ribbon feature.
	/// </summary>
	internal static class RibbonUtil
	{
		/// <summary>
		/// Send a string representing a command to execute to the command queue
		/// with a prepended CANCEL character.
		/// </summary>
		public static void SendStringToExecute(String sMacro, String id, RibbonItemHost sender, Boolean logCIP)
		{
			RibbonUtil.SendStringToExecute(sMacro, true, true, false, true, null, id, sender, false, logCIP);
		}

		/// <summary>
		/// Send a string representing a command to execute to the command queue
		/// with a prepended CANCEL character.
		/// </summary>
		public static void SendStringToExecute(String sMacro, Boolean echoCommand, Boolean bCancelCurrentCmd, Boolean bRestoreSelection,
			Boolean bMenuMacro, String id, RibbonItemHost sender, Boolean bSynchronous, Boolean logCIP)
		{
			RibbonUtil.SendStringToExecute(sMacro, echoCommand, bCancelCurrentCmd, bRestoreSelection, bMenuMacro, null, id, sender, bSynchronous, logCIP);
		}
		/// <summary>
		/// Send a string representing a command to execute to the command queue
		/// from a ribbon panel control, not synchronously and not logged.
		/// </summary>
		public static void SendStringToExecute(String sMacro, Boolean echoCommand, Boolean bCancelCurrentCmd, Boolean bRestoreSelection,
			Boolean bMenuMacro, String id = null)
		{
			RibbonUtil.SendStringToExecute(sMacro, echoCommand, bCancelCurrentCmd, bRestoreSelection, bMenuMacro, null, id, RibbonItemHost.kRibbonPanel, false, false);
		}
		/// <summary>
		/// Send a string representing a command to execute to the command queue
		/// with a prepended CANCEL character.
		/// </summary>
		public static void SendStringToExecute(String sMacro, Boolean echoCommand, Boolean bCancelCurrentCmd, Boolean bRestoreSelection,
			Boolean bMenuMacro, String sPanelName, String id, RibbonItemHost sender, Boolean bSynchronous, Boolean logCIP)
		{
			if (String.IsNullOrEmpty(sMacro))
			{
				return;
			}

			Document doc = AcApp.Core.Application.DocumentManager.MdiActiveDocument;
			if (doc == null)
			{
				return;
			}

		   // log this ribbon event before we execute. We want the commandExecuted event to come
		   // right after the ribbonItemActivated event.
			if (logCIP && Autodesk.AutoCAD.Internal.CipUtils.Instance() != null)
			{
				ComponentHostService.LogCIPExecutedEvent = true;
				if (sender == RibbonItemHost.RibbonPaletteSetItem)
				{
					if (RibbonServices.RibbonPaletteSet != null && RibbonServices.RibbonPaletteSet.RibbonControl != null)
					{
						RibbonControl ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;
						string tabName = "";
						if (ribbonControl.ActiveTab != null)
						{
							tabName = ribbonControl.ActiveTab.Title;
						}
						RibbonUtil.LogRibbonExecutedCIPEvent(sMacro, tabName, sPanelName != null ? sPanelName : "", bMenuMacro);
					}
				} 
				else if (sender == RibbonItemHost.QuickAccessToolBarItem)
				{
					RibbonUtil.LogQuickAccessToolbarExecutedCIPEvent(id, sMacro);
				}
				else if (sender == RibbonItemHost.ApplicationMenuItem)
				{
					RibbonUtil.LogApplicationMenuExecutedCIPEvent(id, sMacro);
				}
			}

			// Canceling the current command is optional, but it will not occur
			// if the text already starts with a CANCEL, ASTERISK or SINGLE QUOTE.
			String text = sMacro;
			if (bCancelCurrentCmd && text[0] != '\'' && text[0] != '*' && text[0] != 3)
			{
				// Check if string does not contain ^C
				int index = sMacro.IndexOf("^C");
				if (index < 0)
				{
					text = String.Format("{0}{1}{2}", Convert.ToChar(3), Convert.ToChar(3), text);
				}
			}
			try
			{
				Autodesk.AutoCAD.Internal.Utils.Do_Cmd(text, bRestoreSelection, bMenuMacro, !echoCommand, bSynchronous);
			}
			catch (Autodesk.AutoCAD.Runtime.Exception)
			{
				// Just absorb exception.
			}
		}

		/// <summary>
		/// Returns the registry value associated with the specified name. If the name is not found, this method returns the value/value
		/// parameter (default null).
		/// </summary>
		/// <param name="rootKey">Root key object to the registry</param>
		/// <param name="subKey">String representing a subkey</param>
		/// <param name="name">The name of the value to retrieve. The name is not case-sensitive.</param>
		/// <param name="value">The value to return if name does not exist.</param>
		/// <returns>The value associated with name, with any embedded environment strings left unexpanded, or value if name is not found.</returns>
		public static Object ReadProperty(RegistryKey rootKey, String subKey, String name, Object value)
		{
			RegistryKey subKeyObj = rootKey;
			try
			{
				if (subKey != null && subKeyObj != null)
				{
					subKeyObj = rootKey.OpenSubKey(subKey);
				}
				Object retVal = null;
				if (subKeyObj != null)
				{
					retVal = subKeyObj.GetValue(name, value);
				}
				if (value == null)
				{
					return retVal;
				}

				string text = retVal as string;
				if (text == null)
				{
					if (retVal != null)
					{
						return retVal;
					}
					return value;
				}

				return TypeDescriptor.GetConverter(value.GetType()).ConvertFromInvariantString(text);
			}
			finally
			{
				// Make sure we always cleanup.
				if (subKeyObj != rootKey && subKeyObj != null)
				{
					subKeyObj.Close();
				}
			}
		}

		/// <summary>
		/// Create BitmapSource from a Bitmap object.
		/// </summary>
		/// <param name="bitmap"></param>
		/// <returns></returns>
		public static BitmapSource CreateBitmapSourceFromBitmap(Drawing.Bitmap bitmap)
		{
			return CreateBitmapSourceFromBitmap(bitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
		}

		/// <summary>
		/// Create BitmapSource from a Bitmap object.
		/// </summary>
		/// <param name="bitmap"></param>
		/// <returns></returns>
		public static BitmapSource CreateBitmapSourceFromBitmap(Drawing.Bitmap bitmap, 
			IntPtr palette, Int32Rect sourceRect, BitmapSizeOptions sizeOptions)
		{
			if (bitmap == null)
			{
				return null;
			}

			IntPtr hBitmap = bitmap.GetHbitmap();
			if (hBitmap == IntPtr.Zero)
			{
				return null;
			}

			BitmapSource bitmapSource =
				System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, palette, sourceRect, sizeOptions);

			Win32.DeleteObject(hBitmap);
			return bitmapSource;
		}

		/// <summary>
		/// Create BitmapSource from an HBITMAP.
		/// </summary>
		/// <param name="hBitmap"></param>
		/// <returns></returns>
		public static BitmapSource GetBitmapSourceFromHBitmap(IntPtr hBitmap)
		{
			using (Drawing.Bitmap bitmap = Drawing.Image.FromHbitmap(hBitmap))
			{
				return CreateBitmapSourceFromBitmap(bitmap); ;
			}
		}

		/// <summary>
		/// Process an input string and strip all access keys (ampersands) so
		/// that it is text that could be sent to the command line.
		/// </summary>
		/// <param name="sText">Input text string.</param>
		/// <returns>Modified or same string as input.</returns>
		public static String RemoveAccessKey(String sText)
		{
			if (String.IsNullOrEmpty(sText))
			{
				return sText;
			}
			for (int i = 0; i < sText.Length; ++i)
			{
				if (sText[i] == '&')
				{
					// Check if not double ampersand
					if (i + 1 >= sText.Length || sText[i + 1] != '&')
					{
						// Remove first ampersand
						return sText.Remove(i, 1);
					}
				}
			}
			// Do nothing
			return sText;
		}
  
		/// <summary>
		/// Copies the size, text drawing behavior, and orientation from the buttonStyle parameter to the item parameter.
		/// </summary>
		/// <param name="buttonStyle">RibbonButtonStyle enumeration.</param>
		/// <param name="item">RibbonButton item.</param>
		public static void CopyRibbonButtonStyle(Autodesk.AutoCAD.Customization.RibbonButtonStyle buttonStyle, RibbonButton item)
		{
			item.Size = RibbonItemSize.Standard;
			item.ShowText = false;

			switch (buttonStyle)
			{
				default:
					break;
				case Autodesk.AutoCAD.Customization.RibbonButtonStyle.LargeWithText:
					item.Size = RibbonItemSize.Large;
					item.ShowText = true;
					item.Orientation = Orientation.Vertical;
					break;
				case Autodesk.AutoCAD.Customization.RibbonButtonStyle.LargeWithHorizontalText:
					item.Size = RibbonItemSize.Large;
					item.ShowText = true;
					item.Orientation = Orientation.Horizontal;
					break;
				case Autodesk.AutoCAD.Customization.RibbonButtonStyle.SmallWithoutText:
					item.Size = RibbonItemSize.Standard;
					item.ShowText = false;
					item.Orientation = Orientation.Horizontal;
					break;
				case Autodesk.AutoCAD.Customization.RibbonButtonStyle.SmallWithText:
					item.Size = RibbonItemSize.Standard;
					item.ShowText = true;
					item.Orientation = Orientation.Horizontal;
					break;
				case Autodesk.AutoCAD.Customization.RibbonButtonStyle.LargeWithoutText:
					item.Size = RibbonItemSize.Large;
					item.ShowText = false;
					item.Orientation = Orientation.Horizontal;
					break;
			}
		}

		/// <summary>
		/// Converts a button list style enumeration to a equivalent value.
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		public static RibbonSplitButtonListStyle ConvertRibbonSplitButtonListStyle(Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle size)
		{
			RibbonSplitButtonListStyle listStyle = RibbonSplitButtonListStyle.List;
			switch (size)
			{
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.Icon:
					listStyle = RibbonSplitButtonListStyle.Icon;
					break;
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.List:
					listStyle = RibbonSplitButtonListStyle.List;
					break;
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.Descriptive:
					listStyle = RibbonSplitButtonListStyle.Descriptive;
					break;
				default:
					listStyle = RibbonSplitButtonListStyle.List;
					break;
			}
			return listStyle;
		}

		/// <summary>
		/// Converts a button list style enumeration to a equivalent value.
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		public static Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle ConvertRibbonSplitButtonListStyle(RibbonSplitButtonListStyle size)
		{
			Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle listStyle = Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.List;
			switch (size)
			{
				case RibbonSplitButtonListStyle.Icon:
					listStyle = Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.Icon;
					break;
				case RibbonSplitButtonListStyle.List:
					listStyle = Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.List;
					break;
				case RibbonSplitButtonListStyle.Descriptive:
					listStyle = Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.Descriptive;
					break;
				default:
					listStyle = Autodesk.AutoCAD.Customization.RibbonSplitButtonListStyle.List;
					break;
			}
			return listStyle;
		}

		/// <summary>
		/// Converts a separator style enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static RibbonSeparatorStyle ConvertRibbonSeparatorStyle(Autodesk.AutoCAD.Customization.RibbonSeparatorStyle style)
		{
			RibbonSeparatorStyle separatorStyle = RibbonSeparatorStyle.Line;
			switch (style)
			{
				case Autodesk.AutoCAD.Customization.RibbonSeparatorStyle.Line:
					separatorStyle = RibbonSeparatorStyle.Line;
					break;
				case Autodesk.AutoCAD.Customization.RibbonSeparatorStyle.Space:
					separatorStyle = RibbonSeparatorStyle.Spacer;
					break;
				default:
					separatorStyle = RibbonSeparatorStyle.Line;
					break;
			}
			return separatorStyle;
		}

		/// <summary>
		/// Converts a panel resize style enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static RibbonResizeStyles ConvertRibbonPanelResizeStyle(Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle style)
		{
			RibbonResizeStyles resizeStyle = RibbonResizeStyles.None;
			switch (style)
			{
				case Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle.None:
					resizeStyle = RibbonResizeStyles.None;
					break;
				case Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle.AutoCollapse:
					resizeStyle = RibbonResizeStyles.AutoCollapse;
					break;
				default:
					resizeStyle = RibbonResizeStyles.None;
					break;
			}
			return resizeStyle;
		}

		/// <summary>
		/// Converts a panel resize style enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle ConvertRibbonPanelResizeStyle(RibbonResizeStyles style)
		{
			Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle resizeStyle = Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle.None;
			switch (style)
			{
				case RibbonResizeStyles.None:
					resizeStyle = Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle.None;
					break;
				case RibbonResizeStyles.AutoCollapse:
					resizeStyle = Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle.AutoCollapse;
					break;
				default:
					resizeStyle = Autodesk.AutoCAD.Customization.RibbonPanelResizeStyle.None;
					break;
			}
			return resizeStyle;
		}

		/// <summary>
		/// Converts a RibbonAutoHideMode enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static RibbonAutoHideMode ConvertRibbonAutoHideMode(Autodesk.AutoCAD.Customization.RibbonAutoHideMode style)
		{
			RibbonAutoHideMode autoHideMode = RibbonAutoHideMode.Never;
			switch (style)
			{
				case Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Never:
					autoHideMode = RibbonAutoHideMode.Never;
					break;
				case Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Always:
					autoHideMode = RibbonAutoHideMode.Always;
					break;
				case Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Docking:
					autoHideMode = RibbonAutoHideMode.Docking;
					break;
				case Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Undocking:
					autoHideMode = RibbonAutoHideMode.Undocking;
					break;
				default:
					autoHideMode = RibbonAutoHideMode.Never;
					break;
			}
			return autoHideMode;
		}

		/// <summary>
		/// Converts a RibbonLockModes enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static RibbonLockModes ConvertRibbonLockModes(Autodesk.AutoCAD.Customization.RibbonLockModes style)
		{
			RibbonLockModes lockModes = RibbonLockModes.LockNone;
			if ((style & Autodesk.AutoCAD.Customization.RibbonLockModes.LockDocked) == Autodesk.AutoCAD.Customization.RibbonLockModes.LockDocked)
			{
				lockModes = lockModes | RibbonLockModes.LockDocked;
			}
			if ((style & Autodesk.AutoCAD.Customization.RibbonLockModes.LockFloating) == Autodesk.AutoCAD.Customization.RibbonLockModes.LockFloating)
			{
				lockModes = lockModes | RibbonLockModes.LockFloating;
			}
			if ((style & Autodesk.AutoCAD.Customization.RibbonLockModes.LockPlacement) == Autodesk.AutoCAD.Customization.RibbonLockModes.LockPlacement)
			{
				lockModes = lockModes | RibbonLockModes.LockPlacement;
			}
			return lockModes;
		}

		/// <summary>
		/// Converts a RibbonAutoHideMode enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static Autodesk.AutoCAD.Customization.RibbonAutoHideMode ConvertRibbonAutoHideMode(RibbonAutoHideMode style)
		{
			Autodesk.AutoCAD.Customization.RibbonAutoHideMode autoHideMode = Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Never;
			switch (style)
			{
				case RibbonAutoHideMode.Never:
					autoHideMode = Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Never;
					break;
				case RibbonAutoHideMode.Always:
					autoHideMode = Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Always;
					break;
				case RibbonAutoHideMode.Docking:
					autoHideMode = Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Docking;
					break;
				case RibbonAutoHideMode.Undocking:
					autoHideMode = Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Undocking;
					break;
				default:
					autoHideMode = Autodesk.AutoCAD.Customization.RibbonAutoHideMode.Never;
					break;
			}
			return autoHideMode;
		}

		/// <summary>
		/// Converts a RibbonLockModes enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static Autodesk.AutoCAD.Customization.RibbonLockModes ConvertRibbonLockModes(RibbonLockModes style)
		{
			Autodesk.AutoCAD.Customization.RibbonLockModes lockModes = Autodesk.AutoCAD.Customization.RibbonLockModes.LockNone;
			if ((style & RibbonLockModes.LockDocked) == RibbonLockModes.LockDocked)
			{
				lockModes = lockModes | Autodesk.AutoCAD.Customization.RibbonLockModes.LockDocked;
			}
			if ((style & RibbonLockModes.LockFloating) == RibbonLockModes.LockFloating)
			{
				lockModes = lockModes | Autodesk.AutoCAD.Customization.RibbonLockModes.LockFloating;
			}
			if ((style & RibbonLockModes.LockPlacement) == RibbonLockModes.LockPlacement)
			{
				lockModes = lockModes | Autodesk.AutoCAD.Customization.RibbonLockModes.LockPlacement;
			}
			return lockModes;
		}

		/// <summary>
		/// Converts a gallery display mode enumeration to a equivalent value.
		/// </summary>
		/// <param name="mode"></param>
		/// <returns></returns>
		public static GalleryDisplayMode ConvertGalleryDisplayMode(Autodesk.AutoCAD.Customization.GalleryDisplayMode mode)
		{
			GalleryDisplayMode displayMode = GalleryDisplayMode.SingleRow;
			switch (mode)
			{
				case Autodesk.AutoCAD.Customization.GalleryDisplayMode.SingleRow:
					displayMode = GalleryDisplayMode.SingleRow;
					break;
				case Autodesk.AutoCAD.Customization.GalleryDisplayMode.Horizontal:
					displayMode = GalleryDisplayMode.Horizontal;
					break;
				case Autodesk.AutoCAD.Customization.GalleryDisplayMode.Vertical:
					displayMode = GalleryDisplayMode.Vertical;
					break;
				case Autodesk.AutoCAD.Customization.GalleryDisplayMode.Grid:
					displayMode = GalleryDisplayMode.Grid;
					break;
				default:
					displayMode = GalleryDisplayMode.SingleRow;
					break;
			}
			return displayMode;
		}

		/// <summary>
		/// Converts a row panel resize style enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static RibbonRowPanelResizeStyle ConvertRowPanelResizeStyle(Autodesk.AutoCAD.Customization.RibbonRowPanelResizeStyle style)
		{
			RibbonRowPanelResizeStyle resizeStyle = RibbonRowPanelResizeStyle.Standard;
			switch (style)
			{
				case Autodesk.AutoCAD.Customization.RibbonRowPanelResizeStyle.StandardMediumSmall:
					resizeStyle = RibbonRowPanelResizeStyle.StandardMediumSmall;
					break;
				case Autodesk.AutoCAD.Customization.RibbonRowPanelResizeStyle.MediumSmall:
					resizeStyle = RibbonRowPanelResizeStyle.MediumSmall;
					break;
				case Autodesk.AutoCAD.Customization.RibbonRowPanelResizeStyle.Small:
					resizeStyle = RibbonRowPanelResizeStyle.Small;
					break;
				case Autodesk.AutoCAD.Customization.RibbonRowPanelResizeStyle.MediumSmallMedium:
					resizeStyle = RibbonRowPanelResizeStyle.MediumSmallMedium;
					break;
				case Autodesk.AutoCAD.Customization.RibbonRowPanelResizeStyle.Standard:
					resizeStyle = RibbonRowPanelResizeStyle.Standard ;
					break;
				default:
					break;
			}
			return resizeStyle;
		}

		/// <summary>
		/// Converts a fold panel resize style enumeration to a equivalent value.
		/// </summary>
		/// <param name="style"></param>
		/// <returns></returns>
		public static RibbonFoldPanelResizeStyle ConvertFoldPanelResizeStyle(Autodesk.AutoCAD.Customization.RibbonFoldPanelResizeStyle style)
		{
			RibbonFoldPanelResizeStyle resizeStyle = RibbonFoldPanelResizeStyle.LargeMedium;
			switch (style)
			{
				case Autodesk.AutoCAD.Customization.RibbonFoldPanelResizeStyle.LargeMedium:
					resizeStyle = RibbonFoldPanelResizeStyle.LargeMedium;
					break;
				case Autodesk.AutoCAD.Customization.RibbonFoldPanelResizeStyle.MediumSmall:
					resizeStyle = RibbonFoldPanelResizeStyle.MediumSmall;
					break;
			}
			return resizeStyle;
		}

		/// <summary>
		/// Converts a ribbon fold panel size to a equivalent value.
		/// </summary>
		/// <param name="size"></param>
		/// <returns></returns>
		public static RibbonFoldPanelSize ConvertRibbonFoldPanelSize(Autodesk.AutoCAD.Customization.RibbonFoldPanelItemSize size)
		{
			RibbonFoldPanelSize foldPanelSize = RibbonFoldPanelSize.Small;
			switch (size)
			{
				case Autodesk.AutoCAD.Customization.RibbonFoldPanelItemSize.Large:
					foldPanelSize = RibbonFoldPanelSize.Large;
					break;
				case Autodesk.AutoCAD.Customization.RibbonFoldPanelItemSize.Medium:
					foldPanelSize = RibbonFoldPanelSize.Medium;
					break;
				case Autodesk.AutoCAD.Customization.RibbonFoldPanelItemSize.Small:
					foldPanelSize = RibbonFoldPanelSize.Small;
					break;
			}
			return foldPanelSize;
		}

		/// <summary>
		/// Copies the command behavior value to the splitButton item.
		/// </summary>
		/// <param name="behavior">RibbonSplitButtonBehavior enumeration.</param>
		/// <param name="splitButton">RibbonSplitButton item.</param>
		public static void CopySplitButtonBehavior(Autodesk.AutoCAD.Customization.RibbonSplitButtonBehavior behavior, RibbonSplitButton splitButton)
		{
			switch (behavior)
			{
				default:
					break;
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonBehavior.TrackCurrent:
					splitButton.IsSplit = false;
					splitButton.IsSynchronizedWithCurrentItem = true;
					break;
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonBehavior.LastUsed:
					splitButton.IsSplit = false;
					splitButton.IsSynchronizedWithCurrentItem = false;
					break;
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonBehavior.SplitTrackCurrent:
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonBehavior.SplitSmartDefault:
					splitButton.IsSplit = true;
					splitButton.IsSynchronizedWithCurrentItem = true;
					break;
				case Autodesk.AutoCAD.Customization.RibbonSplitButtonBehavior.SplitLastUsed:
					splitButton.IsSplit = true;
					splitButton.IsSynchronizedWithCurrentItem = false;
					break;
			}
		}

		/// <summary>
		/// Read ribbon workspace data stored in system variable.
		/// </summary>
		internal static Autodesk.AutoCAD.Customization.WSRibbonRoot ReadRibbonWorkspaceData()
		{
			string wsData = (string)AcApp.Core.Application.GetSystemVariable("WSCURRENT");
			string retVal = Autodesk.AutoCAD.Internal.Windows.RibbonData.LoadXml("WSRibbonRoot", wsData);
			if (String.IsNullOrEmpty(retVal))
			{
				return null;
			}

			return Autodesk.AutoCAD.Customization.RibbonUtil.ReadRibbonWorkspaceData(retVal);
		}

		/// <summary>
		/// Write ribbon workspace data stored in system variable.
		/// </summary>
		internal static void WriteRibbonWorkspaceData(Autodesk.AutoCAD.Customization.WSRibbonRoot ribbonRoot)
		{
			if (ribbonRoot == null)
			{
				return;
			}

			string wsData = Autodesk.AutoCAD.Customization.RibbonUtil.WriteRibbonWorkspaceData(ribbonRoot);
			if (!String.IsNullOrEmpty(wsData))
			{
				string systemVar = (string)AcApp.Core.Application.GetSystemVariable("WSCURRENT");
				Autodesk.AutoCAD.Internal.Windows.RibbonData.SaveXml(wsData, systemVar);
			}
		}

		#region Copy To WSRibbonPanelSourceReference

		/// <summary>
		/// Copies the ribbon panel properties.
		/// </summary>
		/// <param name="panel"></param>
		/// <param name="panelRef"></param>
		internal static void CopyRibbonPanelProperties(RibbonPanel panel, Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference panelRef)
		{
			panelRef.XCoordinate = (int)panel.InitialFloatingLocation.X;
			panelRef.YCoordinate = (int)panel.InitialFloatingLocation.Y;
			panelRef.Show = panel.IsVisible;
			panelRef.Orientation = panel.IsFloating ? Autodesk.AutoCAD.Customization.RibbonPanelOrient.Floating : Autodesk.AutoCAD.Customization.RibbonPanelOrient.Docked;
			panelRef.FloatingGroup = panel.FloatingGroup;
			panelRef.FloatingOrder = panel.FloatingOrder;
			panelRef.FloatingOrientation = (panel.FloatingOrientation == Orientation.Horizontal) ?
					Autodesk.AutoCAD.Customization.Orientation.Horizontal : Autodesk.AutoCAD.Customization.Orientation.Vertical;
		}

		/// <summary>
		/// Copies the ribbon control properties.
		/// </summary>
		/// <param name="workspace"></param>
		/// <param name="wsRibbonRoot"></param>
		internal static void CopyRibbonControlProperties(Autodesk.AutoCAD.Internal.Windows.RibbonWorkspace workspace, Autodesk.AutoCAD.Customization.WSRibbonRoot wsRibbonRoot)
		{
			wsRibbonRoot.ShowPanelTitleInHorizontalOrientation = workspace.WorkspaceRibbonRoot.ShowPanelTitleInHorizontalOrientation;
			wsRibbonRoot.ShowPanelTitleInVerticalOrientation = workspace.WorkspaceRibbonRoot.ShowPanelTitleInVerticalOrientation;
			wsRibbonRoot.AutoHideMode = workspace.WorkspaceRibbonRoot.AutoHideMode;
			wsRibbonRoot.LockMode = workspace.WorkspaceRibbonRoot.LockMode;
		}

		#endregion

		#region Copy from Ribbon items

		/// <summary>
		/// Create a customization ribbon element based on the given ribbon.
		/// </summary>
		/// <param name="custSection">The customization section used for issue UID.</param>
		/// <param name="parent">The parent of the customization button item.</param>
		/// <param name="item">The base ribbon item.</param>
		/// <returns></returns>
		internal static Autodesk.AutoCAD.Customization.RibbonItem CreateRibbonElement(Autodesk.AutoCAD.Customization.CustomizationSection custSection, Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonItem item)
		{
			if (String.IsNullOrEmpty(item.UID) && (!(item is RibbonSeparator) || item.Cookie != "Item=__"))
			{
				return null;
			}

			Autodesk.AutoCAD.Customization.RibbonItem retVal = null;
			if (Autodesk.AutoCAD.Internal.Windows.QuickAccessToolbarService.IsDefaultItem(item.Id))
			{
				retVal = new Autodesk.AutoCAD.Customization.QuickAccessToolbarStandardItem(parent);
				Autodesk.AutoCAD.Customization.RibbonUtil.IssueUIDFromCustomizationSection(custSection, retVal, "ID_RBN_");
				retVal.Id = item.Id;
			}
			else
			{
				retVal = RibbonUtil.CreateCustomizationRibbonElement(custSection, parent, item);
			}
			return retVal;
		}

		/// <summary>
		/// Create a customization ribbon element based on the given ribbon.
		/// </summary>
		/// <param name="custSection">The customization section used for issue UID.</param>
		/// <param name="parent">The parent of the customization button item.</param>
		/// <param name="item">The base ribbon item.</param>
		/// <returns></returns>
		internal static Autodesk.AutoCAD.Customization.RibbonItem CreateCustomizationRibbonElement(Autodesk.AutoCAD.Customization.CustomizationSection custSection, Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonItem item)
		{
			Autodesk.AutoCAD.Customization.RibbonItem element = null;
			if (item is RibbonSeparator)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonSeparator);
			}
			else if (item is RibbonDataBoundDropDown)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonDataBoundDropDown);
			}
			else if (item is RibbonSplitButton)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonSplitButton);
			}
			else if(item is RibbonCommandButton)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonCommandButton);
			}
			else if (item is RibbonToggleButton)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonToggleButton);
			}
			else if(item is RibbonButton)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonButton);
			}
			else if(item is RibbonCombo)
			{
				element = RibbonUtil.CopyFrom(parent, item as RibbonCombo);
			}
			if (element != null)
			{
				Autodesk.AutoCAD.Customization.RibbonUtil.IssueUIDFromCustomizationSection(custSection, element, "ID_RBN_");
				item.Id = element.ElementID;
			}
			return element;
		}

		/// <summary>
		/// Copies a RibbonItem from a Ribbon Separator.
		/// </summary>
		/// <param name="parentElement">Parent element for RibbonSeparator</param>
		/// <param name="separator">Base Ribbon item.</param>
		/// <returns>RibbonSeparator object.</returns>
		private static Autodesk.AutoCAD.Customization.RibbonSeparator CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonSeparator separator)
		{
			Autodesk.AutoCAD.Customization.RibbonSeparator temp =
				new Autodesk.AutoCAD.Customization.RibbonSeparator(parent);
			temp.SeparatorStyle = (separator.SeparatorStyle == RibbonSeparatorStyle.Line) ?
				Autodesk.AutoCAD.Customization.RibbonSeparatorStyle.Line : Autodesk.AutoCAD.Customization.RibbonSeparatorStyle.Space;
			return temp;
		}

		/// <summary>
		/// Returns the menugroup data for the given menu group, or if found the 
		/// given partial menu.
		/// </summary>
		/// <param name="menuGroup"></param>
		/// <returns></returns>
		private static Autodesk.AutoCAD.Internal.Windows.MenuGroupData GetMenuGroupData(string menuGroup)
		{
			if (String.IsNullOrEmpty(menuGroup))
			{
				return null;
			}

			// MenuGroups are the top level
			List<Autodesk.AutoCAD.Internal.Windows.MenuGroupData> menuGroups = Autodesk.AutoCAD.Internal.Windows.RibbonData.GetMenuGroups();
			if (menuGroups == null || menuGroups.Count <= 0)
			{
				return null;
			}
			Autodesk.AutoCAD.Internal.Windows.MenuGroupData retVal = null;
			foreach (Autodesk.AutoCAD.Internal.Windows.MenuGroupData mData in menuGroups)
			{
				if (String.Compare(mData.Name, menuGroup, true) == 0)
				{
					retVal = mData;
					break;
				}

				// Get the Partial Menus
				foreach (Autodesk.AutoCAD.Internal.Windows.MenuGroupData mSubData in mData.PartialMenus)
				{
					if (String.Compare(mSubData.Name, menuGroup, true) == 0)
					{
						retVal = mSubData;
						break;
					}
				}
				if (retVal != null)
				{
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Copies a RibbonButton using the button and its PanelItemCollection
		/// in ribbonGroupCollection to the new customization ribbon command button object.
		/// </summary>
		/// <param name="parentElement">Parent customization element.</param>
		/// <param name="button">Base Ribbon item.</param>
		private static Autodesk.AutoCAD.Customization.RibbonCommandButton CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonCommandButton button)
		{
			Autodesk.AutoCAD.Customization.RibbonCommandButton btn =
				new Autodesk.AutoCAD.Customization.RibbonCommandButton(parent);
			btn.Text = button.Text;
			btn.MacroID = button.MenuMacroId;

			// Files that are authored by the ribbon editor
			// Last one in the file that defines the MenuMacroId of the button
			// is the one that wins.  At this point we do not have a way of
			// knowing which file is defining the menumacroid, so
			// the hard-coded name is used.
			// Do this for all command buttons.
			if (String.Compare(button.Id, button.MenuMacroId, true) == 0)
			{
				btn.Id = "AcRibbonCommandButton";
			}
			else
			{
				btn.Id = button.Id;
			}

			// See if the menu macro exists in this .cui file
			Autodesk.AutoCAD.Customization.CustomizationSection custSection = null;
			if (parent != null)
			{
				custSection = parent.CustomizationSection;
			}

			// We may be referencing a different menugroup;
			string menuGroupName = button.UID;
			if ((custSection != null &&
				!String.IsNullOrEmpty(custSection.MenuGroupName) &&
				!String.IsNullOrEmpty(menuGroupName)) &&
				String.Compare(menuGroupName, custSection.MenuGroupName, true) != 0
				)
			{
				Autodesk.AutoCAD.Customization.CustomizationSection menuToSearch = null;
				GCHandle custHwnd = new GCHandle();
				if (Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode())
				{
					custHwnd = Autodesk.AutoCAD.Internal.Reactors.CuiEventManager.Instance().GetCustomizationSectionHandle(menuGroupName);
					if (GCHandle.ToIntPtr(custHwnd) != IntPtr.Zero)
					{
						menuToSearch = (Autodesk.AutoCAD.Customization.CustomizationSection)custHwnd.Target;
					}
				}
				else
				{
					Autodesk.AutoCAD.Internal.Windows.MenuGroupData mgData = GetMenuGroupData(menuGroupName);
					if (mgData != null)
					{
						menuToSearch = new Autodesk.AutoCAD.Customization.CustomizationSection(mgData.FileName, mgData.Name);
					}
				}
				if (menuToSearch != null)
				{
					custSection.CloneMenuMacro(menuToSearch.FindMenuMacro(button.MenuMacroId), true);
				}
				if (Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode() && (GCHandle.ToIntPtr(custHwnd) != IntPtr.Zero))
				{
					Autodesk.AutoCAD.Internal.Reactors.CuiEventManager.Instance().FreeCustomizationSectionHandle(custHwnd);
				}
			}
			return btn;
		}

		/// <summary>
		/// Copies a RibbonButton using the button and its PanelItemCollection
		/// in ribbonGroupCollection to the new customization ribbon toggle button object.
		/// </summary>
		/// <param name="parentElement">Parent customization element.</param>
		/// <param name="button">Base Ribbon item.</param>
		private static Autodesk.AutoCAD.Customization.RibbonToggleButton CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonToggleButton button)
		{
			Autodesk.AutoCAD.Customization.RibbonToggleButton tb =
				new Autodesk.AutoCAD.Customization.RibbonToggleButton(parent);
			tb.Id = button.Id;
			tb.Text = button.Text;
			// Set the Text from the Id
			if (String.IsNullOrEmpty(tb.Text))
			{
				tb.Text = button.Id;
			}
			return tb;
		}

		/// <summary>
		/// Copies a RibbonButton using the button and its PanelItemCollection
		/// in ribbonGroupCollection to the new customization ribbon button object.
		/// </summary>
		/// <param name="parentElement">Parent customization element.</param>
		/// <param name="button">Base Ribbon item.</param>
		private static Autodesk.AutoCAD.Customization.RibbonButton CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonButton button)
		{
			Autodesk.AutoCAD.Customization.RibbonButton btn =
				new Autodesk.AutoCAD.Customization.RibbonButton(parent);
			btn.Id = button.Id;
			btn.Text = button.Text;
			// Set the Text from the Id
			if (String.IsNullOrEmpty(btn.Text))
			{
				btn.Text = button.Id;
			}
			return btn;
		}

		/// <summary>
		/// Copies a RibbonButton using the button and its PanelItemCollection
		/// in ribbonGroupCollection to the new customization ribbon data bound drop down object.
		/// </summary>
		/// <param name="parentElement">Parent customization element.</param>
		/// <param name="dropdown">Base Ribbon item.</param>
		private static Autodesk.AutoCAD.Customization.RibbonDataBoundDropDown CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonDataBoundDropDown dropdown)
		{
			Autodesk.AutoCAD.Customization.RibbonDataBoundDropDown ddown =
				new Autodesk.AutoCAD.Customization.RibbonDataBoundDropDown(parent);
			ddown.Id = dropdown.Id;
			ddown.Text = dropdown.Text;
			// Set the Text from the Id
			if (String.IsNullOrEmpty(ddown.Text))
			{
				ddown.Text = dropdown.Id;
			}
			ddown.ListStyle = RibbonUtil.ConvertRibbonSplitButtonListStyle(dropdown.ListStyle);
			return ddown;
		}

		/// <summary>
		/// Copies a RibbonSplitButton using the button and its PanelItemCollection
		/// to the new customization ribbon split button object.
		/// </summary>
		/// <param name="parentElement">Parent customization element.</param>
		/// <param name="button">Base Ribbon item.</param>
		private static Autodesk.AutoCAD.Customization.RibbonSplitButton CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonSplitButton button)
		{
			Autodesk.AutoCAD.Customization.RibbonSplitButton splitBtn =
				new Autodesk.AutoCAD.Customization.RibbonSplitButton(parent);
			// Files that are authored by the ribbon editor
			// Last one in the file that defines the MenuMacroId of the button
			// is the one that wins.  At this point we do not have a way of
			// knowing which file is defining the menumacroid, so
			// the hard-coded name is used.
			splitBtn.Id = "AcRibbonSplitButton";
			splitBtn.Text = button.Text;
			splitBtn.ListStyle = RibbonUtil.ConvertRibbonSplitButtonListStyle(button.ListStyle);
			Autodesk.AutoCAD.Customization.RibbonCommandButton btn;
			foreach (RibbonItem item in button.Items)
			{
				RibbonCommandButton rButton = item as RibbonCommandButton;
				if (rButton == null)
				{
					continue;
				}

				btn = RibbonUtil.CopyFrom(splitBtn, rButton);
				if (btn != null)
				{
					if (rButton.Name != null)
					{
						btn.Text = rButton.Name;
					}
					splitBtn.Items.Add(btn);
				}
			}
			return splitBtn;
		}

		/// <summary>
		/// Copies a RibbonControl using the button and its PanelItemCollection
		/// to the new customization ribbon control object.
		/// </summary>
		/// <param name="parentElement">Parent customization element.</param>
		/// <param name="button">Base Ribbon item.</param>
		private static Autodesk.AutoCAD.Customization.RibbonControl CopyFrom(Autodesk.AutoCAD.Customization.CustomizationElement parent, RibbonItem control)
		{
			Autodesk.AutoCAD.Customization.RibbonControl ctl =
				new Autodesk.AutoCAD.Customization.RibbonControl(parent);
			ctl.Id = control.Id;
			if (!String.IsNullOrEmpty(control.Text))
			{
				ctl.Text = control.Text;
			}
			if (!Double.IsNaN(control.MinWidth))
			{
				ctl.MinWidth = control.MinWidth;
			}
			if (!Double.IsNaN(control.Width))
			{
				ctl.MaxWidth = control.Width;
			}
			return ctl;
		}
		#endregion

		internal static Collection<string> GetAliases(Autodesk.AutoCAD.Customization.AliasCollection aliases)
		{
			if (aliases == null || aliases.Count <= 0)
			{
				return null;
			}
			Collection<string> retVal =
				new System.Collections.ObjectModel.Collection<string>() as Collection<string>;
			foreach (string s in aliases)
			{
				retVal.Add(s);
			}
			return retVal;
		}

		/// <summary>
		/// Get transparency value from transparency item.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		internal static double GetTransparencyValue(TransparencyItem item)
		{
			double value = 0.0;

			// ByLayer value
			if (item.Transparency.IsByLayer)
			{
				value = item.LayerValue;
			}
			// Transparency value
			else if (item.Transparency.IsByAlpha)
			{
				// Map transparency back to percentage
				value = (255 - item.Transparency.Alpha) * 100 / 255;
			}
			return value;
		}

		/// <summary>
		/// Get transparency item from string.
		/// </summary>
		/// <param name="value"></param>
		/// <returns></returns>
		internal static TransparencyItem GetTransparencyValue(string value)
		{
			string byLayerString = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(ReservedStringEnumType.ByLayer, true);
			string byBlockString = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(ReservedStringEnumType.ByBlock, true);
			double newTrans = 0;
			bool isError = false;
			string tempStr = value.ToString();
			Transparency newTransparency = new Transparency((byte)0);
			try
			{
				if (String.Compare(tempStr, byLayerString, true) == 0)
				{
					newTransparency = new Transparency(TransparencyMethod.ByLayer);
				}
				else if (String.Compare(tempStr, byBlockString, true) == 0)
				{
					newTransparency = new Transparency(TransparencyMethod.ByBlock);
				}
				else
				{
					newTrans = Convert.ToDouble(value);
					if (newTrans >= 0 && newTrans <= 90)
					{
						int t = (int)newTrans;
						byte alphaValue = (byte)((100 - t) * 255 / 100);
						newTransparency = new Transparency(alphaValue);
					}
					else
					{
						newTrans = 0;
						isError = true;
					}
				}
			}
			catch (FormatException)
			{
				isError = true;
				newTrans = 0;
			}

			TransparencyItem valueItem;
			if (!isError)
			{
				valueItem = new TransparencyItem(newTransparency, null);
			}
			else
			{
				valueItem = new TransparencyItem(new Transparency(TransparencyMethod.ErrorValue), tempStr);
			}
			return valueItem;
		}

		/// <summary>
		/// Get the transparency method enum.
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		internal static TransparencyMethod GetTransparencyEnum(TransparencyItem item)
		{
			TransparencyMethod newMethod = TransparencyMethod.ByAlpha;
			if (item.Transparency.IsByLayer)
			{
				newMethod = TransparencyMethod.ByLayer;
			}
			else if (item.Transparency.IsByBlock)
			{
				newMethod = TransparencyMethod.ByBlock;
			}
			else if (item.Transparency.IsInvalid)
			{
				newMethod = TransparencyMethod.ErrorValue;
			}
			return newMethod;
		}

		/// <summary>
		/// Log ribbon executed CIP Event.
		/// </summary>
		/// <param name="commandstring"></param>
		/// <param name="tabName"></param>
		/// <param name="panelName"></param>
		/// <param name="bMenuMacro"></param>
		internal static void LogRibbonExecutedCIPEvent(String commandstring, string tabName, string panelName, bool bMenuMacro)
		{
			int context = 0;
			if (RibbonServices.RibbonPaletteSet != null && RibbonServices.RibbonPaletteSet.RibbonControl != null)
			{
				RibbonControl ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;
				RibbonDock DockState = (RibbonDock)RibbonServices.RibbonPaletteSet.DockState;
				switch (DockState)
				{
					case RibbonDock.Left:
						context = 1;
						break;
					case RibbonDock.Top:
						context = 2;
						break;
					case RibbonDock.Right:
						context = 3;
						break;
					case RibbonDock.Bottom:
						context = 4;
						break;
				}
			}
			Autodesk.AutoCAD.Internal.CipUtils.Instance().LogRibbonItemCommandExecute(commandstring, tabName, panelName, bMenuMacro, context);
		}

		internal static void LogApplicationMenuExecutedCIPEvent(String id, String commandstring)
		{
			Autodesk.AutoCAD.Internal.CipUtils.Instance().LogApplicationMenuCommandExecute(id, commandstring);
		}

		internal static void LogQuickAccessToolbarExecutedCIPEvent(string id, String commandstring)
		{
			Autodesk.AutoCAD.Internal.CipUtils.Instance().LogQuickAccessToolbarCommandExecute(id, commandstring);
		}

	}
}
