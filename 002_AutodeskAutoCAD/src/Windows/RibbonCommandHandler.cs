/*
 * Executes ribbon-library commands according to the parameter type. Application menu items send
 * their string command to the host, and document items are opened. Search results toggle, run or
 * re-dispatch their tagged command item and may switch the active ribbon tab. Any other parameter
 * only opens product help, and only for the item whose id is "ID_Help".
 */
using System;
using System.Windows.Input;

using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;

namespace Autodesk.AutoCAD.Windows
{
    class RibbonCommandHandler : ICommand
	{
		#region ICommand Members

        public event EventHandler CanExecuteChanged;

		public bool CanExecute(object parameter)
		{
			return true;
		}

		public void Execute(object parameter)
		{
			if (parameter is ApplicationMenuItem)
			{
				ApplicationMenuItem item = parameter as ApplicationMenuItem;
                // Items whose CommandParameter is not a string are ignored; the command is
                // attributed to the application menu host.
                if(item.CommandParameter != null && item.CommandParameter is string)
				    RibbonUtil.SendStringToExecute(item.CommandParameter as string,
					    item.Id,
					    RibbonItemHost.ApplicationMenuItem, true);
			}
			else if (parameter is Autodesk.Windows.DocumentItem)
			{
				Autodesk.Windows.DocumentItem dItem = parameter as Autodesk.Windows.DocumentItem;
				AppMenuUtil.OpenDocument(dItem.FullName);
			}
            else if(parameter is Autodesk.Internal.Windows.SearchResult)
            {
                RibbonCommandItem commandItem = (parameter as Autodesk.AutoCAD.Internal.Windows.SearchResult).Tag as RibbonCommandItem;
                if (commandItem != null)
                {
                    // Flips a toggle through the search result's binding target by setting it to
                    // the opposite of the item's current IsChecked; nothing happens without a
                    // target.
                    if (commandItem is RibbonToggleButton)
                    {
                        BindingTargetForToggleButton bindingTarget = (parameter as Autodesk.AutoCAD.Internal.Windows.SearchResult).IsCheckedBindingTarget;
                        if (bindingTarget != null)
                        {
                            bindingTarget.IsChecked = !commandItem.IsChecked;
                        }
                    }
                    else if (commandItem is MacroResultItem)
                    {
                        // Runs the macro command, but it is logged as an application menu item.
                        MacroResultItem macroResultItem = commandItem as MacroResultItem;
                        
                        RibbonUtil.SendStringToExecute(macroResultItem.Macro.Command,
                               commandItem.Id, RibbonItemHost.ApplicationMenuItem, true);
                    }
                    else
                    {
                        // Re-enters Execute with the command item itself; unless it matches an
                        // earlier type, it reaches the last branch, which acts only on the help
                        // id.
                        Execute(commandItem);
                    }
                }

                // Runs whether or not a command item was found, so a result that names a panel
                // also brings that panel's tab to the front.
                RibbonPanel panel = (parameter as Autodesk.Internal.Windows.SearchResult).CommandParameter as RibbonPanel;
                
                if(panel != null && panel.Tab != null)
                {
                    RibbonServices.RibbonPaletteSet.RibbonControl.ActiveTab = panel.Tab;
                }
            }
            else
            {
                RibbonItem item = parameter as RibbonItem;
                if (item != null && item.Id == "ID_Help")
                {
                    InvokeProductHelp();
                }
            }
		}

        private void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, new EventArgs());
            }
        }

        /// <summary>
        /// Sets the CipUtils launch type to "Ribbon" when the instance is operational, then opens
        /// help with no source or topic.
        /// </summary>
        private void InvokeProductHelp()
        {
            CipUtils instance = CipUtils.Instance();
            if (instance.IsOperational())
            {
                instance.SetUaLaunchType("Ribbon");
            }
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(null, "");
        }

        #endregion
    }
}
