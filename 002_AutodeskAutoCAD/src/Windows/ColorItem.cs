/*
 * A list entry that pairs an AutoCAD color with an optional display name. The color is a
 * dependency property that defaults to black RGB (0, 0, 0). When no name is set, DisplayName and
 * ToString fall back to the color's own display name.
 */
using System.Windows;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Windows
{
    internal class ColorItem : DependencyObject
    {
        public static readonly DependencyProperty ColorProperty;

        private string mDisplayName;

        /// <summary>
        /// Static constructor to intialize Static Readonly DependencyProperty 
        /// </summary>
        static ColorItem()
        {
            FrameworkPropertyMetadata fwromtdata = new FrameworkPropertyMetadata();
            Color pColor = new Color();
            fwromtdata.DefaultValue = Color.FromRgb(0, 0, 0);
            fwromtdata.AffectsRender = true;

            // Set the properties.
            ColorProperty = DependencyProperty.Register("Color", typeof(Color), typeof(ColorItem), fwromtdata);
        }

        public override string ToString()
        {
            // ToString supplies the text a combo box shows for an item that has no template.
            return DisplayName;
        }

        public Color Color
        {
            get { return (Color)GetValue(ColorProperty); }
            set { SetValue(ColorProperty, value); }
        }

        public string DisplayName
        {
            get
            {
                // A null or empty name counts as unset, so the color's own name is shown instead.
                if (string.IsNullOrEmpty(mDisplayName))
                {
                    return Color.ColorNameForDisplay;
                }
                return mDisplayName; 
            }
            set { mDisplayName = value; }
        }
    }
}
