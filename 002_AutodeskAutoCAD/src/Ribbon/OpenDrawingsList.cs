using System;
using Autodesk.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.Generic;
using AdWin = Autodesk.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Runtime;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Presents a checklist menu
    /// </summary>
    internal class OpenDrawingsList : RibbonMenuButton
    {
        private static RoutedCommand CurrentDrawingCommand;

        /// <summary>
        /// Static constructor
        /// </summary>
        static OpenDrawingsList()
        {
            CurrentDrawingCommand = new RoutedCommand("CurrentDrawing", typeof(OpenDrawingsList));
            CommandManager.RegisterClassCommandBinding(typeof(Control),
                new CommandBinding(CurrentDrawingCommand,
                new ExecutedRoutedEventHandler(OnCurrentDrawingCommand),
                new CanExecuteRoutedEventHandler(MenuItemCanExecute)));
        }

        /// <summary>
        /// Handler for executing on the menu item command 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public static void OnCurrentDrawingCommand(object sender, ExecutedRoutedEventArgs args)
        {
            Document acDoc = AcApp.DocumentManager.MdiActiveDocument;
            if (acDoc == null || acDoc.Name.Equals(((RibbonMenuItem)args.Parameter).Tag))
                return;

            var docs = AcApp.DocumentManager;
            if (!docs.DocumentActivationEnabled)
                return;
            foreach (Document document in docs)
            {
                if (document.Name.Equals(((RibbonMenuItem)args.Parameter).Tag))
                {
                    if (document.Window != null && document.Window.Handle != System.IntPtr.Zero)
                        Utils.ActivateDocument(document.Window.Handle);
                    break;
                }
            }
        }

        /// <summary>
        /// Handler function for determining if the item can execute. Always returns true
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void MenuItemCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = true;
        }

        /// <summary>
        /// Command used by the menu items to activate a drawing
        /// </summary>
        public RoutedCommand CurrentDrawing
        {
            get { return OpenDrawingsList.CurrentDrawingCommand; }
        }

        /// <summary>
        /// Constructor for the OpenDrawingList class.
        /// </summary>
        public OpenDrawingsList()
            : base()
        {
            // To behave similar in both ribbon and AM
            ListButtonStyle = Autodesk.Private.Windows.RibbonListButtonStyle.List;
            DropDownOpened += new System.EventHandler<System.EventArgs>(OpenDrawingsList_Opened);
            DropDownClosed += new System.EventHandler<System.EventArgs>(OpenDrawingsList_Closed);
        }

        /// <summary>
        /// Handler for new menu items created
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenDrawingsList_Opened(object sender, System.EventArgs e)
        {
            UpdateItem();
        }

        /// <summary>
        /// Handler that clears the menu items when the drop down closes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OpenDrawingsList_Closed(object sender, System.EventArgs e)
        {
            Items.Clear();
        }

        private void UpdateItem()
        {
            Items.Clear();
            DocumentCollection docs = AcApp.DocumentManager;
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            foreach (Document document in docs)
            {
                RibbonMenuItem item = new RibbonMenuItem();
                item.Tag = document.Name;
                String strName = document.Name;
                strName = strName.Replace("_", "__");
                item.Text = strName;
                item.IsCheckable = true;
                item.CommandHandler = CurrentDrawing;
                item.IsToolTipEnabled = false;
                item.Tag = document.Name;
                if (doc != null && doc.Name.Equals(document.Name))
                {
                    // We have a match, let's set it checked.
                    item.IsChecked = true;
                }
                Items.Add(item);
            }
        }
    }
}
