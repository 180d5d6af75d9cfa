using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;


namespace Autodesk.AutoCAD.AcInfoCenterConn
{
  /// <summary>
  /// Interaction logic for MLibDownloadStartBalloon.xaml
  /// </summary>
  public partial class MLibDownloadStartBalloon : StackPanel
  {
    // The download manager dialog.
    public static DownloadMgrDlg mDlg = new DownloadMgrDlg();

    public MLibDownloadStartBalloon()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Handles the hyperlink click event.  Shows the download manager dialog box.
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private void OnClickHyperLink(object sender, RoutedEventArgs e)
    {
      mDlg.Show();
    }
  }
}
