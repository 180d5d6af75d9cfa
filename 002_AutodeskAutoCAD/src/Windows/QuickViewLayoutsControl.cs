/*
 * Drives the layout flavour of Quick View. It adds a right-click layout context menu, a control
 * panel with Pin, New Layout, Publish and Close buttons, and a reset of the "Update All" preview
 * selection when the mouse moves to another item. The context menu's commands come back through
 * LayoutContextMenuHandler. InvokedExternalUI is true only while that menu's Invoke call runs.
 * Idle gates the New Layout and Publish buttons, and both can set it to false. The pin state is
 * toggled in mIsPinned and written to the QVLAYOUTPIN system variable.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Windows.Controls.Primitives;

using AcWindows = Autodesk.AutoCAD.Windows;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows
{
    class QuickViewLayoutsControl : QuickViewControl
    {
        /// <summary>
        /// Set to true just before the layout context menu is invoked and back to false once Invoke
        /// returns.
        /// </summary>
        bool mInvokedExternalUI = false;

        public QuickViewLayoutsControl(GetListBoxData getListBoxData, int nMouseWheel)
                                : base(getListBoxData, nMouseWheel)
        {
            CustomiseUI();
        }

        /// <summary>
        /// This property indicates if Quick View has invoked an external UI component. An example external UI Component is Context Menu.
        /// This is handled as a special case to prevent Quick View from auto-closing (during Deactivate) when a context menu is displayed.
        /// </summary>
        public bool InvokedExternalUI { get { return mInvokedExternalUI; } set { mInvokedExternalUI = value; }  }

        /// <summary>
        /// Callback that the layout context menu calls with the chosen command. It returns true for
        /// Rename and UpdateAll and false otherwise, including Exit, even though Exit moves focus.
        /// </summary>
        protected bool LayoutContextMenuHandler(LayoutContextMenu.Command cmd)
        { 
            bool bHandled = false;
            if (cmd == LayoutContextMenu.Command.Rename)
            {
                // Rename edits the name in place on the active item, which was made active before
                // the menu opened.
                NameTextBox textBox = GetActiveImageTextBox();
                textBox.Activate();// Set Edit Mode in Text Box
                bHandled = true;
            }
            else if (cmd == LayoutContextMenu.Command.UpdateAll)
            { 
                // Passing true sets the "Update All" state, and the other calls in this class pass
                // false to clear it.
                UpdateAllActiveLevelPreviews(true);
                bHandled = true;
            }
            // Set focus on the AutoCAD MainWindow
            else if ( cmd == LayoutContextMenu.Command.Exit)
            {
                // Set Quick View Focus on the AutoCAD MainWindow, this will auto-close Quick View
                SetFocus(AcApp.MainWindow.Handle);
            }
            return bHandled; 
        }

        protected override void ListBoxItem_MouseEnter(Object sender, MouseEventArgs e)
        {
            // Check if 'Update All' internally selected.
            Border activeImageBorder = (Border)sender;
            if (activeImageBorder != null)
            {
                ContentPresenter content = (ContentPresenter)activeImageBorder.TemplatedParent;
                if (content != null)
                {
                    ListBoxItem LBI = (ListBoxItem)content.TemplatedParent;
                    // Leaving the active item while "Update All" is set clears that state, so the
                    // all-selected highlight does not follow the mouse onto another item.
                    if ((mActiveLBI != LBI) && (mbAllActiveLevelPreviewsSelected == true))
                    {
                        UpdateAllActiveLevelPreviews(false); // Reset 'Update All'  state
                    }
                }
            }
            base.ListBoxItem_MouseEnter(sender, e);
        }

        protected override void ListBoxItem_MouseRightButtonUp(Object sender, MouseButtonEventArgs e)
        {
            // Right-clicks are ignored until the editor reports it is ready.
            if (!Utils.IsEditorReady) { 
                return; 
            }

            ListBoxItem LBI = GetListBoxItemFromImageBorder(sender);

            int nActiveLevel = -1;
            int nLevelID = -1; 
            // FindLevelIndex fills both values by reference, and nLevelID is later handed to the
            // context menu. If no level is found, nothing is activated.
            if (!FindLevelIndex(LBI, ref nActiveLevel, ref nLevelID)) 
            {
                return; // Abort
            }
            // The clicked item becomes active before the menu opens, so callbacks such as Rename
            // that read the active item work on this one.
            ActivateListBoxItem((Border)sender);

            QuickViewData activeData = (QuickViewData)LBI.DataContext;

            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            // The menu is only offered when there is an active document whose editor is quiescent,
            // that is, not in the middle of a command.
            if ((doc == null) || (doc.Editor == null) || doc.Editor.IsQuiescent == false)
            {
                return;
            }

            // Right-clicking the item at index 0 clears the "Update All" state.
            if (activeData.Index == 0)
            {
                UpdateAllActiveLevelPreviews(false);
            }

            if (Autodesk.AutoCAD.Internal.Utils.IsDocumentInBlockEditor(doc))
            {
                // Info!! Cannot have contextual layouts in block editor, although there might
                // be other contextual tabs available.
                string strMsg = ResxResource.GetString("QV_BeditLayoutOptionsNotAvailable");
                // The newline ends the message line so later editor output starts on a fresh line.
                strMsg += "\n";
                doc.Editor.WriteMessage(strMsg); 
                return;
            }
            Ribbon.Util.CIPClickedLog("LAYOUT RCM");

            // Invoke layout menu
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper((System.Windows.Window)this.Parent);
            // The flag stays true for the whole Invoke call. The Parent cast above needs this
            // control's parent to be a Window, whose handle is passed to the menu.
            InvokedExternalUI = true;
            LayoutContextMenu cm = new LayoutContextMenu(this.LayoutContextMenuHandler);
            cm.Invoke(doc, nLevelID, windowInteropHelper.Handle);
            InvokedExternalUI = false;
            base.ListBoxItem_MouseRightButtonUp(sender, e);
        }

        protected override void CustomiseUI()
        {
            base.CustomiseUI();
        }

        protected override UIElement GetControlPanel()
        {
            // The control panel Border and its button templates come from one resource dictionary.
            // If the dictionary does not load, no control panel is returned.
            ResourceDictionary dictionarySky = System.Windows.Application.LoadComponent(new Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml", UriKind.Relative)) as ResourceDictionary;
            if (dictionarySky != null)
            {
                Border controlPanel = (Border)dictionarySky["QVControlPanel"];
                StackPanel stackPane = controlPanel.Child as StackPanel;

                // Add PIN
                mQVPinButton = Ribbon.Util.AddButton(dictionarySky, "QVPinButton", QVPinButton_Click, stackPane);
                // AddButton may return null, so the tooltip is only set when the button exists.
                // The same check is applied to every button below.
                if (mQVPinButton != null)
                {
                    mQVPinButton.ToolTip = ResxResource.GetString("TT_QVL_CP_PIN");
                }
                // Add New
                Button btn = Autodesk.AutoCAD.Ribbon.Util.AddButton(dictionarySky, "QVNewLayoutButton", NewLayoutButton_Click, stackPane);
                if (btn != null) { btn.ToolTip = ResxResource.GetString("TT_QVL_CP_NEW"); }

                // Add Publish
                btn = Autodesk.AutoCAD.Ribbon.Util.AddButton(dictionarySky, "QVPublishLayoutButton", PublishLayoutButton_Click, stackPane);
                if (btn != null) { btn.ToolTip = ResxResource.GetString("TT_QVL_CP_PUBLISH"); }
                // Add Close
                btn = Autodesk.AutoCAD.Ribbon.Util.AddButton(dictionarySky, "QVCloseButton", QVCloseButton_Click, stackPane);
                if (btn != null) { btn.ToolTip = ResxResource.GetString("TT_QVL_CP_CLOSE"); }

                return controlPanel;
            }
            return null;
        }

        /// <summary>
        /// The tooltip names the action a click will take: when pinned, it offers Unpin.
        /// </summary>
        protected override void SetToolTipPinButton(bool bIsPinned)
        {
            // UNPIN == unlocked
            // PIN   == Lock
            if (bIsPinned)
            {
                mQVPinButton.ToolTip= ResxResource.GetString("TT_QVL_CP_UNPIN");
            }
            else
            {
                mQVPinButton.ToolTip = ResxResource.GetString("TT_QVL_CP_PIN");
            }
        }

        void PublishLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Clicks are ignored while Idle is false.
            if (Idle == false) { return; }
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Check BACKGROUNDPLOT
                if ((short)AcApp.GetSystemVariable("BackgroundPlot") == 0)
                {
                    Idle = false;
                }
                // After the command is queued, focus moves to the main window, which closes Quick
                // View.
                Ribbon.Util.RunCommand(doc, "_publish", "PUBLISH", true);

                // Done! - Close Quick View
                SetFocus(AcApp.MainWindow.Handle);
            }
        }


        void NewLayoutButton_Click(object sender, RoutedEventArgs e)
        {
            if (Idle == false) { return; }
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Idle is cleared before the command runs, so a second click cannot start another
                // layout creation. The trailing newline completes the LAYOUT prompt input.
                Idle = false;
                // Proactively Disable Quick for New Layout creation
                Ribbon.Util.RunCommand(doc, "_layout _new\n", "NEW LAYOUT", true);
            }
        }

        private void QVPinButton_Click(object sender, RoutedEventArgs e)
        {
            // The pin state is flipped, the panel is updated, and the new state is logged.
            mIsPinned = !mIsPinned;
            UpdatePinState(mIsPinned);
            Ribbon.Util.CIPClickedLog(mIsPinned ? "PINNED" : "UNPINNED");

            // The state is stored as 1 or 0 in QVLAYOUTPIN.
            AcApp.SetSystemVariable("QVLAYOUTPIN", mIsPinned ? 1 : 0);
        }

        void QVCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Document doc = AcApp.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                // Closing goes through a command rather than closing the window directly, and it
                // has no Idle check.
                Ribbon.Util.RunCommand(doc, "_QVLayoutClose", "", true);
            }
        }

    }
}
