/*
 * Rebuilds a ribbon checklist from the application status bar menu each time its dropdown opens.
 * Nested submenus are flattened into one list. Checkable entries become RibbonCommandItem and
 * others become RibbonMenuItem, which are routed through this object's ICommand members. Toggling
 * a check or executing a menu item both pass the item's Tag, copied from the menu entry, as an
 * index to ExecuteApplicationStatusBarMenu.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using Autodesk.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.ToolPalette;
using Autodesk.AutoCAD;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class StatusBarPanesCheckList: RibbonChecklistButton, ICommand
    {
        public StatusBarPanesCheckList()
        {
            this.DropDownOpened += new EventHandler<EventArgs>(StatusBarPanesCheckList_Opened);
        }

        private void StatusBarPanesCheckList_Opened(object sender, EventArgs e)
        {
            // get the dropdown menu
            System.Windows.Controls.MenuItem dropdownMenu = Autodesk.AutoCAD.Internal.Utils.ApplicationStatusBarMenu;
            if (dropdownMenu == null)
            {
                return;
            }

            // Clearing first keeps reopened dropdowns from piling up duplicates and makes the list
            // mirror the menu's current state.
            Items.Clear();
            Add(dropdownMenu.Items);
        }

        private void Add(System.Windows.Controls.ItemCollection menuItems)
        {
            RibbonCommandItem item = null;
            foreach (object itemObj in menuItems)
            {
                if (itemObj is System.Windows.Controls.MenuItem)
	            {
                    System.Windows.Controls.MenuItem menuItem = (System.Windows.Controls.MenuItem) itemObj;
                    // A submenu gets no entry of its own; its children are added at this level
                    // instead.
                    if (menuItem.Items.Count > 0)
                    {
                        Add(menuItem.Items);
                        continue;
                    }

                    // Entries that are neither MenuItem nor Separator fall through both branches
                    // and are skipped.
                    if (menuItem.IsCheckable)
                    {
                        item = new RibbonCommandItem();
                    }
                    else
                    {
                        item = new RibbonMenuItem();
                        // Non-checkable entries run through this object's CanExecute and Execute.
                        item.CommandHandler = this;
                    }

                    // A header that is not a string becomes null before the access key is removed.
                    item.Text = RibbonUtil.RemoveAccessKey(menuItem.Header as string);
                    item.IsChecked = menuItem.IsChecked;
                    item.Tag = menuItem.Tag;
                    item.IsToolTipEnabled = false;
                    // The handler is attached after IsChecked is copied, so building the list does
                    // not itself execute any command.
                    item.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ListItem_CheckStateChanged);
                    Items.Add(item);
                }
                else if (itemObj is System.Windows.Controls.Separator)
                {
                    Items.Add(new RibbonSeparator());
                }
            }
        }

        private void ListItem_CheckStateChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only check-state changes run the command; changes to Text, Tag and other properties
            // are ignored.
            if (e.PropertyName == "IsChecked")
            {
                RibbonCommandItem listItem = sender as RibbonCommandItem;
                if (listItem == null) return;

                ExecuteMenuCommand(listItem);
            }
        }

        private static void ExecuteMenuCommand(RibbonCommandItem listItem)
        {
            if (listItem == null)
            {
                return;
            }

            int index = 0;
            // A Tag that is not an Int32, such as null, leaves index at 0, so the first status bar
            // menu entry is executed.
            if (listItem.Tag is Int32)
            {
                index = (Int32) listItem.Tag;
            }
            Autodesk.AutoCAD.Internal.Utils.ExecuteApplicationStatusBarMenu(index);

        }

        #region ICommand Members

        public bool CanExecute(object parameter)
        {
           // True only for RibbonMenuItem, the type built with this object as its command handler.
           if (parameter is RibbonMenuItem)
	        {
		        return true;
	        }
            return false;
        }

        public event EventHandler CanExecuteChanged;
        protected virtual void OnCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            if (!(parameter is RibbonMenuItem))
            {
                return;
            }
            
            RibbonMenuItem item = parameter as RibbonMenuItem;
            if (item == null)
            {
                return;
            }

            // This takes the same path as a check toggle: the item's Tag index is sent to the
            // status bar menu.
            ExecuteMenuCommand(item);
        }

        #endregion
    }
}
