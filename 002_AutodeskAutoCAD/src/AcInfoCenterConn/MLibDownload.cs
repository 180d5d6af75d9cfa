/*
 * Polls a background library download and extraction once per second and shows its state in an
 * InfoCenter balloon and a progress dialog. The download utility layer is given
 * beginDownloadServiceTimer as a callback. When that callback runs, it starts the timer and resets
 * the one-shot flags. Each tick then checks the states in a fixed order: downloading, download
 * complete, extracting, ready to install, error and cancelled. RegisterTimerCallback must run
 * before that callback fires, because it creates the timer the callback starts. ResultRecord and
 * ResultContainer are XML-serializable search results, each holding a category, group, title and
 * URL.
 */
using Autodesk.Internal.InfoCenter;
using Autodesk.Private.InfoCenter;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Threading;
using Autodesk.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public class MLibDownloadHelper
    {
        /// <summary>
        /// Created in RegisterTimerCallback and ticks on the dispatcher thread, so the tick handler
        /// can update the dialog directly.
        /// </summary>
        private static DispatcherTimer mDownloadTimer;

        /// <summary>
        /// One-shot flags so the balloon is shown and the dialog labels are set once per run;
        /// beginDownloadServiceTimer sets both back to true.
        /// </summary>
        private static bool bFirstBalloon = true;
        private static bool bFirstExtract = true;

        public static void RegisterTimerCallback()
        {
            mDownloadTimer = new DispatcherTimer();
            mDownloadTimer.Tick += ShowDownloadBalloonAndProgress;
            // One-second interval; the timer stays idle until beginDownloadServiceTimer starts it.
            mDownloadTimer.Interval = new System.TimeSpan(0, 0, 1);
            
            // The dialog's cancel event is forwarded to the download job through
            // DownloadCancelled.
            MLibDownloadStartBalloon.mDlg.DownloadCancelled += new DownloadCancelledEventHandler(DownloadCancelled);

            // The utility layer calls beginDownloadServiceTimer when polling should begin.
            MLibDownloadUtils.RegisterTimerCallback(beginDownloadServiceTimer);
        }

        private static void DownloadCancelled(object sender)
        {
            MLibDownloadUtils.CancelDownloadJob();
        }

        /// <summary>
        /// Only the first matching state branch runs on each tick. The ready-to-install, error and
        /// cancelled branches stop the timer, which ends polling until the next begin callback.
        /// </summary>
        private static void ShowDownloadBalloonAndProgress(object sender, EventArgs e)
        {   
            if (MLibDownloadUtils.IsMLibDownloading())
            {
                if (bFirstBalloon)
                {
                    bFirstBalloon = false;
                    MLibDownloadStartBalloon.mDlg.DownloadTitle = ResxResource.GetString("MLibDownload_Download_Title");
                    MLibDownloadStartBalloon.mDlg.CancelButton = ResxResource.GetString("MLibDownload_Download_Cancel");
                    MLibDownloadStartBalloon.mDlg.DownloadUnits = ResxResource.GetString("MLibDownload_Download_Megabytes");
                    ShowDownloadBallon(DownlaodBallonType.kDownloading);
                }

                // Progress is skipped while the reported total size is not positive.
                if (MLibDownloadUtils.DownloadTotalSize() > 0)
                {
                    // Sizes are shown in units of 1,000,000 bytes; the total gets 0.5 added before
                    // the cast to int, while the current size is passed without it.
                    MLibDownloadStartBalloon.mDlg.TotalSize = (int)(MLibDownloadUtils.DownloadTotalSize() / 1000000 + 0.5);
                    MLibDownloadStartBalloon.mDlg.UpdateDownloadSize((MLibDownloadUtils.DownloadCurrentSize() / 1000000));
                }
            }
            else if (MLibDownloadUtils.IsMLibDownloadComplete())
            {
                // This branch only starts extraction; progress for it is reported by the
                // extracting branch on later ticks.
                MLibDownloadUtils.BeginToExtract();
            }
            else if (MLibDownloadUtils.IsMLibExtracting())
            {
                // Shows the balloon when polling begins while extraction is already running, since
                // the downloading branch never set it up.
                if (bFirstBalloon)
                {
                    bFirstBalloon = false;
                    ShowDownloadBallon(DownlaodBallonType.kDownloading);
                }

                // Relabels the dialog for extraction once per run; the units string is the same
                // one used for downloading.
                if (bFirstExtract)
                {
                    bFirstExtract = false;
                    MLibDownloadStartBalloon.mDlg.DownloadTitle = ResxResource.GetString("MLibDownload_Extract_Title");
                    MLibDownloadStartBalloon.mDlg.CancelButton = ResxResource.GetString("MLibDownload_Extract_Cancel");
                    MLibDownloadStartBalloon.mDlg.DownloadUnits = ResxResource.GetString("MLibDownload_Download_Megabytes");
                }

                if (MLibDownloadUtils.DownloadTotalSize() > 0)
                {
                    MLibDownloadStartBalloon.mDlg.TotalSize = (int)(MLibDownloadUtils.DownloadTotalSize() / 1000000 + 0.5);
                    MLibDownloadStartBalloon.mDlg.UpdateDownloadSize((MLibDownloadUtils.DownloadCurrentSize() / 1000000));
                }
            }
            else if (MLibDownloadUtils.IsMLibReadyToInstall())
            {
                // Ready to install: stop polling, hide the progress dialog, and show the finish
                // balloon instead.
                mDownloadTimer.Stop();
                MLibDownloadStartBalloon.mDlg.Hide();
                ShowDownloadBallon(DownlaodBallonType.kFinish);
            }
            else if (MLibDownloadUtils.IsMLibError())
            {
                mDownloadTimer.Stop();
                MLibDownloadStartBalloon.mDlg.Hide();
                ShowDownloadBallon(DownlaodBallonType.kError);
            }
            else if (MLibDownloadUtils.IsMLibCancelled())
            {
                // Cancelled only stops polling; no balloon is shown and the dialog is not hidden
                // here.
                mDownloadTimer.Stop();
            }
        }
        /// <summary>
        /// After the utility layer starts up, a finished or failed state found at once gets its
        /// balloon directly, without waiting for the timer.
        /// </summary>
        public static void DownloadServiceStartUp()
        {
            MLibDownloadUtils.DownloadServiceStartUp();

            if (MLibDownloadUtils.IsMLibReadyToInstall())
            {
                ShowDownloadBallon(DownlaodBallonType.kFinish);
            }
            else if (MLibDownloadUtils.IsMLibError())
            {
                ShowDownloadBallon(DownlaodBallonType.kError);
            }
        }

        public static void DownloadServicEndUp()
        {
            MLibDownloadUtils.DownloadServicEndUp();
        }

        /// <summary>
        /// Starting the timer and re-arming both flags lets a new run show its balloon and labels
        /// again.
        /// </summary>
        private static void beginDownloadServiceTimer()
        {
            mDownloadTimer.Start();
            bFirstBalloon = true;
            bFirstExtract = true;
        }

        /// <summary>
        /// Read once when the class is initialized; if it is null, ShowDownloadBallon returns
        /// without showing anything.
        /// </summary>
        private static PaletteMgr mInfoCenter = ComponentManager.InfoCenterPaletteManager;

        private enum DownlaodBallonType { kError, kDownloading, kFinish };
        /// <summary>
        /// Each type shows a balloon under its own resource tag. Downloading and finish use custom
        /// balloon content, while error shows a message and action text whose click runs
        /// MLibDownloadErrorCallback.
        /// </summary>
        private static void ShowDownloadBallon(DownlaodBallonType type)
        {
            if (mInfoCenter == null)
            {
                return;
            }
            string balloonTitle, tag, action, message;
            string appName = ResxResource.GetString("MLibDownload_Balloon_AppName");
            switch (type)
            {
            case DownlaodBallonType.kDownloading:
                balloonTitle = ResxResource.GetString("MLibDownload_Start_Title");
                tag = ResxResource.GetString("MLibDownload_Start_MessageID");
                mInfoCenter.ShowBalloon(tag, appName, balloonTitle, new MLibDownloadStartBalloon());
                break;
            case DownlaodBallonType.kError:
                message = ResxResource.GetString("MLibDownload_Error_Message");
                action = ResxResource.GetString("MLibDownload_Error_Action");
                balloonTitle = ResxResource.GetString("MLibDownload_Error_Title");
                tag = ResxResource.GetString("MLibDownload_Error_MessageID");
                mInfoCenter.ShowBalloon(tag, appName, balloonTitle, message, action,  new BalloonFunctionClickedEventHandler(MLibDownloadErrorCallback));
                break;
            case DownlaodBallonType.kFinish:
                balloonTitle = ResxResource.GetString("MLibDownload_Finish_Title");
                tag = ResxResource.GetString("MLibDownload_Finish_MessageID");
                mInfoCenter.ShowBalloon(tag, appName, balloonTitle, new MLibDownloadFinishBalloon());
                break;
            default:
                break;
            }
        }
        /// <summary>
        /// Handler for the error balloon's action; it opens the error task dialog.
        /// </summary>
        public static void MLibDownloadErrorCallback(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Internal.MLibDownloadUtils.ShowErrorTaskDialog();
        }
    }

    /// <summary>
    /// One search result, with each field mapped to a named XML element.
    /// </summary>
    [Serializable()]
    public struct ResultRecord
    {
        [System.Xml.Serialization.XmlElement(ElementName = "Category", Type = typeof(string))]
        public string msCategory;
        [System.Xml.Serialization.XmlElement(ElementName = "Group", Type = typeof(string))]
        public string msGroup;
        [System.Xml.Serialization.XmlElement(ElementName = "Title", Type = typeof(string))]
        public string msTitle;
        [System.Xml.Serialization.XmlElement(ElementName = "Url", Type = typeof(string))]
        public string msUrl;

        public ResultRecord(string sCategory, string sGroup, string sTitle, string sUrl)
        {
            msCategory = sCategory;
            msGroup = sGroup;
            msTitle = sTitle;
            msUrl = sUrl;
        }
    }

    /// <summary>
    /// Results starts as an empty list, so it is non-null after construction; each record
    /// serializes as a SearchResult element.
    /// </summary>
    [Serializable]
    public class ResultContainer
    {
        [System.Xml.Serialization.XmlElement(ElementName = "SearchResult",
                                            Type = typeof(ResultRecord))]
        public List<ResultRecord> Results = new List<ResultRecord>();

    }
}
