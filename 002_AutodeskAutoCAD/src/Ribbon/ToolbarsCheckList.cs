using Autodesk.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Windows;
using AdWin = Autodesk.Windows;
using System.ComponentModel;
using MenuItem = System.Windows.Controls.MenuItem;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Presents a checklist menu
    /// </summary>
    internal class ToolbarsCheckList : RibbonMenuButton
    {
        public ToolbarsCheckList()
            : base()
        {
            DropDownOpened += new System.EventHandler<System.EventArgs>(ToolbarsCheckList_Opened);
        }

        /// <summary>
        /// Handler for new menu items created
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ToolbarsCheckList_Opened(object sender, System.EventArgs e)
        {
            MenuItem item = Autodesk.AutoCAD.Internal.Utils.ApplicationToolbarsMenu;
            if (item == null)
                return;
            Items.Clear();
            Add(item.Items, base.Items);
        }

        // create menu items using the control passed in 
        void Add(ItemCollection menuItems, RibbonItemCollection subMenuItems)
        {
            foreach (object obj in menuItems)
            {
                if (obj is MenuItem)
                {
                    MenuItem mi = obj as MenuItem;

                    AdWin.RibbonMenuItem ribbonItem = new AdWin.RibbonMenuItem();
                    ribbonItem.Text = RibbonUtil.RemoveAccessKey(mi.Header as string);
                    ribbonItem.IsChecked = mi.IsChecked;
                    ribbonItem.Tag = mi.Tag;
                    ribbonItem.IsToolTipEnabled = false;

                    if (mi.IsCheckable)
                    {
                        ribbonItem.IsCheckable = mi.IsCheckable;
                        ribbonItem.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(ListItem_CheckStateChanged);
                    }
                    if (mi.Items.Count > 0) // not a leaf node
                    {
                        Add(mi.Items, ribbonItem.Items);
                    }
                    subMenuItems.Add(ribbonItem);
                }
            }
        }

        /// <summary>
        /// Handle the changing of the checked state of item 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ListItem_CheckStateChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "" + "IsChecked")
            {
                var listItem = sender as RibbonCommandItem;
                if (listItem == null)
                    return;
                ExecuteMenuCommand(listItem);
            }
        }

        private static void ExecuteMenuCommand(RibbonCommandItem listItem)
        {
            if (listItem == null)
                return;

            var menuItem = listItem as RibbonMenuItem;
            var commandText = (string)menuItem.Tag;
            string cmd;

            // when newly created item gets its IsChecked proeprty set, we need to check for the states
            // of the set values as these are the only items that will trigger in the execute command. 

            // The remainings once set to an initial state only change values between checked and uncheck state

            if (menuItem.IsChecked)
            {
                cmd = string.Format("_-TOOLBAR\n{0}\n_SHOW\n", commandText);
            }
            else
            {
                cmd = string.Format("_-TOOLBAR\n{0}\n_HIDE\n", commandText);
            }

            RibbonUtil.SendStringToExecute(cmd, true, true, false, false, null, null, Autodesk.Internal.Windows.RibbonItemHost.MenuBrowseEx, false, false);
        }
    }
}
