/*
 * Base suggestion that always shows an image and copies the tooltip setting and the shared execute
 * command when each item is constructed.
 */
using System.Windows.Input;
using Autodesk.AutoCAD.ViewModel;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
  internal class AcHintItem : HintItem
  {
    #region Public static properties

    public static ICommand CmdExecuteHintItem { get; set; }

    public static ICommand CmdSearchHintItemHelp { get; set; }

    public static ICommand CmdSearchHintItemOnInternet { get; set; }

    #endregion

    #region Public constructors

    public AcHintItem()
    {
      this.ShowsImage = true;
      this.ShowsToolTip = CommandLineSettings.Instance.ShowTooltip;
      // Read once here, so CmdExecuteHintItem must be set before items are created.
      this.Command = AcHintItem.CmdExecuteHintItem;
    }

    #endregion
  }
}
