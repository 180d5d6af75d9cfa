/*
 * Balloon content that reports applications that failed to load. It keeps the path of the log file
 * it is given. Clicking the hyperlink passes that path to Process.Start, which opens it with the
 * program associated with its file type.
 */
using System.Windows;
using System.Windows.Controls;
using System.Diagnostics;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// AppLoaderFailedBalloon.xaml の相互作用ロジック
    /// </summary>
    public partial class AppLoaderFailedBalloon : StackPanel
    {
        private string _logfile = null;

        /// <summary>
        /// AppLoaderFailedBalloon Constructor
        /// </summary>
        /// <param name="logfile">log file name</param>
        public AppLoaderFailedBalloon(string logfile)
        {
            // The path is stored before InitializeComponent so it is already set when the
            // hyperlink's click handler is attached.
            _logfile = logfile;

            InitializeComponent();
        }

        /// <summary>
        /// Handle hyperlink click event to open logfile
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnClickHyperLink(object sender, RoutedEventArgs e)
        {
            Process.Start(_logfile);
        }
    }
}
