/*
 * Adds cloud-settings sync entries to the sign-in button's drop-down menu and carries out their
 * commands. SyncManager waits for the first Idle event on which the InfoCenter toolbar exists. It
 * then builds its menu items once and subscribes to the drop-down's opening and to the sync
 * manager's logout event. On every opening it inserts items chosen from the current SyncService
 * state. Clicks reach Execute through ICommand, except for the checkable sync toggle, which acts
 * through its PropertyChanged event. A second small class adds a learn-more item to the same menu
 * while the user is signed out.
 */
using System;
using System.Windows.Input;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.Internal;
using Core = Autodesk.AutoCAD.ApplicationServices.Core;

namespace Autodesk.AutoCAD.Windows.Sync
{
	using InfoCenter = Autodesk.Internal.InfoCenter;

	internal class SyncManager : ICommand
	{
		#region Private fields
		RibbonMenuItem menuItemSyncMySetting;
		RibbonMenuItem menuItemLoadSetting;
		RibbonMenuItem menuItemCloudOptions;
		RibbonMenuItem menuItemViewOnlineAccount;
		RibbonMenuItem menuItemUploadingSettings;
		RibbonMenuItem menuItemDownloadingSettings;
		RibbonMenuItem menuItemSyncAgain;
		SyncBalloonNotification mBalloonNotificationManager;

		/// <summary>
		/// Filled lazily by the Manager property, which calls DataSyncManager.GetManager while the
		/// field is null; once a non-null manager is returned, later reads reuse it.
		/// </summary>
		DataSyncManager m_syncManager;
		
		#endregion Private Fields

		#region Private properties

		private DataSyncManager Manager
		{
			get
			{
				if (null == m_syncManager)
				{
					m_syncManager = DataSyncManager.GetManager();
				}

				return m_syncManager;
			}
		}

		#endregion
		#region Constructors

		/// <summary>
		/// Only subscribes to Idle and creates the balloon manager here; the menu items stay null
		/// until Application_Idle builds them.
		/// </summary>
		public SyncManager()
		{
			// ComponentManager.InfoCenterToolBar is not initialized while
			// constructing a SyncManager. Hence it is initialized in Idle event.
			Core.Application.Idle += Application_Idle;
			mBalloonNotificationManager = new SyncBalloonNotification();
		}

		/// <summary>
		/// Runs on each idle tick until the toolbar exists, then builds the items, registers
		/// listeners and unsubscribes, so this work happens once.
		/// </summary>
		private void Application_Idle(object sender, EventArgs e)
		{
			// Rendering of "Sync settings" menu item in "Sign In" menu  
			// is delayed until InfoCenterToolBar.WebServicesLoginButton is created.
			if (null == ComponentManager.InfoCenterToolBar)
				return;

			CreateMenuItems();

			RegisterListener();
			Core.Application.Idle -= Application_Idle;
		}

		#endregion

		#region Private methods
		/// <summary>
		/// Items that get this object as CommandHandler route their clicks to Execute. The sync
		/// toggle has no handler and is driven by IsChecked changes instead. The uploading and
		/// downloading items have none either, so they only show status.
		/// </summary>
		private void CreateMenuItems()
		{
			menuItemSyncMySetting = new RibbonMenuItem();
			menuItemSyncMySetting.Text = ResxResource.GetString("Sync_MenuItem_SyncMySettings"); // "Sync my settings"
			menuItemSyncMySetting.IsCheckable = true;
			menuItemSyncMySetting.IsToolTipEnabled = false;

			menuItemLoadSetting = new RibbonMenuItem();
			menuItemLoadSetting.Text = ResxResource.GetString("Sync_MenuItem_LoadSettings"); // "Load My Settings"
			menuItemLoadSetting.CommandHandler = this;
			menuItemLoadSetting.IsToolTipEnabled = false;

			menuItemCloudOptions = new RibbonMenuItem();
			menuItemCloudOptions.Text = ResxResource.GetString("Sync_MenuItem_CloudOptions");  // "Cloud Options"
			menuItemCloudOptions.CommandHandler = this;
			menuItemCloudOptions.IsToolTipEnabled = false;

			menuItemViewOnlineAccount = new RibbonMenuItem();
			menuItemViewOnlineAccount.Text = ResxResource.GetString("Sync_MenuItem_ViewOnlineAccount"); // "View Online Account"
			menuItemViewOnlineAccount.CommandHandler = this;
			menuItemViewOnlineAccount.IsToolTipEnabled = false;

			menuItemSyncAgain = new RibbonMenuItem();
			menuItemSyncAgain.Text = ResxResource.GetString("Sync_MenuItem_SyncAgain");  //"Sync Again"
			menuItemSyncAgain.CommandHandler = this;
			menuItemSyncAgain.IsToolTipEnabled = false;

			menuItemUploadingSettings = new RibbonMenuItem();
			menuItemUploadingSettings.Text = ResxResource.GetString("Sync_MenuItem_UploadingSettings"); // synchronizing
			menuItemUploadingSettings.IsToolTipEnabled = false;

			menuItemDownloadingSettings = new RibbonMenuItem();
			menuItemDownloadingSettings.Text = ResxResource.GetString("Sync_MenuItem_DownloadingSettings"); // synchronizing
			menuItemDownloadingSettings.IsToolTipEnabled = false;
		}

		public void RegisterListener()
		{
			// Dereferences the toolbar and its login button directly, which Application_Idle
			// checks for before calling this.
			ComponentManager.InfoCenterToolBar.WebServicesLoginButton.DropDownOpened += WebServicesLoginButton_DropDownOpened;
            // Register event handlers if the manager is created 
            if (null != Manager)
            {
                Manager.LoggedOut += OnManagerLoggedOut;
            }
		}

        /// <summary>
        /// After the sync animation is stopped, a sign-out prompt appears only when a settings
        /// backup exists. Only a dialog result of 1001 deletes the backup, and any other result
        /// restores the previous settings. If the dialog cannot be created, neither happens.
        /// </summary>
        private void OnManagerLoggedOut()
        {
            // Turn off animation when user signs out
            InfoCenter.WebServicesLoginButton webServicesLogin = ComponentManager.InfoCenterToolBar.WebServicesLoginButton;
            webServicesLogin.StopAnimation(InfoCenter.WebServicesAnimationType.DataSync);

			if (!Manager.IsBackupAvailable)
			{
			    return;
			}
			
			TaskDialog dlg = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "AutoCAD.SignOut", null);
			if (null != dlg)
			{
				dlg.CustomMainIcon = Utils.GetAcadResourceIcon("IDI_SYNC_WARNING");
				int result = dlg.Show(Core.Application.MainWindow.Handle);
                var clickedYes = (result == 1001);
				if (!clickedYes)
				{
					Manager.RestorePreviousSettings();
					return;
				}
				
				Manager.DeleteBackupSettings();
			}
        }

		private void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
		{
			if (null == Manager) 
				return;

			InfoCenter.WebServicesLoginButton webServicesLogin = sender as InfoCenter.WebServicesLoginButton;
			if (null == webServicesLogin)
				return;

            if(webServicesLogin.IsLoggedIn && Utils.IsCustSyncEnabled())
			{
                UpdateMenuItemStates();
                // Counts insert positions so the items chosen below appear at the top of the menu
                // in order, ahead of anything the menu already holds. Example: with settings
                // ready, sync on and one drawing open, Load Settings goes to 0, Cloud Options to
                // 1, View Online Account to 2 and the separator to 3.
                int addedItems = 0;
                if (SyncService.IsSettingsReady && SyncService.OnlineSettingsSync == 1)
                {
                    webServicesLogin.Items.Insert(addedItems++, menuItemLoadSetting); //"Load Settings"
                }
                else
                {
                    webServicesLogin.Items.Insert(addedItems++, menuItemSyncMySetting);
                }

                if (Core.Application.DocumentManager.Count > 0)
                {
                    webServicesLogin.Items.Insert(addedItems++, menuItemCloudOptions);
                }

                webServicesLogin.Items.Insert(addedItems++, menuItemViewOnlineAccount);
                webServicesLogin.Items.Insert(addedItems++, new RibbonSeparator());

				// Status lines are appended at the end of the menu instead, each after its own
				// separator. The Sync Again entry appears when out of sync; otherwise a
				// downloading line, an uploading line, or both, appear.
				if (1 == SyncService.OnlineSettingsSync)
				{
					if (!SyncService.IsOutOfSync)
					{
						if (SyncService.IsDownloading)
						{
							webServicesLogin.Items.Add(new RibbonSeparator());
							webServicesLogin.Items.Add(menuItemDownloadingSettings);
						}
						if (SyncService.IsUploading)
						{
							webServicesLogin.Items.Add(new RibbonSeparator());
							webServicesLogin.Items.Add(menuItemUploadingSettings);
						}
					}
					else
					{
						webServicesLogin.Items.Add(new RibbonSeparator());
						webServicesLogin.Items.Add(menuItemSyncAgain);
					}
				}
			}

			// Applies to every non-separator item in the menu, including ones added by other code.
			// With no document open, 1 > 0 is true, so all of them are disabled.
			bool isDocMgrCountZero = (1 > Core.Application.DocumentManager.Count);
			foreach (RibbonItem item in webServicesLogin.Items)
			{
				if (item is RibbonSeparator)	
					continue;
				item.IsEnabled = !isDocMgrCountZero;			
            }
		}

		private void UpdateMenuItemStates()
		{
			if (null != Manager)
			{
				// The handler is detached while IsChecked is set from the service state, so this
				// programmatic change does not trigger SyncMySettings; it is reattached
				// afterwards.
				menuItemSyncMySetting.PropertyChanged -= OnMenuItemPropertyChanged;
				menuItemSyncMySetting.IsChecked = (SyncService.OnlineSettingsSync == 1);
                // The toggle shows the sync-error text only when sync is on and out of sync;
                // otherwise it shows the normal label.
                if (SyncService.IsOutOfSync && SyncService.OnlineSettingsSync == 1)
                {
					menuItemSyncMySetting.Text = ResxResource.GetString("Sync_MenuItem_SyncError");
                }
                else
                {
                    menuItemSyncMySetting.Text = ResxResource.GetString("Sync_MenuItem_SyncMySettings");
                }
				menuItemSyncMySetting.PropertyChanged += OnMenuItemPropertyChanged;
            }
        }

        private void OnMenuItemPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only an IsChecked change on the sync toggle calls SyncMySettings; Text changes and
            // other properties are ignored.
            if (e.PropertyName == RibbonCommandItem.IsCheckedPropertyName)
            {
                if(sender == menuItemSyncMySetting)
                {
                    SyncService.SyncMySettings();
                }
                else
                {
                    // this should not have occurred
                    DebugUtil.Assert(false, "Invalid SSO DropDown item");
                }
            }
        }

		#endregion
		#region ICommand implementation 

		public event System.EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		void RaiseCanExecuteChangedEvent()
		{
			if (null != CanExecuteChanged)
			{
				CanExecuteChanged(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Dispatches by comparing the passed parameter with each stored item instance; null, a
		/// non-menu-item, or an unknown item does nothing.
		/// </summary>
		public void Execute(object parameter)
		{
			RibbonMenuItem menuItem = parameter as RibbonMenuItem;
			if (null == menuItem)
			{
				return;
			}
			if (menuItemLoadSetting == menuItem)
			{
				if (Manager != null)
				{
					Manager.LoadCustomSettings();
				}
			}
			else if (menuItemCloudOptions == menuItem)
			{
				SyncService.SyncOptions();
			}
			else if (menuItemViewOnlineAccount == menuItem)
			{
				SyncService.ViewOnlineAccount();
			}
			else if (menuItemSyncAgain == menuItem)
			{
				// The out-of-sync flag is cleared right after the sync starts, so the next opening
				// of the menu no longer offers Sync Again.
				SyncService.SyncNow();
				SyncService.IsOutOfSync = false;
			}
		}

		#endregion
	}

	/// <summary>
	/// Builds its item at construction and dereferences the login button immediately, so the
	/// InfoCenter toolbar must already exist when this is created.
	/// </summary>
	internal class AboutAutodeskCloudMenuItem : ICommand
	{
		RibbonMenuItem menuItemAboutAutodeskCloud;

		public AboutAutodeskCloudMenuItem()
		{
			menuItemAboutAutodeskCloud = new RibbonMenuItem();
			menuItemAboutAutodeskCloud.Text = ResxResource.GetString("Sync_MenuItem_LearnMore");
			menuItemAboutAutodeskCloud.CommandHandler = this;
			menuItemAboutAutodeskCloud.IsToolTipEnabled = false;

			ComponentManager.InfoCenterToolBar.WebServicesLoginButton.DropDownOpened += WebServicesLoginButton_DropDownOpened;
		}

		void WebServicesLoginButton_DropDownOpened(object sender, EventArgs e)
		{
			InfoCenter.WebServicesLoginButton webServicesLogin = sender as InfoCenter.WebServicesLoginButton;
			if ( null == webServicesLogin)
				return;

			// The item is appended with a separator at the end of the menu only while signed out.
			if (!webServicesLogin.IsLoggedIn)
			{
				webServicesLogin.Items.Add(new RibbonSeparator());
				webServicesLogin.Items.Add(menuItemAboutAutodeskCloud);
			}
		}

		#region ICommand implementation 

		public event System.EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		void RaiseCanExecuteChangedEvent()
		{
			if (null != CanExecuteChanged)
			{
				CanExecuteChanged(this, EventArgs.Empty);
			}
		}

		public void Execute(object parameter)
		{
			RibbonMenuItem menuItem = parameter as RibbonMenuItem;
			if (null == menuItem)
			{
				return;
			}
			if (menuItemAboutAutodeskCloud == menuItem)
			{
				// Hands a fixed web address to Process.Start for the system to open.
				System.Diagnostics.Process.Start("http://cloud-portal.example");
			}
		}

		#endregion

	}

} // namespace Autodesk.AutoCAD.Windows.Sync
