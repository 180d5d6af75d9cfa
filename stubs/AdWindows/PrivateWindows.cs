// Stand-in for the UI library AdWindows, namespace Autodesk.Private.Windows: only what the files of
// 002_AutodeskAutoCAD use. Compiled only; not the library.
namespace Autodesk.Private.Windows
{
    public enum RibbonListButtonStyle { List, SplitButton, Menu }
}
