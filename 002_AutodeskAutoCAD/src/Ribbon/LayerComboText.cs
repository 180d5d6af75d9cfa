/*
 * Widens a text block inside a combo box so that it can fit the longest item name. When the
 * element first loads, it walks up to the enclosing ComboBox and scans the items' Name properties
 * for the longest string. It then measures that string and its own text in its current font. If
 * its present width is too small, it sets Width to the longest text's measured width. The work
 * runs once per instance, because the Loaded handler removes itself.
 */
using System.Windows;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.Ribbon
{
    public class LayerComboText : System.Windows.Controls.TextBlock
    {
        public LayerComboText()
        {
            this.Loaded += new RoutedEventHandler(LayerComboText_Loaded);
        }

        void LayerComboText_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching first stops later Loaded events, which fire again when the element is
            // re-added to a tree, from measuring again. The new delegate compares equal to the one
            // added in the constructor.
            this.Loaded -= new RoutedEventHandler(LayerComboText_Loaded);

            ComboBox comboBox = GetComboBoxAncestor();
            if (null != comboBox)
            {
                string longestName = string.Empty;
                foreach (object item in comboBox.ItemsSource)
                {
                    PropertyDescriptorCollection propertyCollection = TypeDescriptor.GetProperties(item);
                    // Name is found through TypeDescriptor with case ignored, so items of any type
                    // that expose such a property take part.
                    PropertyDescriptor property = propertyCollection.Find("Name", true);
                    string itemName = (string)property.GetValue(item);
                    if (!string.IsNullOrEmpty(itemName) && itemName.Length > longestName.Length)
                        longestName = itemName;
                }

                if (!string.IsNullOrEmpty(longestName) && !string.IsNullOrEmpty(this.Text) && this.Text.Length < longestName.Length)
                {
                    FormattedText textOrg = new FormattedText(this.Text, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize, this.Foreground);
                    FormattedText textNew = new FormattedText(longestName, System.Globalization.CultureInfo.CurrentCulture, System.Windows.FlowDirection.LeftToRight, new Typeface(this.FontFamily, this.FontStyle, this.FontWeight, this.FontStretch), this.FontSize, this.Foreground);

                    // The test reduces to ActualWidth < longest width. For example, ActualWidth
                    // 60, own text 40 and longest 90 give 20 < 50, so Width becomes 60 + (90 - 60)
                    // = 90.
                    if (ActualWidth - textOrg.Width < textNew.Width - textOrg.Width)
                        Width = ActualWidth + (textNew.Width - ActualWidth);
                }
            }
        }

        private ComboBox GetComboBoxAncestor()
        {
            for (FrameworkElement ancestor = this; ancestor != null; )
            {
                ComboBox comboBox = ancestor as ComboBox;
                if (null != comboBox)
                    return comboBox;

                // When the visual parent is missing or is not a FrameworkElement, the logical
                // Parent is tried instead. The search starts at this element itself and yields
                // null once neither parent exists.
                FrameworkElement parent = VisualTreeHelper.GetParent(ancestor) as FrameworkElement;

                if (null == parent && null != ancestor)
                    parent = ancestor.Parent as System.Windows.FrameworkElement;
                 ancestor = parent;

            }

            return null;
        }
    }
}
