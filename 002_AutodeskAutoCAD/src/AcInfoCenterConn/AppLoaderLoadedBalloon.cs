/*
 * Holds the readme path given at construction and opens it through the shell when the markup's
 * hyperlink is clicked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public partial class AppLoaderLoadedBalloon : StackPanel
    {
        string _readme = null;

        public AppLoaderLoadedBalloon(string readme)
        {
            _readme = readme;
            InitializeComponent();
        }

        void OnClickHyperLink(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the stored path to the shell, which opens it in its associated
            // program.
            System.Diagnostics.Process.Start(_readme);
        }
    }
}
