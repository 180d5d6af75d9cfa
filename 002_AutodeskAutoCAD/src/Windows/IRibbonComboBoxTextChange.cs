/*
 * Declares a single callback that receives the new text of a ribbon combo box.
 */
namespace Autodesk.AutoCAD.Windows
{
    internal interface IRibbonComboBoxTextChange
    {
        void OnTextChanged(string text);
    }
}
