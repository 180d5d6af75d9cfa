/*
 * Static entry points for the customization sync commands: enabling or disabling sync, syncing
 * now, viewing the online account, and opening the settings dialog or the options tab. It also
 * holds static flags shared with the balloon notifier. Each command requires that
 * Utils.IsCustSyncEnabled passes and that a data sync manager exists. If the user is logged out,
 * the command asks WSUtils.Login for a login and stops when that fails. OnlineSettingsSync reads
 * the ONLINESETTINGSSYNC system variable, but its setter works through the manager's EnableSync
 * and DisableSync calls. Enabling and disabling go through task dialogs whose results map onto
 * CustomizationSyncChoice.
 */
using System;
using System.Runtime.InteropServices;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;

using ACAD_APP = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Windows.Sync
{
    public class SyncService
    {
        public const string SYSVAR_ONLINESETTINGSSYNC = "ONLINESETTINGSSYNC";
        /// <summary>
        /// Passed through Utils.GetActualIndex to choose the tab that SyncOptions opens in the
        /// options dialog.
        /// </summary>
        private const int ONLINE_TAB = 10;

        // For displaying About
        private static AboutAutodeskCloudMenuItem mAboutAutodeskCloud;
        //This value indicates whether the out of sync status notification is to be shown.
        private static bool mbOutOfSync = false;
        public delegate void SyncErrorStatusChangedHandler(bool bOutOfSync);

        #region Properties
        private static SyncManager Manager { get; set; }
        #endregion

        //Initialises Sync Manager
        public static void Initialize()
        {
            // Only the first call creates the SyncManager. Later calls do nothing.
            if (Manager == null)
            {
                Manager = new SyncManager();
            }
        }

        /// <summary>
        /// Makes a call to the selective sync manager to initiate the selective sync process
        /// </summary>
        public static void SyncMySettings()
        {
            if (!Utils.IsCustSyncEnabled())
                return;
            DataSyncManager mgr = DataSyncManager.GetManager();
            if (mgr == null)
                return;
            // Because of short-circuiting, Login is tried only when the user is logged out, and a
            // failed login ends the command.
            if (!mgr.IsLoggedIn() && !WSUtils.Login())
                return;

            // First Sync Initiate Begins
            if (OnlineSettingsSync == (short)0)
            {
                // On a computer with no local sync data while the cloud already has data, the
                // new-computer dialog appears. Accepting it enables sync and runs the first-time
                // sync. Declining returns with nothing changed.
                if (!(mgr.IsCustomizationDataAvailableInSyncFolder()) && mgr.IsCustomizationDataAvailableInCloud())
                {
                    // OK button should be universal in all languages
                    bool choice = Utils.ShowNewComputerTaskDialog();

                    if (choice == true)
                    {
                        OnlineSettingsSync = (short)1;  // Sync enabled
                        mgr.SyncSettingsFirstTime();
                        return;
                    }
                }
                else
                {
                    //CUSTOMIZATIONSYNC_ENABLE
                    TaskDialog enableTaskDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                        AcadTaskDialogs.AutoCADEnableCustomizationSync, null);
                    if (enableTaskDialog == null)
                        return;
                    // The callback handles the dialog's hyperlink by opening the settings dialog.
                    enableTaskDialog.Callback = ChooseSettingsLinkClicked;
                    enableTaskDialog.CustomMainIcon = Utils.GetAcadResourceIcon("RCDATA_32_ENABLE_SYNC_SETTINGS");
                    ShowEnableDisableSyncTaskDialog(enableTaskDialog);
                    return;
                }
            }
            else
            {
                //CUSTOMIZATIONSYNC_DISABLE
                TaskDialog disableTaskDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                    AcadTaskDialogs.AutoCADDisableCustomizationSync, null);
                if (disableTaskDialog == null)
                    return;
                disableTaskDialog.Callback = ChooseSettingsLinkClicked;
                disableTaskDialog.CustomMainIcon = Utils.GetAcadResourceIcon("RCDATA_32_DISABLE_SYNC_SETTINGS");
                ShowEnableDisableSyncTaskDialog(disableTaskDialog);
            }
        }

        private static void ShowEnableDisableSyncTaskDialog(TaskDialog taskDlg)
        {
            // The dialog's result is cast straight to the enum, so its button ids must be 1001 and
            // 1002. Any other result, such as a cancel, only triggers the assertion.
            CustomizationSyncChoice choice =
                (CustomizationSyncChoice)taskDlg.Show(ACAD_APP.MainWindow.Handle);
            if (choice == CustomizationSyncChoice.DisableSync)
            {
                OnlineSettingsSync = (short)0;
            }
            else if (choice == CustomizationSyncChoice.EnableSync)
            {
                DataSyncManager mgr = DataSyncManager.GetManager();

                // When local sync data exists, sync is enabled. If that data has been updated, the
                // user is also shown the conflicting-settings dialog.
                if (mgr.IsCustomizationDataAvailableInSyncFolder())
                {
                    OnlineSettingsSync = (short)1;
                    if (mgr.IsCustomizationDataUpdated())
                    {
                        Utils.ShowConflictingSettingsTaskDialog();
                    }
                    return;
                }
                else
                {
                    // The value is true when the cloud already has data. Only when it does not is
                    // TriggerUpdate(null) called to push the local settings up.
                    bool fCloudSyncPrefBlank = mgr.IsCustomizationDataAvailableInCloud();
                    // User decides to continue with enabling sync
                    OnlineSettingsSync = (short)1;
                    if (!fCloudSyncPrefBlank)
                    {
                        // Fool CAD to upload his local settings to cloud
                        mgr.TriggerUpdate(null);
                    }
                    return;
                }
            }
            else
            {
                DebugUtil.Assert(false, "Invalid choice.");
            }
            return;
        }

        /// <summary>
        /// Makes a call to the selective sync manager to initiate the sync now process
        /// </summary>
        public static void SyncNow()
        {
            if (DataSyncManager.GetManager() != null)
            {
                DataSyncManager.GetManager().SyncNow();
            }
        }

        [DllImport("user32.dll")]
        public static extern bool SetForegroundWindow(IntPtr hWnd);
        /// <summary>
        /// Returns false for every notification. On a hyperlink click, it opens the settings dialog
        /// and then brings the task dialog back to the foreground.
        /// </summary>
        private static bool ChooseSettingsLinkClicked(
            ActiveTaskDialog taskDialog,
            TaskDialogCallbackArgs args,
            object mpCallbackData)
        {
            if (args.Notification == TaskDialogNotification.HyperlinkClicked)
            {
                Utils.DisplaySettingsDialog();
                SetForegroundWindow(taskDialog.Handle);
            }
            return false;
        }

        public static void ViewOnlineAccount()
        {
            if (!Utils.IsCustSyncEnabled())
                return;
            DataSyncManager mgr = DataSyncManager.GetManager();
            if (mgr == null)
                return;
            if (!mgr.IsLoggedIn() && !WSUtils.Login())
                return;
            mgr.ViewOnlineAccount();
        }

        /// <summary>
        /// Shows the customization sync settings node in config category in options dialog
        /// </summary>
        public static void SyncSettings()
        {
            if (!Utils.IsCustSyncEnabled())
                return;
            DataSyncManager mgr = DataSyncManager.GetManager();
            if (mgr == null)
                return;
            if (!mgr.IsLoggedIn() && !WSUtils.Login())
                return;
            Utils.DisplaySettingsDialog();
        }

        /// <summary>
        /// Opens the options dialog on the tab derived from ONLINE_TAB, after the same gating as
        /// the other commands.
        /// </summary>
        public static void SyncOptions()
        {
            if (!Utils.IsCustSyncEnabled())
                return;
            DataSyncManager mgr = DataSyncManager.GetManager();
            if (mgr == null)
                return;
            if (!mgr.IsLoggedIn() && !WSUtils.Login())
                return;
            Utils.InvokeOptionsDialog(Utils.GetActualIndex(ONLINE_TAB).ToString(), false, 7344u, true);
        }

        /// <summary>
        /// The getter casts the system variable to short. The setter accepts only 0 or 1, checked
        /// by DebugUtil.Verify, and does nothing for other values or when there is no manager. It
        /// never writes the variable itself.
        /// </summary>
        public static short OnlineSettingsSync
        {
            get
            {
                return (short)(ACAD_APP.GetSystemVariable(SYSVAR_ONLINESETTINGSSYNC));
            }
            set
            {
                if (DebugUtil.Verify(value == (short)0 || value == (short)1))
                {
                    DataSyncManager mgr = DataSyncManager.GetManager();
                    if (mgr == null)
                        return;

                    if (value == (short)1)
                        mgr.EnableSync();
                    else
                        mgr.DisableSync();
                }
            }
        }

        /// <summary>
        /// These values must equal the button ids returned by the enable and disable task dialogs.
        /// </summary>
        public enum CustomizationSyncChoice
        {
            EnableSync = 1001,
            DisableSync = 1002
        }

        /// <summary>
        /// These static flags are shared by every SyncBalloonNotification instance, whose event
        /// handlers set and clear them.
        /// </summary>
        public static bool IsSettingsReady
        { get; set; }

        public static bool IsDownloading
        { get; set; }

        public static bool IsUploading
        { get; set; }

        /// <summary>
        /// Creates the menu item at most once, and only when the InfoCenter toolbar exists. While
        /// the toolbar is missing, later calls try again.
        /// </summary>
        public static void InitializeAboutAutodeskCloud()
        {
            if (mAboutAutodeskCloud == null && ComponentManager.InfoCenterToolBar != null)
            {                
                mAboutAutodeskCloud = new AboutAutodeskCloudMenuItem();
            }
        }

        /// <summary>
        /// Set to true by the second sync error. Cleared by a counter reset, by disabling sync, by
        /// login or logout, and by the SyncNow balloon action.
        /// </summary>
        public static bool IsOutOfSync
        {
            set { mbOutOfSync = value; }
            get { return mbOutOfSync; }
        }
    }

    
}
