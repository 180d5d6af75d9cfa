/*
 * Base view model for both hardware-off dialogs. It holds the OS and card IDs used to build the
 * hardware lookup address, and a Do Not Show Again flag. Any change to that flag is written
 * straight to the user's product registry key. Commands close the view by raising ViewShouldClose,
 * which the window's code-behind handles, or they open a browser. GetHideableDialogSettings
 * describes these dialogs to the hideable-dialog settings, with a XAML preview string.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsSystem;
using static Autodesk.AutoCAD.Ribbon.HideableDialogSettingsDialog;
using Autodesk.Internal.Windows;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog
{
    /// the base/super-class for the two hardware dialogs
    /// It holds virtual methods and state and logic
    /// for things that should be shared.
    internal class HardwareDialogViewModel : DependencyObject, IHardwareDialog
    {
        #region PROPERTIES
        /// <summary>
        /// The value stays 0 until Dialogs.InvokeHardwareDialogs sets it, and 0 is then used in the
        /// database address.
        /// </summary>
        int osID = 0;
        public int OSID
        {
			set { osID = value; }
            get { return osID; }
            
        }

        int cardID = 0;
        public int CardID
        {
			set { cardID = value; }
            get { return cardID; }
        }

        /// this event should be raised once in constructor, have the view bind to it, 
        /// when raised, the Closed event should be raised and the view closed.
        public event System.EventHandler ViewShouldClose;

		/// URL template for the graphics card database.
		protected static string VideoCardURLBase = "http://www.vendor.example/graphics-hardware-detail?product={0}&os={1}&hw={2}";

		/// data 
		protected static int ProductCode = 84;
        #endregion

		#region DONTSHOWAGAIN SETTING

		/// <summary>
		/// The callback runs only when the value actually changes, so the default of false is never
		/// written. The first write happens when the user ticks the checkbox.
		/// </summary>
		public static readonly DependencyProperty DoNotCheckOnStartupProperty = DependencyProperty.Register(
			"DoNotCheckOnStartup",
			typeof(bool),
			typeof(HardwareDialogViewModel),
			new UIPropertyMetadata(false, new PropertyChangedCallback(UpdateDoNotCheck)));

		///<summary>
		///The event handler for changed value of DoNotCheckOnStartup.
		///Writes an updated value to reg.
		///</summary>
		private static void UpdateDoNotCheck(DependencyObject obj, DependencyPropertyChangedEventArgs args)
		{
			try
			{
				// save to reg
				string key = HostApplicationServices.Current.UserRegistryProductRootKey;
				// Any failure here is swallowed by the empty catch, including a missing key, and
				// the setting is then not stored. The value is written as a DWORD named
				// DisableHWOffDialogs.
				using (RegistryKey regKey = Registry.CurrentUser.OpenSubKey(key, true))
					regKey.SetValue("DisableHWOffDialogs", args.NewValue, RegistryValueKind.DWord);
			}
			catch (System.Exception)
			{
			}
		}

		/// accessor for DoNotCheckOnStartup
		public bool DoNotCheckOnStartup
		{
			get { return (bool)GetValue(DoNotCheckOnStartupProperty); }
			set { SetValue(DoNotCheckOnStartupProperty, value); }
		}
		#endregion

        /// Construct the class and sets bindings up.
        public HardwareDialogViewModel()
        {
        }

        /// <summary>
        /// Raise event notifying that the View should be closed.
        /// </summary>
        protected void CloseView()
        {
            // If no window has subscribed, nothing happens.
            if (this.ViewShouldClose != null)
            {
                ViewShouldClose(this, new System.EventArgs());
            }
        }

        /// <summary>
        /// Defines the HideableDialogSettings that is used to determine what controls/settings
        /// the user can manipulate in the "DialogSetting" dialog, and HOW they can manipulate them.
        /// </summary>
		public static HideableDialogSettings GetHideableDialogSettings()
		{
			var hdSettings = new HideableDialogSettings();

			hdSettings.Id = "HardwareOff.Dialogs";

			hdSettings.Title = HideableNonTaskDialogStrings.GetString("HWOff_Title");
            hdSettings.Category = HideableNonTaskDialogStrings.GetString("HWOff_Category");
            hdSettings.Application = HostApplicationServices.Current.Product;            

            // This is a XAML TextBlock string whose {0} slot receives the localized preview text.
            string resTemplate = "<TextBlock Margin=\"0,8,0,0\" TextWrapping=\"Wrap\" FontSize=\"12\" Foreground=\"Black\" Text=\"{0}\" xmlns=\"clr-namespace:System.Windows.Controls;assembly=PresentationFramework\"/>";

            string product = HostApplicationServices.Current.Product;

            string resLocalizedText = HideableNonTaskDialogStrings.GetString("HWOff_Preview");
            // If the localized string is empty or missing, Preview is left unset.
            if (!string.IsNullOrEmpty(resLocalizedText))
            {
				hdSettings.Preview = string.Format(resTemplate, resLocalizedText.Replace("%PRODUCTNAME%", product));
			}
			return hdSettings;
		}

		#region Commands
		/// <summary>
		/// Each read returns a new command, and that command only raises ViewShouldClose.
		/// </summary>
		public ICommand Cm_Close
		{
			get
			{
				return new DelegateCommand(
					() =>
					{
						CloseView();
					});
			}
		}

		public ICommand Cm_Info
		{
			get
			{
				return new DelegateCommand(
					() =>
					{
						try
						{
							string url = "http://www.vendor.example/agx";

							// Process.Start with an address opens it in the default browser. Any
							// failure is ignored.
							Process.Start(url);
						}
						catch
						{
							// Ignore failure to launch the browser.
						}
					});
			}
		}

		public ICommand Cm_BrowseToCardDatabase
		{
			get
			{
				return new DelegateCommand(
					// Action
					() =>
						{
							try
							{
								// The address is filled with ProductCode, OSID and CardID in that
								// order, so these IDs must be set before the command runs.
								string url = string.Format(VideoCardURLBase, ProductCode, OSID, CardID);

								Process.Start(url);
							}
							catch
							{
								// Ignore failure to launch the browser.
							}
						});
			}
		}
		#endregion
	}
}
