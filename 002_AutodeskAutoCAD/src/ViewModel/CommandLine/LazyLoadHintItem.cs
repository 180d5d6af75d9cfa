/*
 * Defers building each suggestion's icon and tooltip until they are first read, then caches the
 * result in the base property; subclasses supply the two factories.
 */
using System.Windows.Media;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
  internal abstract class LazyLoadHintItem : AcHintItem
  {
    #region Protected methods

    protected abstract ImageSource CreateItemIcon();

    protected abstract object CreateTooltip();

    #endregion

    #region Public overridden properties

    public override ImageSource Image
    {
      get
      {
        // Hidden images never trigger icon creation.
        if (!this.ShowsImage)
          return null;

        // A factory that returns null leaves nothing cached, so it runs again on the next read.
        if (!object.ReferenceEquals((object) base.Image, (object) null))
          return base.Image;

        base.Image = this.CreateItemIcon();
        return base.Image;
      }
    }

    public override object ToolTip
    {
      get
      {
        if (!this.ShowsToolTip)
          return null;

        if (!object.ReferenceEquals((object) base.ToolTip, (object) null))
          return base.ToolTip;

        base.ToolTip = this.CreateTooltip();
        return base.ToolTip;
      }
    }

    #endregion
  }
}
