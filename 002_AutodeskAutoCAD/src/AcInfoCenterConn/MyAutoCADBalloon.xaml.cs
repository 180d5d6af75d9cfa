/*
 * Handles a click on the balloon's hyperlink by starting a process for the URI text that
 * SetHyperLink stored, skipping a missing link and swallowing any launch exception.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public partial class MyAutoCADBalloon : StackPanel
    {
        private void OnClickHyperLink(object sender, RoutedEventArgs e)
        {
            try
            {
                if (null != m_theHyperLink && null != m_theHyperLink.NavigateUri && null != m_theHyperLink.NavigateUri.OriginalString)
                {
                    System.Diagnostics.Process.Start(m_theHyperLink.NavigateUri.OriginalString);
                }
            }
            catch (Exception)
            { }
        }
    }
}
