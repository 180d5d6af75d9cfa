/*
 * Turns events from the data sync manager into InfoCenter balloon notifications and keeps the
 * static flags on SyncService in step with them. The constructor subscribes to the manager's
 * events, to the application's EnterModal and LeaveModal events, and to changes of the
 * ONLINESETTINGSSYNC variable. The handlers update the flags and call ShowCustSyncBalloon. A
 * settings-ready balloon that comes up while a modal dialog is open or the application is busy is
 * shelved in mbBalloonDisplayPending and replayed on LeaveModal. A WinForms timer shows it again
 * until the settings are loaded or sync is turned off. SyncError statuses are counted, and the
 * out-of-sync balloon appears only on the second error with no success in between.
 */
using System;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows.Data;
using System.Windows.Forms;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.InfoCenter;

using ACAD_APP = Autodesk.AutoCAD.ApplicationServices.Core.Application;
namespace Autodesk.AutoCAD.Windows.Sync
{
    public class SyncBalloonNotification
    {
        /// <summary>
        /// 10 * 60 * 1000 = 600000 ms, which is ten minutes. This is the normal gap between repeats
        /// of the settings-ready balloon.
        /// </summary>
        private const int LOADSETTING_TIMER_INTERVAL = 10 * 60 * 1000;
        /// <summary>
        /// 10 * 1000 = 10000 ms. ShowCustSyncBalloon switches the timer to this shorter interval
        /// while the application is not quiescent, so the balloon is retried sooner.
        /// </summary>
        private const int LOADSETTING_MODEL_OPEN_TIMER_INTERVAL = 10 * 1000;
        /// <summary>
        /// This is read once, at construction. If it is null, ShowCustSyncBalloon returns at once
        /// for every balloon type, including the shelving logic for settings-ready.
        /// </summary>
        private PaletteMgr mInfoCenter = ComponentManager.InfoCenterPaletteManager;
        DataSyncManager mManager = DataSyncManager.GetManager();
        /// <summary>
        /// Each balloon kind passes its own message id as the first argument to ShowBalloon. All
        /// kinds share the single application name in msBalloonAppName.
        /// </summary>
        private const string msUploadingMsgId = "CustSyncUploadingBalloon";
        private const string msUploadFinishMsgId = "CustSyncUploadFinishBalloon";
        private const string msDownloadingMsgId = "CustSyncDownloadingBalloon";
        private const string msSettingsReadyMsgId = "CustSyncSettingsReadyBalloon";
        private const string msErrorMsgId = "CustSyncErrorBalloon";
        private const string msOutOfSyncMsgId = "CustSyncOutOfSyncErrorBalloon";
        private const string msBalloonAppName = "CustSyncBalloon";
        /// <summary>
        /// Login and logout reset this to true. UploadBegin clears it as soon as the cloud already
        /// holds customization data, and it stays false until the next login or logout.
        /// </summary>
        private bool mbShowUploadBeginBalloon = true;
        // True when we have pending balloon which is supressed due to 
        // modal dialog currently active on the UI
        bool mbBalloonDisplayPending = false;
        bool mbIsModalDialogOpen = false;
        WebServicesLoginButton mWebServicesLoginButton = null;
        /// <summary>
        /// This is set only when an uploading balloon was actually shown. As a result, UploadEnd
        /// shows the upload-complete balloon only to match an earlier upload balloon.
        /// </summary>
        bool mbShowUploadCompleteBalloon = false;
        /// <summary>
        /// Counts SyncError statuses since the last reset. The value 2 marks the point where the
        /// out-of-sync state and balloon begin.
        /// </summary>
        int miSyncErrorCounter = 0;

        /// <summary>
        /// The timer is created stopped in the constructor. ShowSettingsReadyBalloon starts or
        /// restarts it, and it is stopped by the tick handler or by StopUploadDownloadNotification.
        /// </summary>
        System.Windows.Forms.Timer LoadSettingBalloonTimer { get; set; }

        /// <summary>
        /// Selects the branch that ShowCustSyncBalloon takes for the resource strings, the message
        /// id and the click callback.
        /// </summary>
        public enum CustomizationSyncBalloonType
        {
            kUploading = 0,
            kUploadComplete,
            kDownloading,
            kSettingsReady,
            kError,
            kOutOfSyncError
        }

        public SyncBalloonNotification()
        {


            mManager.DownloadBegin += new SyncStateChangedEventHandler(DownloadBegin);
            mManager.SettingsReady += new SyncStateChangedEventHandler(SettingsReady);
            mManager.SettingsLoaded += new SyncStateChangedEventHandler(SettingsLoaded);
            mManager.UploadBegin += new SyncStateChangedEventHandler(UploadBegin);
            mManager.UploadEnd += new SyncStateChangedEventHandler(UploadEnd);
            mManager.ErrorsOccured += new SyncStateChangedEventHandler(ErrorsOccured);
            mManager.SyncStatusUpdated += new SyncStatusChangedEventHandler(SyncStatusUpdated);
            mManager.LoggedIn += new SyncStateChangedEventHandler(mManager_LoggedIn);
            mManager.LoggedOut+=new SyncStateChangedEventHandler(mManager_LoggedOut);

            ACAD_APP.EnterModal  += new EventHandler(AcadApplication_EnterModal);
            ACAD_APP.LeaveModal += new EventHandler(AcadApplication_LeaveModal);
            
            //We need this event to know when some property change ONLINESETTINGSSYNC
            SystemVariable var = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["ONLINESETTINGSSYNC"];
            // If the lookup returns null, no change listener is attached. Disabling sync is then
            // noticed only by SyncStatusUpdated and by the timer tick.
            if (var != null)
            {
                var.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(CustomizationSyncEnableStateChanged);
            }

            LoadSettingBalloonTimer = new System.Windows.Forms.Timer();
            LoadSettingBalloonTimer.Interval = LOADSETTING_TIMER_INTERVAL;
            LoadSettingBalloonTimer.Tick += new EventHandler(LoadSettingBalloonTimer_Tick);
            if (ComponentManager.InfoCenterToolBar != null)
            {
                mWebServicesLoginButton = ComponentManager.InfoCenterToolBar.WebServicesLoginButton;
            }
        }

        /// <summary>
        /// A login or a logout clears the out-of-sync counter, the progress flags and the timer. It
        /// also rearms the upload-begin balloon.
        /// </summary>
        void mManager_LoggedIn()
        {
            mbShowUploadBeginBalloon = true;            
            StopAllNotifications();
        }

        void mManager_LoggedOut()
        {            
            mbShowUploadBeginBalloon = true;
            StopAllNotifications();  
        }

        #region Custsync Balloon Notification
        /// <summary>
        /// The balloon is shown only when the flag goes from false to true, so repeated
        /// DownloadBegin events during one download produce a single balloon. SettingsReady or
        /// StopUploadDownloadNotification clears the flag.
        /// </summary>
        private void DownloadBegin()
        {
            if (!SyncService.IsDownloading)
            {
                ShowCustSyncBalloon(CustomizationSyncBalloonType.kDownloading);
            }
            SyncService.IsDownloading = true;
        }

        private void SettingsReady()
        {
            if (SyncService.IsDownloading)
            {
                SyncService.IsDownloading = false;
            }
            // This is set before the busy check, so the timer tick and the LeaveModal replay still
            // see that settings are waiting.
            SyncService.IsSettingsReady = true;
            // When shelved here, the timer is not started. The balloon then waits for LeaveModal
            // to replay it.
            if (mbIsModalDialogOpen || !Utils.IsInQuiescentState())
            {
                // Shelve down the notification as AcAp is busy with modal dialog
                mbBalloonDisplayPending = true;
                return;
            }
            else
            {
                ShowSettingsReadyBalloon();
            }
        }

        /// <summary>
        /// Stop followed by Start restarts the countdown, so the next repeat comes a full interval
        /// after this display. The timer is restarted even if ShowCustSyncBalloon shelved the
        /// balloon or shortened the interval.
        /// </summary>
        private void ShowSettingsReadyBalloon()
        {
            // Show balloon notification
            ShowCustSyncBalloon(CustomizationSyncBalloonType.kSettingsReady);

            if (!LoadSettingBalloonTimer.Enabled)
            {
                LoadSettingBalloonTimer.Start();
            }
            else
            {
                LoadSettingBalloonTimer.Stop();
                LoadSettingBalloonTimer.Start();
            }
        }

        /// <summary>
        /// Clearing this flag makes the next timer tick take its else branch and stop the timer.
        /// </summary>
        private void SettingsLoaded()
        {
            SyncService.IsSettingsReady = false;
        }

        /// <summary>
        /// Clears only the upload and download flags and stops the timer. IsSettingsReady and
        /// mbBalloonDisplayPending are left as they are.
        /// </summary>
        private void StopUploadDownloadNotification()
        {
            SyncService.IsUploading = false;
            SyncService.IsDownloading = false;
            LoadSettingBalloonTimer.Stop();
        }

        private void StopOutOfSyncNotification()
        {
            ResetSyncErrorCounter();
            SyncService.IsOutOfSync = false;            
        }

        private void StopAllNotifications()
        {
            StopOutOfSyncNotification();
            StopUploadDownloadNotification();
         }

        /// <summary>
        /// Example: after login the flag is true. If the cloud already has customization data, the
        /// flag is cleared and no uploading balloon appears. If not, the first UploadBegin while
        /// not already uploading shows the balloon and arms the completion balloon.
        /// </summary>
        private void UploadBegin()
        {
            if (mbShowUploadBeginBalloon && DataSyncManager.GetManager().IsCustomizationDataAvailableInCloud())
                mbShowUploadBeginBalloon = false;

            if (!SyncService.IsUploading && mbShowUploadBeginBalloon)
            {
                ShowCustSyncBalloon(CustomizationSyncBalloonType.kUploading);
                mbShowUploadCompleteBalloon = true; //Show the message only after upload begin balloon was shown
            }
            SyncService.IsUploading = true;
        }

        private void UploadEnd()
        {
            SyncService.IsUploading = false;
            if (mbShowUploadCompleteBalloon)
            {
                ShowCustSyncBalloon(CustomizationSyncBalloonType.kUploadComplete);
                mbShowUploadCompleteBalloon = false;
            }
        }

        /// <summary>
        /// Stops the progress state and the timer, then shows the error balloon. It then calls
        /// TriggerUpdate once for each reported error, using that error's setting id. A null error
        /// list leaves only the balloon.
        /// </summary>
        private void ErrorsOccured()
        {
            StopUploadDownloadNotification();
            ShowCustSyncBalloon(CustomizationSyncBalloonType.kError);
            var errors = mManager.GetErrors();
            if (errors == null)
                return;
            for (int i = 0; i < errors.Count; i++)
            {
                mManager.TriggerUpdate(errors[i].GetSettingId());
            }
        }

        /// <summary>
        /// Fires on any property change of the system variable, but acts only when the value is no
        /// longer 1.
        /// </summary>
        private void CustomizationSyncEnableStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SyncService.OnlineSettingsSync != 1)
                StopAllNotifications();
        }

        
        /// <summary>
        /// This function is called when the SyncStatus updated
        /// </summary>
        /// <param name="status">Current sync status</param>
        private void SyncStatusUpdated(SyncStatus status)
        {
            // While sync is off, every status clears all notification state and nothing else is
            // done.
            if(SyncService.OnlineSettingsSync != 1)
            {
                StopAllNotifications();
                return;
            }
            switch(status)
            {
                case SyncStatus.SyncError:
                    {
                        IncreaseSyncErrorCount();
                        //Only show Out of sync notification if we're out of sync for more than one checksettings cycle 
                        if(miSyncErrorCounter == 2)
                        {
                            if(ACAD_APP.DocumentManager.Count > 0)
                                ShowCustSyncBalloon(SyncBalloonNotification.CustomizationSyncBalloonType.kOutOfSyncError);
                            else
                                miSyncErrorCounter = 1; // Defer notification until first documnet window opens
                        }
                    }
                    break;
                case SyncStatus.SyncSuccess:
                    ResetSyncErrorCounter();
                    break;

                case SyncStatus.CheckingSettings:
                    //No Ui Changes for this state
                    break;

                // Any other status value only triggers the debug assertion and changes no state.
                default:
                    DebugUtil.Assert(false, "Invalid Sync Status.");
                    break;
            }
        }

        /// <summary>
        /// This function handles in increase in errors. 
        /// Sync errors can happen for many reasons e.g. min version change.
        /// So we don't want to put out of sync status immediately but only
        /// after few sync errors. Hence we increment the counter.
        /// </summary>
        private void IncreaseSyncErrorCount()
        {
            // The pre-increment means IsOutOfSync becomes true from the second error onward.
            if (++miSyncErrorCounter >= 2)
                SyncService.IsOutOfSync = true;
            if (miSyncErrorCounter > 1000000) //Putting limit to avoid overflow. Also no fault tolerance for min version change for ~8 days
                miSyncErrorCounter = 100; //Retain the out of sync status    
        }

        private void ResetSyncErrorCounter()
        {
            miSyncErrorCounter = 0;
            SyncService.IsOutOfSync = false;
        }

        /// <summary>
        /// Handles the ticks of LoadSettingBalloonTimer.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void LoadSettingBalloonTimer_Tick(object sender, EventArgs e)
        {
            // Repeats go back through ShowCustSyncBalloon. That call may shelve the balloon and
            // drop the interval to 10 seconds, or restore the 10-minute interval once the
            // application is quiescent.
            if (SyncService.IsSettingsReady && SyncService.OnlineSettingsSync == 1)
            {
                ShowCustSyncBalloon(CustomizationSyncBalloonType.kSettingsReady);
            }
            else
            {
                SyncService.IsSettingsReady = false;
                LoadSettingBalloonTimer.Stop();
            }
        }

        /// <summary>
        /// ShowSettingsReadyBalloon runs the shelving checks again. Any re-shelving it does is
        /// cleared on the next line, so a further retry then depends on the timer it has just
        /// restarted.
        /// </summary>
        void AcadApplication_LeaveModal(object sender, EventArgs e)
        {
            mbIsModalDialogOpen = false;

            // If there is any balloon notification pending, display it
            if (mbBalloonDisplayPending)
            {
                ShowSettingsReadyBalloon();
                mbBalloonDisplayPending = false;
            }
        }

        void AcadApplication_EnterModal(object sender, EventArgs e)
        {
            mbIsModalDialogOpen = true;
        }

        /// <summary>
        /// Show the balloon notification for different type of notification
        /// </summary>
        /// <param name="type"></param>
        public void ShowCustSyncBalloon(CustomizationSyncBalloonType type)
        {
            // Without an InfoCenter palette manager, no balloon is shown and no pending flag is
            // set.
            if (mInfoCenter == null)
                return;

            String title, subtitle, bodyText;

            switch (type)
            {
                // The uploading, upload-complete, downloading and error balloons all use a title
                // and subtitle from resources. They have no body text and no click callback.
                case CustomizationSyncBalloonType.kUploading:
                    {
                        title = ResxResource.GetString("CustSync_Uploading_Title");
                        subtitle = ResxResource.GetString("CustSync_Uploading_Message");

                        mInfoCenter.ShowBalloon(msUploadingMsgId, 
                            msBalloonAppName,
                            title,
                            subtitle,
                            null,
                            null);

                    }
                    break;
                case CustomizationSyncBalloonType.kUploadComplete:
                    {
                        title = ResxResource.GetString("CustSync_Upload_Finish_Title");
                        subtitle = ResxResource.GetString("CustSync_Upload_Finish_Message");

                        mInfoCenter.ShowBalloon(msUploadFinishMsgId,
                            msBalloonAppName,
                            title,
                            subtitle,
                            null,
                            null);
                    }
                    break;
                case CustomizationSyncBalloonType.kDownloading:
                    {
                        title = ResxResource.GetString("CustSync_Downloading_Title");
                        subtitle = ResxResource.GetString("CustSync_Downloading_Message");

                        mInfoCenter.ShowBalloon(msDownloadingMsgId,
                            msBalloonAppName,
                            title,
                            subtitle,
                            null,
                            null);
                    }
                    break;
                case CustomizationSyncBalloonType.kSettingsReady:
                    {
                        if (mbIsModalDialogOpen)
                        {
                            // Display the notification later when modal dialog closes
                            mbBalloonDisplayPending = true;
                            return;
                        }

                        // Example: while a command is running, the interval drops from 600000 to
                        // 10000 ms. A later tick that finds the application quiescent sets it back
                        // to 600000 and shows the balloon.
                        if (!Utils.IsInQuiescentState())
                        {
                            // Set the flag to show the notification later
                            mbBalloonDisplayPending = true;
                            
                            // Timer interval is set to MODEL_OPEN_TIMER_INTERVAL so that next tick thread
                            // cant process next iteration, by which the balloon display is supressed due
                            // command execution
                            LoadSettingBalloonTimer.Interval = LOADSETTING_MODEL_OPEN_TIMER_INTERVAL;
                            return;
                        }
                        else
                        {
                            LoadSettingBalloonTimer.Interval = LOADSETTING_TIMER_INTERVAL;
                        }

                        // Also Supress ballon notification when there 
                        // are no documents open in AutoCAD
                        if (ACAD_APP.DocumentManager.Count <= 0)
                            return;

                        title = ResxResource.GetString("CustSync_Settings_Ready_Title");
       
                        string note1 = ResxResource.GetString("CustSync_Settings_Ready_Action1");
                        string note2 = ResxResource.GetString("CustSync_Settings_Ready_Action2");
                        // The body text is the two action strings joined by a newline, and the
                        // subtitle is left empty.
                        bodyText = note1 + "\n" + note2;

                        // Clicking this balloon calls LoadSettings, which asks the manager to load
                        // the downloaded settings.
                        mInfoCenter.ShowBalloon(msSettingsReadyMsgId,
                            msBalloonAppName,
                            title,
                            "",
                            bodyText,
                            LoadSettings);
                    }
                    break;
                case CustomizationSyncBalloonType.kError:
                    {
                        title = ResxResource.GetString("CustSync_Error_Title");
                        subtitle = ResxResource.GetString("CustSync_Error_Message");

                        mInfoCenter.ShowBalloon(msErrorMsgId,
                            msBalloonAppName,
                            title,
                            subtitle,
                            null,
                            null);
                    }
                    break;
                case CustomizationSyncBalloonType.kOutOfSyncError:
                    {
                        title = ResxResource.GetString("CustSync_OutOfSync_Error_Title");
                        subtitle = ResxResource.GetString("CustSync_OutOfSync_Error");
                        bodyText = ResxResource.GetString("CustSync_OutOfSync_TryAgain");
                        // Clicking the out-of-sync balloon runs SyncNow.
                        mInfoCenter.ShowBalloon(msOutOfSyncMsgId,
                            msBalloonAppName,
                            title,
                            subtitle,
                            bodyText,
                            SyncNow);
                    }
                    break;
            }
        }

        #endregion

        #region BalloonNotificationCallback
        /// <summary>
        /// Adapter that lets the parameterless LoadSettings serve as a balloon click handler.
        /// </summary>
        public void LoadSettings(object sender, BalloonFunctionClickedEventArgs e)
        {
            LoadSettings();
        }

        public void LoadSettings()
        {
            if (DataSyncManager.GetManager() != null)
            {
                DataSyncManager.GetManager().LoadCustomSettings();
            }
        }

        /// <summary>
        /// IsOutOfSync is cleared here but miSyncErrorCounter is not. If the counter is already 2
        /// or more, the next SyncError sets the flag again without showing a new balloon.
        /// </summary>
        public void SyncNow(object sender, BalloonFunctionClickedEventArgs e)
        {
            SyncService.SyncNow();
            SyncService.IsOutOfSync = false;
        }
        #endregion
    }
}
