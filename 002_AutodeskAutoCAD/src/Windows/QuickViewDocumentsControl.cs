/*
 * Specializes the quick-view control for open drawings. Level-0 items get a document context menu,
 * and level-1 items carry a Document in CustomData and get the native layout context menu. Every
 * entry of the document menu goes through CallCommand, which finds the active item's level and
 * index and passes them with a QVCommand to the delegate supplied at construction. The control
 * panel comes from a XAML resource dictionary and adds pin, new, open and close buttons; these run
 * AutoCAD commands on the MDI-active document or store the pin state in the QVDRAWINGPIN system
 * variable.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Ribbon;
using System.Windows.Interop;

namespace Autodesk.AutoCAD.Windows
{
    internal class QuickViewDocumentsControl : QuickViewControl
    {
        /// <summary>
        /// These are the values handed to the PerformQVCommand delegate; this class only issues
        /// them, and the delegate decides what each one does.
        /// </summary>
        public enum QVCommand
        {
            WindowsArrangeIcons,
            WindowsTileVertically,
            WindowsTileHorizontally,
            WindowsCascade,
            CopyFileAsALink,
            CloseAll,
            CloseOtherFiles,
            SaveAll,
            CloseFile
        }

        /// <summary>
        /// The two ints receive the level and the within-level position of the active item, as
        /// found by FindLevelIndex in CallCommand.
        /// </summary>
        public delegate void PerformQVCommand(QVCommand command, int iLevel,
            int iLevelItemCloseAll);

        public QuickViewDocumentsControl(
            GetListBoxData getListBoxData,
            PerformQVCommand performQVCommand,
            int nMouseWheel
            )
            : base(getListBoxData, nMouseWheel)
        {
            mPerformQVCommand = performQVCommand;
            
            // CustomiseUI calls base class method first
            CustomiseUI();
        }

        private PerformQVCommand mPerformQVCommand;

        //
        // RCM related
        //
        private bool mInvokedExternalUI = false;
        /// <summary>
        /// True only while the synchronous LayoutContextMenu.Invoke call in the right-click handler
        /// is running.
        /// </summary>
        public bool InvokedExternalUI
        {
            get { return mInvokedExternalUI; }
            set { mInvokedExternalUI = value; }
        }

        /// <summary>
        /// Callback that LayoutContextMenu calls for the commands it leaves to this control. It
        /// returns true for Rename and RefreshPreview, and false for returning focus or any other
        /// command.
        /// </summary>
        protected bool LayoutContextMenuHandler(Internal.LayoutContextMenu.Command cmd)
        {
            bool bResult = false;

            if (cmd == Internal.LayoutContextMenu.Command.Rename)
            {
                // To select a text from the TextBox for rename
                NameTextBox nameTextBoxActive = GetActiveImageTextBox();
                nameTextBoxActive.Activate();
                bResult = true;
            }
            else if (cmd == Internal.LayoutContextMenu.Command.RefreshPreview)
            {
                // Need to update all active level previews
               UpdateAllActiveLevelPreviews(true, 1);
                bResult = true;

            }
            else if ((int)cmd == (int)Internal.LayoutContextMenu.Command.ReturnFocusToMainWindow)
            {
                QuickViewControl.SetFocus(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
            }

            return bResult;
        }

        //
        // ListBoxItem related
        //
        protected override void ListBoxItem_MouseEnter(object sender, MouseEventArgs e)
        {
            // The sender is the Border inside the item template. The ListBoxItem is two
            // TemplatedParent steps up: Border, then ContentPresenter, then ListBoxItem.
            Border border = (Border)sender;

            if (border != null)
            {
                var presenter = (ContentPresenter)border.TemplatedParent;
                if (presenter != null)
                {
                    var lbi = (ListBoxItem)presenter.TemplatedParent;

                    // To clear the previews for all the items of active level
                    if (mActiveLBI != lbi)
                    {
                        if (mbAllActiveLevelPreviewsSelected)
                            UpdateAllActiveLevelPreviews(false, 1);
                    }
                }
            }

            base.ListBoxItem_MouseEnter(sender, e);
        }


        //
        // Right Click Context menu
        //
        protected override void ListBoxItem_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Make sure editor ready
            if (!Utils.IsEditorReady)
                return;

            // Activate first
            ListBoxItem lbi = GetListBoxItemFromImageBorder(sender);
            // -1 sentinels that FindLevelIndex fills in; if the clicked item can't be located, no
            // menu opens.
            int iLevel = -1;
            int iLevelIndex = -1;
            if (FindLevelIndex(lbi, ref iLevel, ref iLevelIndex) == false)
                return;
            // The clicked item is activated before either menu opens, because the document menu's
            // entries later resolve their target from mActiveLBI.
            ActivateListBoxItem((Border)sender);
            if (iLevel == 0)
            {
                DocumentsContextMenu(mLevelArray[0].GetListBox());
            }
            else if (iLevel == 1)
            {
                QuickViewData qvd = (QuickViewData)lbi.DataContext;
                Document qvDoc = qvd.CustomData as Document;
                // No menu opens for a missing document or one whose editor is busy; these early
                // returns also skip the base handler.
                if (qvDoc == null || qvDoc.Editor == null || qvDoc.Editor.IsQuiescent == false)
                    return;

                // To clear the previews for all the items of active level
                if (qvd.Index == 0)
                {
                    // Make sure this custom preview is removed when mouse leaves the active item
                    // because is it valid for active item only
                    UpdateAllActiveLevelPreviews(false, 1);
                }

                //Invoke LayoutContextMenu 
                if (Utils.IsDocumentInBlockEditor(qvDoc))
                {
                    // In the block editor, no layout menu opens. The message is written to the
                    // MDI-active document's editor, not to qvDoc's.
                    string strMsg = ResxResource.GetString(
                        "QV_BeditLayoutOptionsNotAvailable");
                    strMsg = strMsg + "\n";
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.
                        DocumentManager.MdiActiveDocument.
                        Editor.WriteMessage(strMsg);
                    return;
                }
                else
                {
                    Util.CIPClickedLog("LAYOUT RCM");
                    // The parent Window's handle is passed to the native menu as its owner; the
                    // cast assumes this control sits directly in a Window.
                    WindowInteropHelper helper = new WindowInteropHelper((System.Windows.Window)this.Parent);
                    InvokedExternalUI = true;
                    Autodesk.AutoCAD.Internal.LayoutContextMenu lc = new Internal.LayoutContextMenu(LayoutContextMenuHandler);
                    lc.Invoke(qvDoc, iLevelIndex, helper.Handle);
                    InvokedExternalUI = false;
                }
            }

            base.ListBoxItem_MouseRightButtonUp(sender, e);
        }
        protected override void CustomiseUI()
        {
            base.CustomiseUI();
        }

        /// <summary>
        /// The ListBox's ContextMenu is reused but cleared on every call, so its entries always
        /// reflect the current document count and active file name.
        /// </summary>
        private void DocumentsContextMenu(ListBox lb)
        {
            if (lb.ContextMenu == null)
                lb.ContextMenu = new System.Windows.Controls.ContextMenu();

            lb.ContextMenu.Items.Clear();

            int count = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count;

            System.Windows.Controls.MenuItem mi1 = Util.AddChildtoContextMenu(lb.ContextMenu, "Windows", null);
            Util.AddChildToMenu(mi1, ResxResource.GetString("QVMenuMenu_ArrangeIcons"), new RoutedEventHandler(ArrangeIcons_Click));
            Util.AddChildToMenu(mi1, ResxResource.GetString("QVMenu_TileVertically"), new RoutedEventHandler(TileVertically_Click));
            Util.AddChildToMenu(mi1, ResxResource.GetString("QVMenu_TileHorizontally"), new RoutedEventHandler(TileHorizontally_Click));
            Util.AddChildToMenu(mi1, ResxResource.GetString("QVMenu_Cascade"), new RoutedEventHandler(Cascade_Click));

            Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CopyFilesasaLink"), new RoutedEventHandler(CopyFilesasaLink_Click));
            lb.ContextMenu.Items.Add(new Separator());
            Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CloseAll"), new RoutedEventHandler(CloseAll_Click));
            // The fourth argument is false exactly when one document is open; for example, a count
            // of 1 passes false for Close Other Files.
            Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CloseOtherFiles"), new RoutedEventHandler(CloseOtherFiles_Click), count == 1 ? false : true);
            Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_SaveAll"), new RoutedEventHandler(SaveAll_Click));
            lb.ContextMenu.Items.Add(new Separator());
            String strName = GetActiveFileName();
            // If GetActiveFileName finds no name, strName is null and the label ends with just the
            // trailing space.
            Util.AddChildtoContextMenu(lb.ContextMenu, ResxResource.GetString("QVMenu_CloseFILENAME") + " " + strName, new RoutedEventHandler(CloseFILENAME_Click));

            Util.CIPClickedLog("DOCUMENT RCM");
        }

        /// <summary>
        /// FindLevelIndex only checks that an active item exists. The name itself comes from the
        /// template element named "ImageTextName", and null is returned if either lookup fails.
        /// </summary>
        private string GetActiveFileName()
        {
            int iLevel = -1;
            int iLevelIndex = -1;
            if (FindLevelIndex(mActiveLBI, ref iLevel, ref iLevelIndex))
            {
                NameTextBox nameTB = FindNameInListBoxDataTemplate<NameTextBox>("ImageTextName");
                if (nameTB != null)
                {
                    return nameTB.ActualText;
                }
            }
            return null;
        }

        private void ArrangeIcons_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsArrangeIcons);
        }

        private void TileVertically_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsTileVertically);
        }

        private void TileHorizontally_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsTileHorizontally);
        }

        private void Cascade_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.WindowsCascade);
        }

        private void CopyFilesasaLink_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CopyFileAsALink);
        }

        private void CloseAll_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CloseAll);
        }

        private void CloseOtherFiles_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CloseOtherFiles);
        }

        private void SaveAll_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.SaveAll);
        }

        private void CloseFILENAME_Click(object sender, RoutedEventArgs e)
        {
            CallCommand(QVCommand.CloseFile);

        }

        /// <summary>
        /// Does nothing if the active item can't be located or no delegate was supplied.
        /// </summary>
        private void CallCommand(QVCommand qvCommand)
        {
            int iLevel = -1;
            int iLevelIndex = -1;
            if (FindLevelIndex(mActiveLBI, ref iLevel, ref iLevelIndex))
            {
                if (mPerformQVCommand != null)
                    mPerformQVCommand(qvCommand, iLevel, iLevelIndex);
            }
        }

        protected override UIElement GetControlPanel()
        {
            // The dictionary is loaded on every call through a relative pack URI, and the result
            // is null if it is not a ResourceDictionary.
            ResourceDictionary resDic =
                System.Windows.Application.LoadComponent(
                    new System.Uri("/AcWindows;component/QuickView/ControlPanelDictionary.xaml",
                    System.UriKind.Relative)) as ResourceDictionary;

            if (resDic != null)
            {
                // The "QVControlPanel" resource must be a Border whose Child is the StackPanel
                // that receives the buttons, in the order pin, new, open, close.
                Border controlPanel = (Border)resDic["QVControlPanel"] ;
                StackPanel sp = controlPanel.Child as StackPanel;

                // Kept in a field because SetToolTipPinButton retitles it later.
                mQVPinButton = Util.AddButton(resDic
                    , "QVPinButton"
                    , new RoutedEventHandler(QVPinButton_Click)
                    , sp);
                if (mQVPinButton != null)
                    mQVPinButton.ToolTip = ResxResource.GetString("TT_QVD_CP_PIN");
                Button controlButton = Util.AddButton(resDic, "QVNewDrawingButton"
                    , new RoutedEventHandler(QVNewDrawingButton_Click), sp);
                if (controlButton != null)
                    controlButton.ToolTip = ResxResource.GetString("TT_QVD_CP_NEW");
                controlButton = Util.AddButton(resDic, "QVOpenDrawingButton"
                    , new RoutedEventHandler(QVOpenDrawingButton_Click), sp);
                if (controlButton != null)
                    controlButton.ToolTip = ResxResource.GetString("TT_QVD_CP_OPEN");
                controlButton =  Util.AddButton(resDic, "QVCloseButton"
                    , new RoutedEventHandler(QVCloseButton_Click), sp);
                if (controlButton != null)
                    controlButton.ToolTip = ResxResource.GetString("TT_QVD_CP_CLOSE");
                return controlPanel;
            }
            return null;
        }

        /// <summary>
        /// Assumes GetControlPanel has already created mQVPinButton.
        /// </summary>
        protected override void SetToolTipPinButton(bool bIsPinned)
        {
            if (bIsPinned)
            {
                mQVPinButton.ToolTip = ResxResource.GetString("TT_QVD_CP_UNPIN");
            }
            else
            {
                mQVPinButton.ToolTip = ResxResource.GetString("TT_QVD_CP_PIN");
            }
        }

        private void QVNewDrawingButton_Click(object sender, RoutedEventArgs e)
        {
            // The Idle flag is cleared before the command is queued, so repeated clicks while it
            // is false start no second command.
            if (!Idle)
                return;

            Document doc
                = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                        MdiActiveDocument;
            if (doc != null)
            {
                Idle = false;
                // The underscore prefix is AutoCAD's language-independent form of the command
                // name.
                Util.RunCommand(doc, "_qnew", "NEW DOCUMENT", true);
            }
        }

        private void QVOpenDrawingButton_Click(object sender, RoutedEventArgs e)
        {
            if (!Idle)
                return;

            Document doc
                = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                        MdiActiveDocument;
            if (doc != null)
            {
                Idle = false;
                Util.RunCommand(doc, "_open", "", true);
            }
        }

        /// <summary>
        /// Toggles the pin, updates the UI, and saves the state in QVDRAWINGPIN as 1 for pinned or
        /// 0 for unpinned.
        /// </summary>
        private void QVPinButton_Click(object sender, RoutedEventArgs e)
        {
            mIsPinned = !mIsPinned;
            UpdatePinState(mIsPinned);
            Util.CIPClickedLog(mIsPinned ? "PINNED": "UNPINNED" );
            Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("QVDRAWINGPIN", mIsPinned ? 1 : 0);
        }

        /// <summary>
        /// Unlike the new and open buttons, close does not check or clear Idle.
        /// </summary>
        private void QVCloseButton_Click(object sender, RoutedEventArgs e)
        {
            Document doc 
                = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.
                        MdiActiveDocument;
            if (doc != null)
            {
                Util.RunCommand(doc, "_QVDrawingClose", "", true);
            } 
                
        }
    }
}
