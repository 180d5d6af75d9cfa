/*
 * An empty specialization of the ribbon split button that adds no members.
 */
namespace Autodesk.AutoCAD.Ribbon
{
    public class RibbonDataBoundDropDown : Autodesk.Windows.RibbonSplitButton
    {

    }
}
