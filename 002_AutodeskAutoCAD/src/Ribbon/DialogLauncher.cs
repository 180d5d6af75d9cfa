/*
 * A ribbon button that sets itself as its own command handler and forwards CanExecute and Execute
 * to the wrapped command, along with the parameter given at construction.
 */
namespace Autodesk.AutoCAD.Ribbon
{
  using System.Windows.Input;
  using Autodesk.Windows;

  class DialogLauncher : RibbonButton, ICommand
  {
    private ICommand mCommandHandler;

    internal DialogLauncher(ICommand commandHandler, object commandParameter)
    {
      this.mCommandHandler = commandHandler;
      this.CommandHandler = (ICommand) this;
      this.CommandParameter = commandParameter;
    }

    public event global::System.EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      if (this.mCommandHandler != null)
        return this.mCommandHandler.CanExecute(parameter);
      // With no wrapped command the button stays clickable, and a click only raises
      // CanExecuteChanged.
      return true;
    }

    public void Execute(object parameter)
    {
      if (this.mCommandHandler != null)
        this.mCommandHandler.Execute(parameter);
      if (this.CanExecuteChanged == null)
        return;
      this.CanExecuteChanged((object) this, new global::System.EventArgs());
    }
  }
}
