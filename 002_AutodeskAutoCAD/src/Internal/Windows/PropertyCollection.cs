/*
 * Observable list of Property rows that PropertyToolTip holds as its XAML content.
 */
using System.Collections.ObjectModel;

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class PropertyCollection : System.Collections.ObjectModel.ObservableCollection<Property>
    {
        public PropertyCollection()
        {

        }
    }
}
