/*
 * Builds the shared tooltip for drawing-content suggestions: a bold title, an optional thumbnail,
 * and an optional footer under a two-tone divider. Subclasses supply the thumbnail, the footer and
 * the name prefix. GenerateName turns a raw content name into the name the suggestion displays.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
  internal abstract class DwgContentHintItem : LazyLoadHintItem
  {
    #region Public constructors

    public DwgContentHintItem()
    {
      this.Type = HintCategoryType.DwgContent;
    }

    #endregion

    #region Protected methods

    protected abstract ImageSource GetObjectThumbnail();

    #endregion

    #region Protected virtual members

    protected override object CreateTooltip()
    {
      RibbonToolTip rtp = new RibbonToolTip();
      StackPanel sp = new StackPanel();
      // Title and footer wrap within 80 to 240 units of width.
      sp.MinWidth = 80.0;
      sp.MaxWidth = 240.0;
      sp.Orientation = Orientation.Vertical;
      TextBlock tb1 = new TextBlock();
      tb1.Text = this.ToolTipTitle;
      tb1.Margin = new Thickness(0.0, 4.0, 0.0, 6.0);
      tb1.FontWeight = FontWeights.Bold;
      tb1.TextWrapping = TextWrapping.Wrap;
      tb1.VerticalAlignment = VerticalAlignment.Center;
      sp.Children.Add((UIElement) tb1);
      ImageSource objectThumbnail = this.GetObjectThumbnail();
      // Without a thumbnail the tooltip holds only the title and any footer.
      if (objectThumbnail != null)
      {
        Image img = new Image();
        img.Margin = new Thickness(0.0, 4.0, 0.0, 11.0);
        img.Source = objectThumbnail;
        img.Stretch = Stretch.Uniform;
        img.MaxWidth = 120.0;
        sp.Children.Add((UIElement) img);
      }
      // An empty footer, which is the default, also leaves out the divider.
      if (!String.IsNullOrEmpty(this.ToolTipFooter))
      {
        Rectangle rect1 = new Rectangle();
        // Negative side margins widen each one-unit rule by 11 on both sides so it spans past the
        // panel's content width; the darker line sits above the lighter one.
        rect1.Margin = new Thickness(-11.0, 0.0, -11.0, 0.0);
        rect1.Height = 1.0;
        rect1.Fill = (Brush) new SolidColorBrush(Color.FromRgb(188, 188, 188));
        sp.Children.Add((UIElement) rect1);
        Rectangle rect2 = new Rectangle();
        rect2.Margin = new Thickness(-11.0, 0.0, -11.0, 0.0);
        rect2.Height = 1.0;
        rect2.Fill = (Brush) new SolidColorBrush(Color.FromRgb(247, 247, 247));
        sp.Children.Add((UIElement) rect2);
        TextBlock tb2 = new TextBlock();
        tb2.Text = this.ToolTipFooter;
        tb2.Margin = new Thickness(0.0, 4.0, 0.0, -4.0);
        tb2.FontWeight = FontWeights.Bold;
        tb2.TextWrapping = TextWrapping.Wrap;
        tb2.VerticalAlignment = VerticalAlignment.Bottom;
        sp.Children.Add((UIElement) tb2);
      }
      rtp.CustomContent = (object) sp;
      rtp.IsHelpEnabled = false;
      return rtp;
    }

    protected virtual string ToolTipTitle
    {
      // Defaults to Value, the raw content name, so the title lacks the prefix that GenerateName
      // adds to Name.
      get { return this.Value; }
    }

    protected virtual string ToolTipFooter
    {
      get { return String.Empty; }
    }

    protected virtual string NamePrefix
    {
      get { return String.Empty; }
    }

    protected virtual string GenerateName(string contentName)
    {
      // With prefix P and name N the result is "P: N"; an empty or null prefix returns N
      // unchanged.
      if (String.IsNullOrEmpty(this.NamePrefix))
        return contentName;

      return String.Format("{0}: {1}", this.NamePrefix, contentName);
    }

    #endregion
  }
}
