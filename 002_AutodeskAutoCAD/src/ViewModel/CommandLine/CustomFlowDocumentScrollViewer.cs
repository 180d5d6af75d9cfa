/*
 * Overrides the find command of a flow-document scroll viewer with an empty body, so find requests
 * do nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public class CustomFlowDocumentScrollViewer : FlowDocumentScrollViewer
    {
      protected override void OnFindCommand()
      {
      }
    }
}
