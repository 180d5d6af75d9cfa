/*
 * Shows a download's progress and estimates the time left from the average rate since the first
 * progress report. Callers set DownloadTitle to begin a new download, which clears the counts and
 * the start-time baseline, then set TotalSize and call UpdateDownloadSize repeatedly. The counts,
 * percentage and texts are dependency properties the window's bindings can read. The start time,
 * baseline size and its flag are static, so every instance shares one estimate. Cancel raises
 * DownloadCancelled, and closing only hides the window so the same instance can be shown again.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Autodesk.AutoCAD.Ribbon;

using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for DownloadMgrDlg.xaml
    /// </summary>
    public partial class DownloadMgrDlg : System.Windows.Window
    {
        /// <summary>
        /// These registered properties back the public wrappers below; WPF bindings call SetValue
        /// directly and skip the CLR setters, so the reset logic in the DownloadTitle setter runs
        /// only when code assigns the property.
        /// </summary>
        public static readonly DependencyProperty DownloadTitleProperty =
            DependencyProperty.Register("DownloadTitle", typeof(string), typeof(DownloadMgrDlg),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DownloadPercentageProperty =
            DependencyProperty.Register("DownloadPercentage", typeof(int), typeof(DownloadMgrDlg),
            new PropertyMetadata(0));

        public static readonly DependencyProperty DownloadSoFarProperty =
            DependencyProperty.Register("DownloadSoFar", typeof(int), typeof(DownloadMgrDlg),
            new PropertyMetadata(0));

        public static readonly DependencyProperty TotalSizeProperty =
            DependencyProperty.Register("TotalSize", typeof(int), typeof(DownloadMgrDlg),
            new PropertyMetadata(0));

        public static readonly DependencyProperty RemainingTimeProperty =
            DependencyProperty.Register("RemainingTime", typeof(string), typeof(DownloadMgrDlg),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty DownloadUnitsProperty =
            DependencyProperty.Register("DownloadUnits", typeof(string), typeof(DownloadMgrDlg),
            new PropertyMetadata(string.Empty));

        public static readonly DependencyProperty CancelButtonProperty =
            DependencyProperty.Register("CancelButton", typeof(string), typeof(DownloadMgrDlg),
            new PropertyMetadata(string.Empty));

        internal event DownloadCancelledEventHandler DownloadCancelled;

        public string DownloadTitle
        {
            set
            {
                SetValue(DownloadTitleProperty, value);
                // A new download clears the counts and shows the estimating text until a real rate
                // is known.
                DownloadPercentage = TotalSize = DownloadSoFar = 0;
                RemainingTime = Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_EstimatingRemainingTime");
                // Clearing the flag makes the next nonzero UpdateDownloadSize call record a fresh
                // baseline size and start time.
                bStartTimeInited = false;
            }
            get
            {
                return (string)GetValue(DownloadTitleProperty);
            }
        }

        public int DownloadPercentage
        {
            set
            {
                SetValue(DownloadPercentageProperty, value);
            }
            get
            {
                return (int)GetValue(DownloadPercentageProperty);
            }
        }

        public int DownloadSoFar
        {
            set
            {
                SetValue(DownloadSoFarProperty, value);
            }
            get
            {
                return (int)GetValue(DownloadSoFarProperty);
            }
        }

        public int TotalSize
        {
            set
            {
                SetValue(TotalSizeProperty, value);
            }
            get
            {
                return (int)GetValue(TotalSizeProperty);
            }
        }

        public string RemainingTime
        {
            set
            {
                SetValue(RemainingTimeProperty, value);
            }
            get
            {
                return (string)GetValue(RemainingTimeProperty);
            }
        }

        public string DownloadUnits
        {
            set
            {
                SetValue(DownloadUnitsProperty, value);
            }
            get
            {
                return (string)GetValue(DownloadUnitsProperty);
            }
        }

        public string CancelButton
        {
            set
            {
                SetValue(CancelButtonProperty, value);
            }
            get
            {
                return (string)GetValue(CancelButtonProperty);
            }
        }

        /// <summary>
        /// Static fields are shared by all instances; lastDownloadSoFar is the size at the first
        /// reported progress, and the rate is measured from it.
        /// </summary>
        private static double lastDownloadSoFar = 0;
        private static bool bStartTimeInited = false;
        private static DateTime downloadStartTime;

        public DownloadMgrDlg()
        {
            InitializeComponent();
            this.PreviewKeyDown += new KeyEventHandler(HideOnEscape);
            // The chain sets RemainingTime to empty first, then the DownloadTitle setter runs and
            // puts the estimating text back, so the dialog starts out showing that text.
            DownloadTitle = RemainingTime = string.Empty;
            DownloadPercentage = TotalSize = DownloadSoFar = 0;
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            Win32.RemoveIcon(this);
            Win32.RemoveSizeContextMenu(this);
        }
        
        /// <summary>
        /// Update the download size so far.
        /// </summary>
        public void UpdateDownloadSize(double downloadSoFar)
        {
            // A zero TotalSize would divide by zero below, and a zero size has no progress to
            // measure, so both cases return and the display keeps its last values.
            if (TotalSize == 0 || downloadSoFar.Equals(0))
                return;

            // The first nonzero report becomes the baseline, so bytes received before it are not
            // counted in the rate.
            if(!bStartTimeInited)
            {
                lastDownloadSoFar = downloadSoFar;
                downloadStartTime = DateTime.Now;
                bStartTimeInited = true;
            }

            // For example, 2500 of 10000 gives 25.
            DownloadPercentage = (int)Math.Round(downloadSoFar * 100 / TotalSize);
            DownloadSoFar = (int)downloadSoFar;

            int remainingTime = 0;
            // When the size equals TotalSize exactly, the else branch reports zero seconds
            // remaining.
            if(!downloadSoFar.Equals(TotalSize))
            {
                TimeSpan time = DateTime.Now.Subtract(downloadStartTime);
                // Within the first second no estimate is made and RemainingTime keeps its previous
                // text.
                if (time.TotalSeconds >= 1)
                {
                    // Average rate since the baseline: baseline 1000, now 3000 after 2 seconds
                    // gives 1000 per second, and with TotalSize 10000 the ceiling of 7000/1000
                    // gives 7 seconds. A zero rate leaves the previous text in place.
                    double speed = (downloadSoFar - lastDownloadSoFar) / time.TotalSeconds;
                    if (speed > 0)
                    {
                        remainingTime = (int)Math.Ceiling((TotalSize - downloadSoFar) / speed);
                        RemainingTime = TimeFormat(remainingTime) + Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_Remaining");
                    }
                }
            }    
            else
                RemainingTime = TimeFormat(0) + Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_Remaining");
        }

        /// <summary>
        /// Builds hour, minute and second parts with localized unit strings, leaving out zero hours
        /// and zero minutes; seconds are always written for non-negative input. For example, 3725
        /// gives 1 hour, 2 minutes, 5 seconds, and 0 gives just 0 seconds.
        /// </summary>
        private string TimeFormat(int seconds)
        {
            string strTemp = string.Empty;
            int hours = seconds / (60 * 60);
            if(hours > 0)
                strTemp = strTemp + hours.ToString() + Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_Hour");
            seconds -= (60 * 60) * hours;
            int minutes = seconds / 60;
            if (minutes > 0)
                strTemp = strTemp + minutes.ToString() + Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_Minute");
            seconds -= 60 * minutes;
            if (seconds >= 0)
                strTemp = strTemp + seconds.ToString() + Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_Download_Second");
            return strTemp;
        }

        /// <summary>
        /// Listeners are told before the window closes; Close then goes through OnClosing, which
        /// hides the window instead of closing it.
        /// </summary>
        protected virtual void OnCancel(object sender, RoutedEventArgs e)
        {
            if (DownloadCancelled != null)
                DownloadCancelled(this);
            this.Close();
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the close keeps the window alive so the same instance can be shown for
            // the next download.
            e.Cancel = true;
            this.Hide();
        }

        /// <summary>
        /// Escape hides the window without raising DownloadCancelled.
        /// </summary>
        private void HideOnEscape(object sender, KeyEventArgs e)
        {
            if(e.Key == Key.Escape)
                this.Hide();
        }
    }
}
