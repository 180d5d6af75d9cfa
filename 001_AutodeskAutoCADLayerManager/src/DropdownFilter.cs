/*
 * Shows a WPF toggle button whose text follows the filter tree's selected node, and a popup that
 * holds the WinForms filter tree and invert check box. The button's Checked and Unchecked events
 * open and close the popup, and the popup's Closed event unchecks the button. Either side can end
 * the drop-down and both stay in step; IsExpanded sets both at once. UpdateCurrentTheme copies the
 * current palette theme's colors into new brushes for the control, button, tree and panel, so the
 * colors change only when it is called again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms.Integration;
using System.Windows.Media;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The filter tree folded into one line (WPF, hosted in an ElementHost of the palette):
    /// a button naming the selected filter that drops down the filter tree and the invert
    /// check box.
    /// </summary>
    internal class DropdownFilter : UserControl
    {
        private ElementHost host_;
        private FilterTree filtersTree_;
        private System.Windows.Forms.CheckBox invertCheckBox_;
        private ToggleButton button_;
        private Popup popup_;
        private Dialogs.DropdownFilterPanel panel_;

        public DropdownFilter(ElementHost host)
        {
            host_ = host;

            filtersTree_ = new FilterTree();
            filtersTree_.Dock = System.Windows.Forms.DockStyle.Fill;
            filtersTree_.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(FiltersTree_AfterSelect);

            invertCheckBox_ = new System.Windows.Forms.CheckBox();
            invertCheckBox_.Dock = System.Windows.Forms.DockStyle.Bottom;
            invertCheckBox_.Text = LocalResources.GetString("InvertFilter");

            panel_ = new Dialogs.DropdownFilterPanel(filtersTree_, invertCheckBox_);

            popup_ = new Popup();
            popup_.Child = panel_;
            // With StaysOpen false, a click outside closes the popup, which then unchecks the
            // button through Popup_Closed.
            popup_.StaysOpen = false;
            popup_.Placement = PlacementMode.Bottom;
            popup_.Closed += new EventHandler(Popup_Closed);

            button_ = new ComponentOwner.WPF.DropdownToggleButton();
            button_.HorizontalContentAlignment = HorizontalAlignment.Left;
            button_.Checked += new RoutedEventHandler(Button_Checked);
            button_.Unchecked += new RoutedEventHandler(Button_Unchecked);
            popup_.PlacementTarget = button_;

            // The popup shows its content in its own window, so within the grid it is only a
            // logical child and the grid lays out just the button.
            Grid grid = new Grid();
            grid.Children.Add(button_);
            grid.Children.Add(popup_);
            Content = grid;
        }

        public FilterTree FiltersTree
        {
            get { return filtersTree_; }
        }

        public System.Windows.Forms.CheckBox InvertCheckBox
        {
            get { return invertCheckBox_; }
        }

        public bool IsExpanded
        {
            get { return popup_.IsOpen; }
            set
            {
                // Setting IsChecked also fires Checked or Unchecked, which sets IsOpen to the same
                // value again, so that second write changes nothing.
                popup_.IsOpen = value;
                button_.IsChecked = value;
            }
        }

        internal void UpdateCurrentTheme()
        {
            Autodesk.Windows.Palettes.PaletteTheme theme = Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme;
            Background = new SolidColorBrush(theme.PaletteTabBackgroundColor);
            Foreground = new SolidColorBrush(theme.PaletteTextActiveColor);
            button_.Background = new SolidColorBrush(theme.PaletteColumnHeaderBackgroundColor);
            button_.Foreground = Foreground;
            filtersTree_.UpdateCurrentTheme();
            panel_.UpdateCurrentTheme(theme);
        }

        void FiltersTree_AfterSelect(object sender, System.Windows.Forms.TreeViewEventArgs e)
        {
            // A null node leaves the button blank. DropdownToggleButton also copies the new
            // content into its tooltip.
            button_.Content = e.Node != null ? e.Node.Text : "";
        }

        void Button_Checked(object sender, RoutedEventArgs e)
        {
            popup_.IsOpen = true;
        }

        void Button_Unchecked(object sender, RoutedEventArgs e)
        {
            popup_.IsOpen = false;
        }

        void Popup_Closed(object sender, EventArgs e)
        {
            // This fires Button_Unchecked, which sets IsOpen to false on a popup that is already
            // closed.
            button_.IsChecked = false;
        }
    }
}

namespace Autodesk.AutoCAD.LayerManager.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Forms.Integration;
    using System.Windows.Media;

    /// <summary>
    /// The drop-down part of DropdownFilter: the WinForms filter tree and invert check box.
    /// </summary>
    internal class DropdownFilterPanel : Border
    {
        private WindowsFormsHost formsHost_;
        private System.Windows.Forms.Panel panel_;

        public DropdownFilterPanel(System.Windows.Forms.TreeView tree, System.Windows.Forms.CheckBox invert)
        {
            panel_ = new System.Windows.Forms.Panel();
            // The tree is added before the check box. The Bottom-docked box, later in the
            // collection, is then docked first, and the Fill tree takes the space left.
            panel_.Controls.Add(tree);
            panel_.Controls.Add(invert);

            formsHost_ = new WindowsFormsHost();
            formsHost_.Child = panel_;

            BorderThickness = new Thickness(1);
            // The drop-down has a fixed size in device-independent units, whatever the width of
            // the button.
            Width = 220;
            Height = 300;
            Child = formsHost_;
        }

        internal void UpdateCurrentTheme(Autodesk.Windows.Palettes.PaletteTheme theme)
        {
            BorderBrush = new SolidColorBrush(theme.PaletteTabBorderColor);
            panel_.BackColor = ThemedDataGridViewCellStyle.FromMediaColor(theme.PaletteTabBackgroundColor);
        }
    }
}

namespace ComponentOwner.WPF
{
    using System.Windows;
    using System.Windows.Controls.Primitives;
    using System.Windows.Media;

    /// <summary>
    /// The header button of DropdownFilter: its text on the left and a down arrow on the
    /// right.
    /// </summary>
    internal class DropdownToggleButton : ToggleButton
    {
        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            // The full content, the filter name set by DropdownFilter, also shows as the tooltip.
            ToolTip = newContent;
        }

        protected override void OnRender(DrawingContext drawingContext)
        {
            base.OnRender(drawingContext);
            // The arrow sits 12 units from the right edge and near the vertical middle. Example: a
            // 100 by 24 button gives corners (88,10), (95,10) and (91.5,14).
            double x = ActualWidth - 12;
            double y = ActualHeight / 2 - 2;
            StreamGeometry arrow = new StreamGeometry();
            using (StreamGeometryContext context = arrow.Open())
            {
                // The figure is filled and closed. LineTo strokes are off and DrawGeometry gets no
                // pen, so the triangle is drawn only as a fill in the Foreground brush.
                context.BeginFigure(new Point(x, y), true, true);
                context.LineTo(new Point(x + 7, y), false, false);
                context.LineTo(new Point(x + 3.5, y + 4), false, false);
            }
            drawingContext.DrawGeometry(Foreground, null, arrow);
        }
    }
}
