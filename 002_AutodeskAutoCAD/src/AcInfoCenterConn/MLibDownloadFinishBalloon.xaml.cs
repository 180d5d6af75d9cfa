/*
 * Fills a balloon's content once a download finishes: after the XAML layout loads, its text block
 * shows a localized message followed by the current product name.
 */
using System.Windows;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;


namespace Autodesk.AutoCAD.AcInfoCenterConn
{
  /// <summary>
  /// Interaction logic for MLibDownloadFinishBalloon.xaml
  /// </summary>
  public partial class MLibDownloadFinishBalloon : StackPanel
  {
    public MLibDownloadFinishBalloon()
    {
      InitializeComponent();

      // InitializeComponent must run first, because it creates textBlock1.
      textBlock1.Text =
        Autodesk.AutoCAD.Windows.ResxResource.GetString("MLibDownload_FinishBalloon_Text") +
        HostApplicationServices.Current.Product;
    }
  }
}
