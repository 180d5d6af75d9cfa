/*
 * Backs a quick view of open drawings and their layouts with file actions, layout switching,
 * renaming and preview thumbnails. Document-level actions find a document by its position in the
 * document manager's enumeration and mostly work by queuing command strings through RunCommand
 * rather than calling the API directly. Layout-level actions work on a list of QuickViewData
 * items, where CustomData holds the owning Document and ImageName holds the layout name.
 * AddQVDataForLayoutImages first creates one item per layout dictionary entry, then fills names,
 * current flags, tooltips and frozen images from a thumbnail enumerator. Each created item is
 * wired to QuickViewData_ActiveChanged, which copies its Active flag into the matching layout's
 * TabSelected.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;

using Autodesk.AcadViewGallery;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Stateless helpers; every member is static, and document lookups always go through the live
    /// DocumentCollection, so indexes are only valid until documents are opened or closed.
    /// </summary>
    internal static class QuickViewManagerUtility
    {
        /// <summary>
        /// Button results compared against what a task dialog's Show returns in CloseOtherFiles;
        /// Yes means save before closing, No means discard, Cancel aborts.
        /// </summary>
        private enum Choice { Yes = 1001, No = 1002, Cancel = 1003 };

        #region Win32 API

        // Dialog result returned when the dialog is closed
        private const int IDCLOSE = 8;

        // Set the keyboard focus to the window.
        [DllImport("user32.dll", EntryPoint = "SetFocus")]
        private static extern IntPtr SetFocus(IntPtr hWnd);
            
        #endregion

        #region Utility function
        /// <summary>
        /// Strips the last occurrence of the extension from the bare file name, e.g.
        /// "C:\\work\\plan.dwg" gives Name "plan.dwg" and Extension ".dwg", LastIndexOf finds 4,
        /// and Remove(4) leaves "plan".
        /// </summary>
        public static string GetFileNameWithoutExtension(string documentName)
        {
            string sDoc;

            FileInfo fi = new System.IO.FileInfo(documentName);
            string fileName = fi.Name;
            string ext = fi.Extension;

            int index = fileName.LastIndexOf(ext);
            // The length check matters for names without an extension: Extension is then empty,
            // and an index found for an empty string must not cut the name, so the whole file name
            // is returned.
            if (index != -1 && ext.Length > 0)
                sDoc = fileName.Remove(index);
            else
                sDoc = fileName;

            return sDoc;
        }

        /// <summary>
        /// Returns the document at the given zero-based position in the document manager's
        /// enumeration order, or null when the index is negative or not below Count.
        /// </summary>
        public static Document GetDocument(int iItem)
        {
            if (iItem < 0)
                return null;

            DocumentCollection dm = Application.DocumentManager;

            if (iItem >= dm.Count)
                return null;

            System.Collections.IEnumerator etor = dm.GetEnumerator();

            // Moves the enumerator iItem + 1 times because it starts before the first element;
            // index 0 takes one MoveNext and lands on the first document. The walk is linear, so
            // looping over all documents with this method costs quadratic time.
            for (int i = 0; i <= iItem; i++)
                etor.MoveNext();
            
            return (Document)etor.Current;
        }
        
        #endregion

        #region CIP Logging

        /// <summary>
        /// Records a quick view click waypoint for the named action; nothing is logged when logging
        /// is not operational or when the value is an empty string.
        /// </summary>
        public static void CIPClickedLog(string sAttributeValue)
        {
            if (CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
            {
                CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_CLICKED"),
                                                 CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_CLICKED"),
                                                 CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_CLICKED"),
                                                 sAttributeValue);
            }
        }

		 /// <summary>
		 /// Same pattern as CIPClickedLog but records the window state in which a layout was
		 /// opened.
		 /// </summary>
		 public static void CIPQVLayoutOpenedStateLog(string sAttributeValue)
        {
            if (CipUtils.Instance().IsOperational() && sAttributeValue.Length > 0)
            {
                CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_LAYOUT_OPENED"),
                                                 CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_LAYOUT_OPENED"),
                                                 CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_OPENED_WINDOW_STATE"),
                                                 sAttributeValue);
            }
        }
        #endregion

        #region Quick View Level Related
        // File menu related utility function
        // Save, CloseAll, CloseOtherFiles, CloseDocument, WindowState, CopyFileAsALink

        public static void SaveDocument(int iItem)
        {
            // An out-of-range index makes GetDocument return null, which is passed straight on to
            // the Document overload.
            Document doc = GetDocument(iItem);
            SaveDocument(doc);
        }

        public static void CloseAllDocuments()
        {
            // Focuses the main window before queuing the command to the active document; with no
            // active document nothing is sent.
            SetFocus(Application.MainWindow.Handle);

            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
            {
                RunCommand(doc, "_closeall", "", false, true, false);
            }
        }

        /// <summary>
        /// Saves each open document in turn; each one gets its own queued _qsave, so the saves run
        /// later through the command line, not before this method returns.
        /// </summary>
        public static void SaveAllDocuments()
        {
            DocumentCollection dm = Application.DocumentManager;

            foreach (Document doc in dm)
            {
                SaveDocument(doc);
            }
        }

        /// <summary>
        /// Queues a command on the given document and returns false only when SendStringToExecute
        /// throws an AutoCAD runtime exception; other exception types propagate. The activate,
        /// wrapUpInactiveDoc and echoCommand flags are passed through unchanged, in that order.
        /// </summary>
        public static bool RunCommand(Document doc, string command, string cipcommand, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            bool success = true;

            // Prefixes two \x03 characters, the same pair ClearCommandEditor sends to clear
            // pending prompts, then appends a newline to submit; "_qsave" becomes the two
            // characters followed by "_qsave\n".
            string theString = "\x03\x03";
            theString += command + '\n';

            try
            {
                doc.SendStringToExecute(theString, activate, wrapUpInactiveDoc, echoCommand);
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                success = false;
            }

            // Log here rather than in SaveDocument, since saving all documents
            // may call SaveDocument more than once
            if (cipcommand.Length > 0)
                CIPClickedLog(cipcommand);

            return success;
        }

        /// <summary>
        /// Picks the path from OriginalFileName first and falls back to the document name; when
        /// both are empty the document is not saved.
        /// </summary>
        public static void SaveDocument(Document doc)
        {
            string filePath;
            if (doc.Database.OriginalFileName.Length != 0)
            {
                filePath = doc.Database.OriginalFileName;
            }
            else
            {
                filePath = doc.Name;
            }
            if (filePath.Length == 0)
                return;

            System.IO.FileInfo fi = new System.IO.FileInfo(filePath);

            // The extension comparison is case-sensitive and exact, so only these three lowercase
            // extensions cause the main window to be focused before _qsave is queued.
            if (fi.Extension == ".dwt" || fi.Extension == ".dxf" || fi.Extension == ".dws")
                SetFocus(Application.MainWindow.Handle);

            if (doc != null)
            {
                RunCommand(doc, "_qsave", "", false, true, false);
            }
        }

        /// <summary>
        /// Queues _close on the document; any save prompt is then handled by the command itself,
        /// and a null document is ignored.
        /// </summary>
        public static void CloseDocument(Document doc)
        {
            if (doc != null)
            {
                RunCommand(doc, "_close", "", false, true, false);
            }
        }

        public static void CloseDocument(int iItem)
        {
            Document doc = GetDocument(iItem);
            CloseDocument(doc);
        }

        /// <summary>
        /// Closes every document except the one at iItem, asking once whether to save changes. With
        /// a single document at index 0 there is nothing to close and no dialog is shown.
        /// </summary>
        public static void CloseOtherFiles(int iItem)
        {
            DocumentCollection dm = Application.DocumentManager;

            if (dm.Count <= 1 && iItem == 0)
                return;

            // If iItem is out of range, selDoc is null and no document matches it, so the list
            // below holds every open document.
            Document selDoc = GetDocument(iItem);

            // Piece together the list of all documents except the selected one 
            // to be closed
            List<Document> docList = new List<Document>(dm.Count - 1);
            // The list is built before any document is closed, because closing changes the
            // collection and would shift the indexes GetDocument relies on.
            for (int j = 0; j < dm.Count; j++)
            {
                Document curDoc = GetDocument(j);
                if (curDoc != selDoc)
                    docList.Add(curDoc);
            } 

            // Ask the user whether to save changes to the other drawings
            bool bSaveChange = false;

            TaskDialog taskDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                                                            AcadTaskDialogs.QVDrawingCloseAllOtherDrawings, null);
            // Closing the dialog or choosing Cancel leaves all documents open; Yes turns on
            // saving, and No or any other result discards changes.
            Choice choice = (Choice)(int)taskDialog.Show();
            if ((int)choice == IDCLOSE || choice == Choice.Cancel)
                    return;
            else if (choice == Choice.Yes)
                 bSaveChange = true;
            
            // Rest just like close all
            try
            {
                // An exception from any document stops the loop, so documents after it in the list
                // stay open.
                for (int j = 0; j < docList.Count; j++)
                {
                    Document doc = docList[j];
                        
                    // Without saving, each document is discarded directly, read-only or not.
                    if (!bSaveChange)
                    {
                        doc.CloseAndDiscard();
                    }
                    else if (!doc.IsReadOnly)
                    {
                        // When the editor is missing or busy, the close is queued through the
                        // command line instead of calling CloseAndSave, which saves back to the
                        // document's current name.
                        if (doc.Editor == null || (!doc.Editor.IsQuiescent))
                        {
                            // Close through the command line when the editor is busy
                            SetFocus(Application.MainWindow.Handle);
                            RunCommand(doc, "_close", "", false, true, false);
                        }
                        else
                        {
                            doc.CloseAndSave(doc.Name);
                        }
                    }
                    else
                    {
                        // Read-only documents are not closed in save mode; a dialog is shown for
                        // each such document and it stays open.
                        TaskDialog tDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                                                                   AcadTaskDialogs.QVDrawingCloseReadOnly, null);
                        tDialog.Show();
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // Nothing to do here when cancelling out of close all
            }
            catch (System.Runtime.InteropServices.COMException)
            {
                // Pressing escape while the command is waiting for input
                // raises this exception; ignore it
            }
        }

        // Activate and bring a document to the top of the Z order
        public static Document ActivateDocument(int iItem)
        {
            // Restores a minimized window first and then activates the document only if it is not
            // already the active one; returns the document found, or null for an out-of-range
            // index, in which case nothing changes.
            DocumentCollection dm = Application.DocumentManager;

            Document selDoc = GetDocument(iItem);
            if (selDoc != null)
            {
                // Restore a minimized document window first
                if (selDoc.Window.WindowState == Autodesk.AutoCAD.Windows.Window.State.Minimized)
                {
                    selDoc.Window.WindowState = Autodesk.AutoCAD.Windows.Window.State.Normal;
                }

                // If the document isn't currently active, activate it now.
                if (dm.MdiActiveDocument != selDoc)
                {
                    Internal.Utils.ActivateDocument(selDoc.Window.Handle);
                }
            }
            return selDoc;
        }

        /// <summary>
        /// Puts the drawing's full database path on the clipboard as Unicode text; clipboard
        /// failures are swallowed, so the copy may silently not happen.
        /// </summary>
        public static void CopyFileAsALink(int iItem)
        {
            Document doc = GetDocument(iItem);

            FileInfo fi = new System.IO.FileInfo(doc.Database.Filename);
            // An empty full path leaves the clipboard unchanged.
            if (fi.FullName.Length == 0)
                return;

            try
            {
                // Copy the full path to the clipboard
                System.Windows.Clipboard.Clear();
                System.Windows.Clipboard.SetData(System.Windows.DataFormats.UnicodeText, fi.FullName);
            }
            catch
            {
            }
        }
        #endregion

        #region Quick View Layout Level Related

        // For publish
        public static void Publish()
        {
            // Publish is queued with wrapUpInactiveDoc set to false, unlike the other commands
            // here, and logs the action name "PUBLISH"; focus goes back to the main window right
            // after queuing.
            Document curDoc = Application.DocumentManager.MdiActiveDocument;
            if (curDoc != null)
            {
                RunCommand(curDoc, "_publish", "PUBLISH", false, false, false);

                // Set focus to main window
                SetFocus(Application.MainWindow.Handle);
            }
        }

        // For Plot
        public static void Plot()
        {
            // Plot queues _plot on the active document and logs "PLOT"; nothing happens without an
            // active document.
            Document curDoc = Application.DocumentManager.MdiActiveDocument;
            if (curDoc != null)
            {
                RunCommand(curDoc, "_plot", "PLOT", false, true, false);
            }
        }

        // For doubleclick to active a layout
        public static void ActivateLayout(List<QuickViewData> layoutList, int iLevelItem)
        {
            // Walks the enumerator iLevelItem + 1 times to reach the item at that zero-based
            // index, the same counting as GetDocument.
            System.Collections.IEnumerator c
                = (System.Collections.IEnumerator)layoutList.GetEnumerator();
            int templevelItem;
            for (templevelItem = 0; templevelItem <= iLevelItem; ++templevelItem) c.MoveNext();

            Document newDoc = ((Autodesk.AutoCAD.Windows.QuickViewData)c.Current).CustomData as Document;
            if (newDoc != null)
            {
                DocumentCollection dm = Application.DocumentManager;

                // The layout switch is attempted only when the editor is idle; a busy editor gets
                // only the document window activation in the else branch, with no layout change.
                if (newDoc.Editor != null && newDoc.Editor.IsQuiescent)
                {
                    try
                    {
                        if (dm.MdiActiveDocument != newDoc)
                        {
                            dm.MdiActiveDocument = newDoc;
                        }

                        // Switching layouts is not allowed in the block editor or while sketching a view
                        if (Internal.Utils.IsDocumentInBlockEditor(newDoc))
                        {
                            string stringToWrite = ResxResource.GetString("QV_BeditLayoutSwitchNotAllowed");
                            stringToWrite += "\n";
                            newDoc.Editor.WriteMessage(stringToWrite);
                            return;
                        }
                        // A non-zero VIEWSKETCHMODE blocks the switch just like the block editor;
                        // the message goes to the now active document's command line and the
                        // method returns without touching the layout.
                        if (Util.GetSysVarSafely<short>("VIEWSKETCHMODE", 0) != 0)
                        {
                            string stringToWrite = ResxResource.GetString("QV_ViewSketchLayoutSwitchNotAllowed");
                            stringToWrite += "\n";
                            newDoc.Editor.WriteMessage(stringToWrite);
                            return;
                        }

                        // A null layout name means there is no target to switch to, so the
                        // document stays active on its current layout.
                        if (((Autodesk.AutoCAD.Windows.QuickViewData)c.Current).ImageName == null)
                            return;

                        // If the document is minimized, restore it first,
                        // otherwise it can't be brought to the top
                        if (newDoc.Window.WindowState == Autodesk.AutoCAD.Windows.Window.State.Minimized)
                        {
                            newDoc.Window.WindowState = Autodesk.AutoCAD.Windows.Window.State.Normal;
                        }
                        // The document is locked while the current layout is changed, and
                        // CaptureOnLayoutSwitch is raised only for the duration of that change.
                        using (newDoc.LockDocument())
                        {
                            // Switch the current layout
                            Internal.Utils.CaptureOnLayoutSwitch = true;
                            LayoutManager.Current.CurrentLayout = ((Autodesk.AutoCAD.Windows.QuickViewData)c.Current).ImageName;
                            // Cancels prompts left on the command line by the switch; see
                            // ClearCommandEditor.
                            ClearCommandEditor();
                        }
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                    }
                    finally
                    {
                        // Runs on every exit from the try block, including the early returns above
                        // and swallowed runtime exceptions, so the capture flag is never left
                        // raised.
                        Internal.Utils.CaptureOnLayoutSwitch = false;
                    }
                }
                else
                {
                    if (dm.MdiActiveDocument != newDoc)
                    {
                        Internal.Utils.ActivateDocument(newDoc.Window.Handle);
                    }
                }
            }
        }

        // Clear the command line of pickfirst and select object prompts 
        // that persist after a layout switch
        public static void ClearCommandEditor()
        {
            // Sends only the two \x03 characters, with no command, to the active document; nothing
            // happens without an active document.
            Document doc = Application.DocumentManager.MdiActiveDocument;

            if (doc != null)
            {
                doc.SendStringToExecute("\x03\x03", false, true, false);
            }
        }
        #endregion

        #region Rename Layout related

        /// <summary>
        /// Checks run in order and the first failure shows one dialog and returns false: trimmed
        /// name empty, trimmed name longer than 255 characters, a forbidden character anywhere in
        /// the untrimmed name, then a case-insensitive match with any ImageName in the list. For
        /// example "  " fails as empty and "A|B" fails on the pipe.
        /// </summary>
        private static bool IsValidLayoutName(IntPtr owner, List<QuickViewData> layoutList, string oldName, string newName)
        {
            bool newLayoutNameValid = true;

            if (newName.Trim().Length == 0)
            {
                ShowMessage(owner, AcadTaskDialogs.StandardInvalidNameEmptyName, newName);
                newLayoutNameValid = false;
            }
            else if (newName.Trim().Length > 255)
            {
                ShowMessage(owner, AcadTaskDialogs.StandardInvalidNameTooLong, newName);
                newLayoutNameValid = false;
            }
            else if (newName.IndexOfAny(new char[] { '<', '>', '/', '\\', '"', ':', ';', '?', '*', '|', ',', '=', '`', '\r', '\n' }) != -1)
            {
                ShowMessage(owner, AcadTaskDialogs.StandardInvalidNameUnsupportedCharacters, newName);
                newLayoutNameValid = false;
            }
            else
            {
                System.Collections.IEnumerator c
                    = (System.Collections.IEnumerator)layoutList.GetEnumerator();
                // Compares against every item in the list, stopping at the first match, since one
                // duplicate is enough to reject the name.
                for (int iItem = 0; iItem < layoutList.Count; iItem++)
                {
                    c.MoveNext();
                    if (string.Compare(((Autodesk.AutoCAD.Windows.QuickViewData)c.Current).ImageName, newName, true) == 0)
                    {
                        ShowMessage(owner, AcadTaskDialogs.StandardDuplicateNameError, newName);
                        newLayoutNameValid = false;
                        break;
                    }
                }
            }

            return newLayoutNameValid;
        }

        /// <summary>
        /// Validates the new name, then queues a rename of the layout at the given zero-based index
        /// through the command line, using that item's ImageName as the old name.
        /// </summary>
        public static bool RenameLayout(IntPtr owner, List<QuickViewData> layoutList, int index, string oldName, string newName)
        {
            bool bRet = IsValidLayoutName(owner, layoutList, oldName, newName);
            if (bRet)
            {
                System.Collections.IEnumerator c
                    = (System.Collections.IEnumerator)layoutList.GetEnumerator();
                int templevelItem;
                for (templevelItem = 0; templevelItem <= index; ++templevelItem) c.MoveNext();

                Document doc = ((QuickViewData)c.Current).CustomData as Document;
                if (doc != null)
                {
                    try
                    {
                        // For old name "Layout1" and new name "Plan" this builds "_-layout _rename
                        // Layout1\nPlan"; RunCommand adds the cancel prefix and the final newline,
                        // so each name answers one prompt.
                        string strRename = "_-layout _rename " + ((QuickViewData)c.Current).ImageName + "\n" + newName;
                        // The rename only runs later from the command queue and RunCommand's
                        // result is not used, so true here reports that validation passed, not
                        // that the layout was renamed.
                        RunCommand(doc, strRename, "", false, true, false);
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception)
                    {
                        bRet = false;
                    }
                }
            }
            return bRet;
        }
       
        /// <summary>
        /// Returns the first item whose ImageName equals name with an exact, case-sensitive
        /// comparison; a null list or no match gives null.
        /// </summary>
        public static QuickViewData FindQuickViewData(List<QuickViewData> list, string name)
        {
            if (list == null) return null;
            System.Collections.Generic.IEnumerator<QuickViewData> etor = list.GetEnumerator();
            while (etor.MoveNext())
            {
                if (etor.Current.ImageName == name)
                    return etor.Current;
            }
            return null;
        }
        #endregion

        #region Preview Image related

        /// <summary>
        /// Builds a WPF image from a pack URI for the requested placeholder; any enum value without
        /// a case keeps the X symbol.
        /// </summary>
        public static BitmapImage GetDefaultImage(DefaultImageType type)
        {
            // If the drawing has no images, then use the default ones
            BitmapImage tempImage = new BitmapImage();
            tempImage.BeginInit();

            string filename = "pack://application:,,,/AcWindows;component/Resources/Images/X_symbol.png";

            switch (type)
            {
                case DefaultImageType.eXSymbol:
                    filename = "pack://application:,,,/AcWindows;component/Resources/Images/X_symbol.png";
                    break;

                case DefaultImageType.eModel:
                    filename = "pack://application:,,,/AcWindows;component/Resources/Images/ModelThumb.png";
                    break;

                case DefaultImageType.eLayout:
                    filename = "pack://application:,,,/AcWindows;component/Resources/Images/LayoutThumb.png";
                    break;
            }

            tempImage.UriSource = new Uri(filename, UriKind.RelativeOrAbsolute);
            // Only the decode width is set, so WPF scales the height to keep the picture's aspect
            // ratio while decoding at 128 pixels wide.
            tempImage.DecodePixelWidth = 128;
            tempImage.EndInit();

            // Freezing makes the image read-only so it can be used from threads other than the one
            // that created it.
            tempImage.Freeze();

            return tempImage;
        }

        /// <summary>
        /// Same choice as GetDefaultImage but returns the embedded System.Drawing resources, with
        /// the X symbol as the fallback.
        /// </summary>
        public static Bitmap GetDefaultImageBitmap(DefaultImageType type)
        {
            Bitmap Image = Autodesk.AutoCAD.Windows.Properties.Resources.X_symbolImage;

            // If the drawing has no images, then use the default ones
            switch (type)
            {
                case DefaultImageType.eXSymbol:
                    Image = Autodesk.AutoCAD.Windows.Properties.Resources.X_symbolImage;
                    break;

                case DefaultImageType.eModel:
                    Image = Autodesk.AutoCAD.Windows.Properties.Resources.ModelThumbImage;
                    break;

                case DefaultImageType.eLayout:
                    Image = Autodesk.AutoCAD.Windows.Properties.Resources.LayoutThumbImage;
                    break;
            }

            return Image;
        }

        public static BitmapSource CreateBitmapSourceFromBitmap(Bitmap bm)
        {
            return RibbonUtil.CreateBitmapSourceFromBitmap(bm);
        }

        /// <summary>
        /// Draws the thumbnail into a 256 by 256 ARGB canvas, scaled to fit without distortion and
        /// centered, then draws the play mask over the whole canvas. A null thumbnail yields the
        /// mask alone on a transparent background.
        /// </summary>
        public static Bitmap AddActiveMaskImage(Bitmap thumbnail)
        {
            const int width = 256;
            const int height = 256;

            Bitmap finalBitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(finalBitmap);

            if (thumbnail != null)
            {
                // thumbnail image center align
                int thumbLeft = 0, thumbTop = 0;
                int thumbWidth = 0, thumbHeight = 0;
                double thumbRatio = ((double)thumbnail.Width) / thumbnail.Height;
                double imageRatio = ((double)width) / height;

                // A wider image fills the width: 400 by 200 has ratio 2, so it is drawn 256 wide
                // and 128 high at top (256 - 128) / 2 = 64.
                if (thumbRatio > imageRatio)
                {
                    thumbWidth = width;
                    thumbHeight = (int)(thumbWidth * thumbnail.Height / ((double)thumbnail.Width));
                    thumbTop = (height - thumbHeight) / 2;
                }
                else
                {
                    // A taller or square image fills the height: 100 by 200 has ratio 0.5, so it
                    // is drawn 128 wide and 256 high at left 64.
                    thumbHeight = height;
                    thumbWidth = (int)(thumbHeight * thumbRatio);
                    thumbLeft = (width - thumbWidth) / 2;
                }
                g.DrawImage(thumbnail, thumbLeft, thumbTop, thumbWidth, thumbHeight);                
            }

            g.DrawImage(Autodesk.AutoCAD.Windows.Properties.Resources.PlayMaskImage, 0, 0, width, height);

            return finalBitmap;
        }

        /// <summary>
        /// Enumerates the document's layout thumbnails without extra capture flags and, only when
        /// the list has exactly one item per thumbnail, points every item at the document and
        /// refreshes names and images. On a count mismatch the list is left untouched.
        /// </summary>
        public static void UpdateQVDataForLayoutImages(List<QuickViewData> qvLayoutList, Document doc, bool bRegenAll)
        {
            LayoutThumbnailEnumerator.ThumbnailCaptureFlags cfThumbnail = LayoutThumbnailEnumerator.ThumbnailCaptureFlags.None;
            
            LayoutThumbnailEnumerator eThumbnail = LayoutThumbnailEnumerator.EnumerateLayoutThumbnails(doc, cfThumbnail);

            if (qvLayoutList.Count == eThumbnail.Count)
            {
                for (int i = 0; i < qvLayoutList.Count; i++)
                {
                    qvLayoutList[i].CustomData = doc;
                }
                UpdateQVDataForLayoutImages(qvLayoutList, eThumbnail);
            }
        }

        /// <summary>
        /// Pairs items with thumbnails in enumeration order, so the list order must match the
        /// thumbnail order; the count check repeats the public overload's guard for direct callers.
        /// </summary>
        private static void UpdateQVDataForLayoutImages(List<QuickViewData> qvLayoutList, LayoutThumbnailEnumerator eThumbnail)
        {
            // The number of thumbnails was found, now update the thumbnail captions 
            // and image data 
            if (qvLayoutList.Count != eThumbnail.Count) return;

            List<QuickViewData>.Enumerator qvEnum = qvLayoutList.GetEnumerator();
            while (eThumbnail.MoveNext() && qvEnum.MoveNext())
            {
                QuickViewData currLayout = qvEnum.Current;

                currLayout.ImageName = eThumbnail.LayoutName;

                Document doc = currLayout.CustomData as Document;
                // An item is marked current only when its document is the active one and its name
                // equals the current layout's name; items of inactive documents are never current.
                if (doc != null && doc.IsActive)
                {
                    currLayout.Current
                        = (LayoutManager.Current.CurrentLayout == currLayout.ImageName);
                }
                else
                {
                    currLayout.Current = false;
                }

                try
                {
                    // The first entry is the model tab; show its localized name
                    if (eThumbnail.Index == 0)
                    {
                        currLayout.ImageName = Autodesk.AutoCAD.Runtime.Utilities.GetReservedString(
                            ReservedStringEnumType.Model, true);
                    }

                    // A missing thumbnail is replaced by the model or layout placeholder, and the
                    // tooltip says why: model tab, empty layout, or no captured thumbnail yet.
                    Bitmap bmpItem = eThumbnail.Thumbnail;
                    if (bmpItem == null)
                    {
                        // We didn't get a thumbnail, so we'll need to display the placeholder
                        // and update the tooltip with the appropriate message.
                        if (eThumbnail.Index == 0)
                        {
                            bmpItem = GetDefaultImageBitmap(DefaultImageType.eModel);
                        }
                        else
                        {
                            bmpItem = GetDefaultImageBitmap(DefaultImageType.eLayout);
                        }

                        if (eThumbnail.Index == 0)
                        {
                            // Use model tab tooltip if this is the model tab
                            currLayout.ImageToolTip = ResxResource.GetString("TT_Model");
                        }
                        else if (eThumbnail.IsLayoutEmpty)
                        {
                            // The layout is empty so there's no thumbnail
                            currLayout.ImageToolTip = ResxResource.GetString("TT_UnInitialized");
                        }
                        else
                        {
                            // The layout isn't necessarily empty but there's no thumbnail.
                            // Tell the user to update the thumbnails.
                            currLayout.ImageToolTip = ResxResource.GetString("TT_NoThumbnail") + "\n" + ResxResource.GetString("TT_UpdateThumbs");
                        }
                    }
                    else
                    {
                        // We got a thumbnail, so we don't need a tooltip
                        currLayout.ImageToolTip = null;
                    }

                    // Only the current item gets the mask, which also resizes its image to the 256
                    // by 256 canvas.
                    if (currLayout.Current)
                    {
                        // Stamp image with "current" icon
                        bmpItem = AddActiveMaskImage(bmpItem);
                    }

                    if (bmpItem != null)
                    {
                        currLayout.Image = CreateBitmapSourceFromBitmap(bmpItem);
                    }

                    // so that the image can be shared in different threads
                    if (currLayout.Image != null)
                    {
                        // Frozen so the image can be shared across threads, as noted; a runtime
                        // exception anywhere in this block skips the rest of the image update for
                        // this item only.
                        currLayout.Image.Freeze();
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                    // Just ignore any thumbnail failure.
                }

                // Set outside the try block so editability is always updated: the model tab at
                // index 0 cannot be renamed, every other layout can.
                if (eThumbnail.Index == 0)
                {
                    currLayout.IsImageNameEditable = false;
                }
                else
                {
                    currLayout.IsImageNameEditable = true;
                }
            }
        }

        /// <summary>
        /// Counts entries in the layout dictionary, which include the model layout; a null database
        /// or an AutoCAD runtime exception gives 0.
        /// </summary>
        public static int GetLayoutCount(Database db)
        {
            if (db == null)
            {
                return 0;
            }
            int nLayout = 0;
            try
            {
                // An open-close transaction is used only to read the dictionary count; the commit
                // changes nothing.
                using (OpenCloseTransaction trans = db.TransactionManager.StartOpenCloseTransaction())
                {
                    using (DBObject dbobj = trans.GetObject(db.LayoutDictionaryId,
                                                            Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                    {
                        DBDictionary layoutDic = dbobj as DBDictionary;

                        // Count the entries in the Layout Dictionary
                        nLayout = layoutDic.Count;
                    }
                    trans.Commit();
                }

            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            return nLayout;
        }

        //called at quickview manger creation
        private static void AddQVDataForLayouts(List<QuickViewData> qvLayoutList, int nItems, Document doc, int iLevel)
        {
            // Walk through each entry;
            for (int ii = 0; ii < nItems; ++ii)
            {
                QuickViewData newItem = new QuickViewData(iLevel, ii);

                // Every created item reports activation changes to QuickViewData_ActiveChanged,
                // which writes them into the drawing.
                newItem.ActiveChanged += new QuickViewData.ActiveChangedEventHandler(QuickViewData_ActiveChanged);

                // Don't show a preview image until we've generated it
                newItem.HasChild = false;
                newItem.CustomData = doc;

                newItem.Active = false;
                newItem.Current = false;

                // Set default layout nav icons
                System.Windows.Media.Imaging.BitmapImage bmImage = new BitmapImage();
                bmImage.BeginInit();
                bmImage.UriSource = new Uri("/AcWindows;component/Resources/Images/LayoutPlot.ico", UriKind.Relative);
                bmImage.EndInit();
                newItem.LeftButtonImage = bmImage;

                bmImage = new BitmapImage();
                bmImage.BeginInit();
                bmImage.UriSource = new Uri("/AcWindows;component/Resources/Images/LayoutPublish.ico", UriKind.Relative);
                bmImage.EndInit();
                newItem.RightButtonImage = bmImage;

                newItem.LeftButtonToolTip = ResxResource.GetString("TT_QVL_TN_PLOT");
                newItem.RightButtonToolTip = ResxResource.GetString("TT_QVL_TN_PUBLISH");

                qvLayoutList.Add(newItem);
            }
        }

        // Called by the dropdown manager to create the preview images.
        public static void AddQVDataForLayoutImages(List<QuickViewData> qvLayoutList, Document doc, int iLevel)
        {
            if (doc != null)
            {
                int nLayout = GetLayoutCount(doc.Database);
                if (nLayout > 0)
                {
                    AddQVDataForLayouts(qvLayoutList, nLayout, doc, iLevel);
                    UpdateQVDataForLayoutImages(qvLayoutList, doc, true);
                }
            }
        }

        /// <summary>
        /// Copies the item's Active flag into TabSelected of the layout whose dictionary key equals
        /// the item's ImageName; other layouts are only opened for read and left unchanged.
        /// </summary>
        private static void QuickViewData_ActiveChanged(object sender, EventArgs e)
        {
            QuickViewData myItem = sender as Autodesk.AutoCAD.Windows.QuickViewData;
            if (myItem != null)
            {
                Document doc = myItem.CustomData as Document;

                // only change the matching tab's selected state
                if (doc != null)
                {
                    Database db = doc.Database;
                    // A regular transaction is needed here because a layout is upgraded to write;
                    // the commit stores the new TabSelected value.
                    Transaction trans = db.TransactionManager.StartTransaction();
                    using (trans)
                    {
                        using (DBObject dbobj = trans.GetObject(db.LayoutDictionaryId,
                                       Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead))
                        {
                            DBDictionary dic = dbobj as DBDictionary;

                            foreach (DBDictionaryEntry entry in dic)
                            {
                                Layout layout = (Layout)trans.GetObject(entry.Value, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);

                                // find the matching layout entry
                                if (entry.Key.CompareTo(myItem.ImageName) == 0)
                                {
                                    // then just making it active
                                    layout.UpgradeOpen();
                                    if (myItem.Active)
                                    {
                                        layout.TabSelected = true;

                                    }
                                    else
                                    {
                                        layout.TabSelected = false;
                                    }
                                }
                            }
                        }
                        trans.Commit();
                    }
                }
            }
        }
        #endregion

        #region Task Dialog and other messages

        // Task dialog message
        public static void ShowMessage(IntPtr owner, string key, string newName)
        {
            // Fills the dialog template's placeholders; NewlyCreatedName carries the name the user
            // typed so the message can quote it.
            Dictionary<string, string> substDic = new Dictionary<string, string>();
            substDic.Add("ObjectName", "Layout Name");
            substDic.Add("FieldName", "name");
            substDic.Add("NewlyCreatedName", newName);

            TaskDialog taskDialog = TaskDialog.CreateFromFile(AcadTaskDialogs.Source(),
                                                        key, substDic);
            // A dialog that cannot be created shows nothing and leaves focus where it was.
            if (taskDialog == null)
                return;

            taskDialog.Show(owner);

            // After the modal dialog closes, keyboard focus goes back to the owner window so the
            // user can correct the name there.
            SetFocus(owner);
        }
    #endregion
    }
}
