using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// A palette toolbar button shown on the ribbon's layer panel (WPF): it carries the
    /// button's menu item in Tag and, as the button's Update handler, takes the item's state.
    /// </summary>
    internal class RibbonToolBarButton : Button
    {
        private Image image_;

        public RibbonToolBarButton(ToolBarButton button)
        {
            Tag = button.Tag;
            ToolTip = button.ToolTipText;
            image_ = new Image();
            image_.Width = 16;
            image_.Height = 16;
            Content = image_;
        }

        public ImageSource Image
        {
            get { return image_.Source; }
            set { image_.Source = value; }
        }

        public new event EventHandler Click;

        protected override void OnClick()
        {
            base.OnClick();
            if (Click != null)
                Click(this, EventArgs.Empty);
        }

        // the palette button is updated: its menu item gives the state, for both buttons
        public void RibbonButton_Update(object sender, UpdateUIEventArgs e)
        {
            MenuItem item = Tag as MenuItem;
            if (item != null)
            {
                item.UpdateItem(true);
                e.Enabled = item.Enabled;
                e.Visible = item.Visible;
                e.Checked = item.Checked;
            }
            IsEnabled = e.Enabled;
            Visibility = e.Visible ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
