/*
 * Shows info-center balloons for each stage of a plug-in download and load, plus the progress
 * dialog behind the downloading balloon. The static constructor fetches the info-center palette
 * manager and builds one shared dialog, so every callback works on the same dialog, whose Tag
 * holds the token of the current download. OnDownloadStart resets the dialog and shows a balloon
 * whose action opens it, and OnDownloadProgress then feeds it byte counts. The complete, error,
 * loaded and failed callbacks each call Stop to hide and reset the dialog before showing their own
 * balloon. Cancelling in the dialog reads the token back from Tag and cancels that job.
 */
using System;
using System.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.InfoCenter;
using System.Windows.Threading;
using System.IO;
namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class AppLoaderBalloonHelper
    {
        /// <summary>
        /// Stages of a plug-in download and load with fixed numeric values 0 to 4, one per On...
        /// callback below.
        /// </summary>
        public enum AppLoaderStatus
        {
            DownloadStart = 0,
            DownloadComplete = 1,
            DownloadError = 2,
            ApplicationLoaded = 3,
            ApplicationFailed = 4
        }

        /// <summary>
        /// Null when the component manager has no info-center palette manager, in which case each
        /// On... balloon method returns at once without showing anything.
        /// </summary>
        static PaletteMgr mInfoCenter;
        /// <summary>
        /// One dialog shared by all downloads; its Tag carries the uint token of the download being
        /// shown, and Stop sets it back to null.
        /// </summary>
        static DownloadMgrDlg mDlg;
        static string mAppName;

        static AppLoaderBalloonHelper()
        {
            // A static constructor runs once before first use, so the cancel handler is attached
            // exactly once however many downloads start.
            mInfoCenter = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager;
            mDlg = new DownloadMgrDlg();
            mDlg.DownloadCancelled += new DownloadCancelledEventHandler(DownloadCancelled);
            mDlg.DownloadUnits = Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_Bytes");
            mAppName = ResxResource.GetString("AppLoader_Balloon_AppName");
        }


        /// <summary>
        /// Hides the dialog and clears its sizes and token so the next OnDownloadStart begins from
        /// zero; every terminal callback and the cancel handler call it.
        /// </summary>
        public static void Stop()
        {
            mDlg.Hide();
            mDlg.TotalSize = 0;
            mDlg.DownloadSoFar = 0;
            mDlg.Tag = null;
        }

        /// <summary>
        /// Progress callback from downloader to update the download balloon and progress dialog 
        /// </summary>
        public static void OnDownloadProgress(uint nToken, uint nBytesRead, uint nBytesTotal)
        {
            // The total is rewritten on every call, so a size reported late still reaches the
            // dialog before the bytes read are applied.
            mDlg.TotalSize = (int)nBytesTotal;
            mDlg.UpdateDownloadSize(nBytesRead);
        }

        /// <summary>
        /// Application download start callback driven from the downloader
        /// </summary>
        public static void OnDownloadStart(string productName, uint nToken)
        {
            if (mInfoCenter == null)
                return;

            // No bundle name defined...
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");
            // Setup our progress dialog - for when the user clicks into the balloon
            mDlg.Title = ResxResource.GetString("AppLoader_DownloadProgressDialog_Title");
            // The banner resource is a format string that receives the product name, already
            // replaced by the unnamed-plug-in text when empty.
            mDlg.DownloadTitle = string.Format(ResxResource.GetString("AppLoader_DownloadProgressDialog_Banner"), productName);
            mDlg.CancelButton = ResxResource.GetString("AppLoader_DownloadProgressDialog_CancelButton");
            mDlg.TotalSize = 0;
            mDlg.DownloadSoFar = 0;
            // Boxed as uint because DownloadCancelled unboxes it as uint; storing any other type
            // here would make that cast fail.
            mDlg.Tag = nToken;

            // Downloading ...
            string msgID = ResxResource.GetString("AppLoader_Downloading_MessageID");
            string title = ResxResource.GetString("AppLoader_Downloading_Title");
            string message = string.Format(ResxResource.GetString("AppLoader_Downloading_Message"), productName);
            string function = ResxResource.GetString("AppLoader_Downloading_Action");
            // The action callback runs when the user clicks the balloon, closing it by this same
            // message ID and opening the dialog.
            mInfoCenter.ShowBalloon(msgID, mAppName, title, message, function, AppLoaderDownloadProgressCallback);
        }

        /// <summary>
        /// Application download complete
        /// </summary>
        public static void OnDownloadComplete(string productName)
        {
            if (mInfoCenter == null)
                return;

            // No bundle name defined...
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");
            // Hide and reset the dialog first, so a user who had opened it no longer sees progress
            // for a finished download.
            Stop();

            string msgID = ResxResource.GetString("AppLoader_DownloadComplete_MessageID");
            string title = ResxResource.GetString("AppLoader_DownloadComplete_Title");
            string message = string.Format(ResxResource.GetString("AppLoader_DownloadComplete_Message"), productName);
            mInfoCenter.ShowBalloon(msgID, mAppName, title, message, null, null);
        }

        /// <summary>
        /// Download error occured
        /// </summary>
        public static void OnDownloadError(string productName)
        {
            if (mInfoCenter == null)
                return;

            // No bundle name defined...
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");
            Stop();

            string msgID = ResxResource.GetString("AppLoader_DownloadError_MessageID");
            string title = ResxResource.GetString("AppLoader_DownloadError_Title");
            string message = string.Format(ResxResource.GetString("AppLoader_DownloadError_Message"), productName);
            mInfoCenter.ShowBalloon(msgID, mAppName, title, message, null, null);
        }

        public static void OnApplicationLoaded(string productName, string readme)
        {
            if (mInfoCenter == null)
                return;

            // No bundle name defined...
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");
            Stop();

            string msgID = ResxResource.GetString("AppLoader_AppLoaded_MessageID");
            string title = string.Format(ResxResource.GetString("AppLoader_AppLoaded_Title"), productName);
            // Whether the readme path names an existing file decides the balloon form: a custom
            // AppLoaderLoadedBalloon for that readme, or a title-only balloon.
            System.IO.FileInfo fi = new System.IO.FileInfo(readme);
            if (fi.Exists == true)
            {
                mInfoCenter.ShowBalloon(msgID, mAppName, title, new AppLoaderLoadedBalloon(readme));
            }
            else 
            {
                mInfoCenter.ShowBalloon(msgID, mAppName, title, null, null, null);
            }
        }

        public static void OnApplicationFailed(string productName, string logFile)
        {
            if (mInfoCenter == null)
                return;

            // No bundle name defined...
            if (string.IsNullOrEmpty(productName))
                productName = ResxResource.GetString("AppLoader_Unnamed_Plugin");
            Stop();

            string msgID = ResxResource.GetString("AppLoader_AppLoad_Failed_MessageID");
            string title = string.Format(ResxResource.GetString("AppLoader_AppLoad_Failed_Title"), productName);
            string message = ResxResource.GetString("AppLoader_AppLoad_Failed_Message");
            string function = ResxResource.GetString("AppLoader_AppLoad_Failed_Action");
            // The body is a custom AppLoaderFailedBalloon built from the log file path instead of
            // the plain message text.
            mInfoCenter.ShowBalloon(msgID, mAppName, title, new AppLoaderFailedBalloon(logFile));
        }

        /// <summary>
        /// Launches a progress dialog with information about the product 
        /// and status of downloading the product package from the service.
        /// </summary>
        public static void AppLoaderDownloadProgressCallback(object sender, EventArgs e)
        {
            // Uses the same resource ID as OnDownloadStart, so it closes exactly the downloading
            // balloon before the dialog takes over.
            string msgID = ResxResource.GetString("AppLoader_Downloading_MessageID");
            mInfoCenter.CloseBalloon(msgID);
            mDlg.Show();
        }

        private static void DownloadCancelled(object sender)
        {
            // The token must be read before Stop, which sets Tag to null; in the other order the
            // job to cancel would be lost.
            uint nToken = (uint)mDlg.Tag;
            Stop();
            AppLoaderDownloadUtils.CancelDownloadJob(nToken);
        }
    }
}
