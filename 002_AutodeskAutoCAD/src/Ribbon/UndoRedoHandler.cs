/*
 * Backs one history drop-down button as either its undo or its redo command, chosen by the
 * constructor flag. Opening the drop-down loads the matching history list into the button.
 * Executing counts the entries picked in that list and sends an undo or multi-redo of that many
 * steps to the active document. An idle-time handler polls whether undo or redo is possible,
 * enables the button to match, and asks WPF to re-query CanExecute only when that state flips.
 */
namespace Autodesk.AutoCAD.Ribbon
{
  using System;
  using System.Windows.Input;
  using Autodesk.Windows;
  using Autodesk.Windows.ToolBars;

  class UndoRedoHandler : ICommand
  {
    private ToolBarHistoryButton mHistoryButton;
    private System.Collections.ObjectModel.ObservableCollection<string> mItems;
    private bool mbUndo;
    /// <summary>
    /// Availability seen on the last idle pass; it starts false, so the first idle with history
    /// available triggers a requery.
    /// </summary>
    private bool mIsEnabledBefore;

    public event EventHandler CanExecuteChanged;

    public bool CanExecute(object parameter)
    {
      return this.IsEnabled;
    }

    public void Execute(object parameter)
    {
      // Loads the list if the drop-down has never been opened, so the button has items to read the
      // selection from.
      if (this.mItems == null || this.mItems.Count <= 0)
        this.UpdateHistory();
      RibbonItem parameter1 = parameter as RibbonItem;
      int num = 0;
      foreach (string selectedItem in this.mHistoryButton.GetSelectedItems(parameter1))
        ++num;
      if (num > 0)
      {
        string str = !this.IsUndo ? "_.mredo" : "_.undo";
        // With three entries selected in the undo list this sends "^C^C_.undo 3 "; with none
        // selected nothing is sent.
        string menuStringToExecute = string.Format("^C^C{0} {1} ", (object)str, (object)num);
        Autodesk.AutoCAD.Internal.Utils.SendMenuStringToExecute(Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument, menuStringToExecute, true);
      }
      if (this.CanExecuteChanged == null)
        return;
      this.CanExecuteChanged((object)this, new global::System.EventArgs());
    }

    internal UndoRedoHandler(ToolBarHistoryButton historyButton, bool bUndo)
    {
      this.mHistoryButton = historyButton;
      this.mbUndo = bUndo;
      this.mIsEnabledBefore = false;
      this.mHistoryButton.DropDownOpening += new global::System.EventHandler(this.mHistoryButton_DropDownOpening);
      Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new global::System.EventHandler(this.AcadApplication_Idle);
    }

    private void mHistoryButton_DropDownOpening(object sender, global::System.EventArgs e)
    {
      if (!(sender is ToolBarHistoryButton))
        return;
      this.UpdateHistory();
    }

    private bool IsUndo
    {
      get
      {
        return this.mbUndo;
      }
    }

    private bool IsEnabled
    {
      get
      {
        if (this.IsUndo)
          return Autodesk.AutoCAD.Internal.Utils.IsUndoAvailable();
        return Autodesk.AutoCAD.Internal.Utils.IsMultiRedoAvaliable();
      }
    }

    private void UpdateHistory()
    {
      this.mItems = this.IsUndo ? Autodesk.AutoCAD.Internal.Utils.GetUndoHistory() : Autodesk.AutoCAD.Internal.Utils.GetRedoHistory();
      this.mHistoryButton.ItemsSource = (global::System.Collections.IEnumerable)this.mItems;
    }

    private void AcadApplication_Idle(object sender, global::System.EventArgs e)
    {
      if (this.mIsEnabledBefore != this.IsEnabled)
      {
        this.mIsEnabledBefore = this.IsEnabled;
        // Runs only on a change, so bound controls re-query CanExecute without being prodded on
        // every idle cycle.
        CommandManager.InvalidateRequerySuggested();
      }
      ((RibbonItem)this.mHistoryButton).IsEnabled = this.IsEnabled;
    }
  }
}
