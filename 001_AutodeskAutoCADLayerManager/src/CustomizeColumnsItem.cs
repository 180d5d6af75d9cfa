/*
 * Pairs an internal column name with the display text shown in the list.
 */
namespace Autodesk.AutoCAD.LayerManager
{
    internal class CustomizeColumnsItem : System.Windows.Forms.ListViewItem
    {
        public string columnName;

        public CustomizeColumnsItem(string colName, string dispName)
            : base(dispName)
        {
            columnName = colName;
        }
    }
}
