/*
 * An observable collection of plain objects that adds no behavior of its own.
 */
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Windows
{
    internal class ColorComboItemCollection : ObservableCollection<object>
    {
        public ColorComboItemCollection()
        {
        }
    }
}
