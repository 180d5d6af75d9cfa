/*
 * Builds the data behind a two-level quick-view popup of open drawings: level 0 holds one entry
 * per named open document, with its thumbnail, file icon and save and close buttons, and level 1
 * holds the layout images of one chosen document. Each document entry subscribes to its database's
 * SaveComplete event and, through a listener, to changes in the layout dictionary. The listener
 * records whether a layout object changed or the number of layouts changed. On idle, the data
 * manager reads that state for the chosen document and raises update flags on the documents
 * quick-view manager, and RefreshLayoutData then refreshes thumbnails and resets the state. A 100
 * ms timer, restarted on each fresh layout fetch, requests one more layout refresh. QuickViewFrame
 * places the popup window just above the status bar at the bottom of the main window.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal.Reactors;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows;
using System;
using System.Windows.Media.Imaging;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Colors;
using System.Windows.Controls;
using System.Windows.Media;
#pragma warning disable 1591

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Watches one database's layout dictionary and keeps a QuickViewLayoutUpdateState that callers
    /// poll and clear with ResetState after refreshing.
    /// </summary>
    internal class QuickViewLayoutEventsListener
    {
        // information about whether the layouts are modified

        private QuickViewLayoutUpdateState mState;

        /// <summary>
        /// Non-null exactly while subscribed, which UnsubscribeLayoutEvents uses as its guard
        /// against a second unsubscribe.
        /// </summary>
        private DictionaryEventManager mDbEvents;

        private Database mDb = null;
        /// <summary>
        /// Layout count at subscription or at the last dictionary change that altered it, used to
        /// tell added or removed layouts from other dictionary changes.
        /// </summary>
        private int mnLayouts;

        public QuickViewLayoutUpdateState State
        {
            get
            {
                return mState;
            }
        }

        /// <summary>
        /// Called after the thumbnails are refreshed, so later polls only report changes made since
        /// then.
        /// </summary>
        public void ResetState()
        {
            mState = QuickViewLayoutUpdateState.eNotModified;
        }

        public QuickViewLayoutEventsListener(Database db)
        {
            // With a null database nothing is subscribed and State keeps its default value.
            SubscribeLayoutEvents(db);
        }

        private void SubscribeLayoutEvents(Database db)
        {
            if(db == null)
            {
                return;
            }
            
                // Disposing an earlier manager first keeps a re-subscription from leaving two
                // event sources feeding this listener.
                if (mDbEvents != null)
                {
                    mDbEvents.Dispose();
                    mDbEvents = null;
                }
                mDb = db;
                mnLayouts = QuickViewManagerUtility.GetLayoutCount(mDb);
                mDbEvents = new DictionaryEventManager(db.LayoutDictionaryId, true);
                mDbEvents.Enabled = true;
                mDbEvents.DictionaryModified += DbEvents_DictionaryModified;
                mDbEvents.ObjectModified += DbEvents_ObjectModified;
            
        }

        public void UnsubscribeLayoutEvents()
        {
            if (mDbEvents == null)
            {
                // already unsubscribed
                return;
            }
            
                // Handlers are detached before mDb is cleared, because DbEvents_DictionaryModified
                // reads mDb and must not run afterwards.
                mDbEvents.DictionaryModified -= DbEvents_DictionaryModified;
                mDbEvents.ObjectModified -= DbEvents_ObjectModified;
                mDbEvents.Dispose();
                mDbEvents = null;
                mDb = null;
            
        }

        private void DbEvents_ObjectModified(object sender, EventArgs e)
        {
            // Only upgrades eNotModified, so a pending eLayoutDictionaryModified is not lowered to
            // eLayoutModified before the next ResetState.
            if (mState == QuickViewLayoutUpdateState.eNotModified)
            {
                mState = QuickViewLayoutUpdateState.eLayoutModified;
            }
        }

        private void DbEvents_DictionaryModified(object sender, EventArgs e)
        {
            // Compares layout counts: with mnLayouts at 3 and a new layout giving n = 4, the state
            // becomes eLayoutDictionaryModified and mnLayouts becomes 4; a change that leaves the
            // count at 3 gives eLayoutModified.
            int n = QuickViewManagerUtility.GetLayoutCount(mDb);
            if (n != mnLayouts)
            {
                mState = QuickViewLayoutUpdateState.eLayoutDictionaryModified;
                mnLayouts = n;
            }
            else
            {
                mState = QuickViewLayoutUpdateState.eLayoutModified;
            }
        }

    }

    /// <summary>
    /// Level-0 entry for one open document, holding the Document in CustomData, its thumbnail and a
    /// layout listener whose state drives refreshes.
    /// </summary>
    internal class QuickViewDocumentData : QuickViewData
    {
        /// <summary>
        /// Starts true so the first refresh rebuilds the image; RefreshImage clears it unless the
        /// document is in the block editor, so such a document keeps asking for refreshes.
        /// </summary>
        private bool mUpdateData = true;
        private QuickViewLayoutEventsListener mEventsListener;
        public bool UpdateData { get { return mUpdateData; } }
        /// <summary>
        /// True whenever the listener has seen any layout change since its last reset; false when
        /// no listener exists because the database could not be read at construction.
        /// </summary>
        public bool DocumentModified
        {
            get
            {
                if (mEventsListener == null)
                {
                    return false;
                }
                return mEventsListener.State != QuickViewLayoutUpdateState.eNotModified;
            }
        }

        public QuickViewLayoutUpdateState UpdateState
        {
            get
            {
                if (mEventsListener != null)
                {
                    return mEventsListener.State;
                }
                return QuickViewLayoutUpdateState.eNotModified;
            }
        }

        public QuickViewDocumentData(Autodesk.AutoCAD.ApplicationServices.Document doc, int iLevel, int index)
            : base(iLevel, index)
        {
            CustomData = doc;
            // Current is taken from IsActive here and later decides whether the active mask is
            // drawn over the thumbnail.
            Active = doc.IsActive;
            Current = doc.IsActive;

            SubscribeAcadEvents();
        }

        private void SubscribeAcadEvents()
        {
            if (!(CustomData is Autodesk.AutoCAD.ApplicationServices.Document))
                return;

            Autodesk.AutoCAD.ApplicationServices.Document d = (CustomData as Autodesk.AutoCAD.ApplicationServices.Document);
            Database db = null;
            try
            {
                db = d.Database;
            }
            catch (System.NullReferenceException)
            {
                // the document may be under destruction, so its database is not available
                db = null;
            }
            if (db == null)
            {
                return;
            }
            // The listener is only created once a database was obtained, so mEventsListener stays
            // null for a document whose database was unavailable.
            db.SaveComplete += new DatabaseIOEventHandler(Database_SaveComplete);
            
            mEventsListener = new QuickViewLayoutEventsListener(db);
        }

        /// <summary>
        /// Must run before an entry is discarded, as ClearDocumentDataList and RemoveDocument do;
        /// the listener is unsubscribed first, even when the database can no longer be read.
        /// </summary>
        public void UnsubscribeAcadEvents()
        {
            if (mEventsListener != null)
            {
                mEventsListener.UnsubscribeLayoutEvents();
            }

            if (!(CustomData is Autodesk.AutoCAD.ApplicationServices.Document))
                return;

            Autodesk.AutoCAD.ApplicationServices.Document d = (CustomData as Autodesk.AutoCAD.ApplicationServices.Document);
            Database db = null;
            try
            {
                db = d.Database;
            }
            catch (System.NullReferenceException)
            {
                // the document may be under destruction, so its database is not available
                db = null;
            }
            if (db == null)
            {
                return;
            }

            // Removing a new delegate instance works because delegates compare equal by target and
            // method, so this detaches the handler added in SubscribeAcadEvents.
            db.SaveComplete -= new DatabaseIOEventHandler(Database_SaveComplete);
        }

        /// <summary>
        /// Rebuilds Image from the database thumbnail, falling back to the default X symbol with a
        /// tooltip and overlaying the active mask when Current; Freeze makes the bitmap read-only
        /// so WPF can share it. An AutoCAD runtime exception leaves Image null. It then clears the
        /// pending flag and resets the listener, so later state only reflects changes made after
        /// this refresh.
        /// </summary>
        public void RefreshImage()
        {
            Autodesk.AutoCAD.ApplicationServices.Document doc = (Autodesk.AutoCAD.ApplicationServices.Document)CustomData;
            try
            {
                System.Drawing.Bitmap image = doc.Database.ThumbnailBitmap;
                if (image == null)
                {
                    image = QuickViewManagerUtility.GetDefaultImageBitmap(DefaultImageType.eXSymbol);
                    ImageToolTip = ResxResource.GetString("TT_NoThumbnail") + "\n" + ResxResource.GetString("TT_UpdateThumbs");
                }
                if (Current)
                {
                    image = QuickViewManagerUtility.AddActiveMaskImage(image);
                }
                if (image != null)
                {
                    Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap(image);
                }
                Image.Freeze();
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                Image = null;
            }

            // In the block editor mUpdateData stays true, so RefreshLayoutData keeps refreshing
            // this image.
            if (!Autodesk.AutoCAD.Internal.Utils.IsDocumentInBlockEditor(doc))
            {
                mUpdateData = false;
            }
            if (mEventsListener != null)
            {
                mEventsListener.ResetState();
            }
        }

        /// <summary>
        /// Re-derives ImageName from the name the document has after the save, then asks the
        /// manager to refresh layout data.
        /// </summary>
        private void Database_SaveComplete(object sender, DatabaseIOEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Document d = (CustomData as Autodesk.AutoCAD.ApplicationServices.Document);
            ImageName = QuickViewManagerUtility.GetFileNameWithoutExtension(d.Name);
            DocumentsQuickViewManager.GetInstance().UpdateLayoutData = true;
        }

    }

    /// <summary>
    /// Supplies list box data for the document quick view: level 0 is the list of named documents,
    /// level 1 the layouts of one chosen document, cached in mLayoutDataList and refreshed from
    /// idle-time flags.
    /// </summary>
    internal class DocumentsQuickViewDataManager : QuickViewDataManager
    {
        private QuickViewDocumentData mCurrentDocData = null; // the data the layout data list belongs to
        private System.Collections.Generic.List<QuickViewData> mLayoutDataList = null;
        /// <summary>
        /// Level-0 entries in list order; the level-1 request's iPrevLevelItem indexes into this
        /// list.
        /// </summary>
        private System.Collections.Generic.List<QuickViewData> mDocumentDataList = null;

        public List<QuickViewData> LayoutDataList { get { return mLayoutDataList; } }

        private DocumentsQuickViewManager mDocumentsQuickViewManager;

        /// <summary>
        /// Used as a one-shot: each fresh level-1 build restarts it, and its first tick, 100 ms
        /// later, stops it.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer mDataUpdateTimer = new System.Windows.Threading.DispatcherTimer();
        private bool mUpdateRequestByTimer = false;
        public DocumentsQuickViewDataManager(DocumentsQuickViewManager documentsQuickViewManager)
        {
            mDocumentsQuickViewManager = documentsQuickViewManager;
            mDataUpdateTimer.Tick += new EventHandler(DataUpdateTimer_Tick);
            mDataUpdateTimer.Interval = System.TimeSpan.FromMilliseconds(100.0);
        }

        /// <summary>
        /// Sets mUpdateRequestByTimer only when the tick raised UpdateLayoutData itself, so
        /// RefreshLayoutData takes its timer branch only for this request; an already pending
        /// request goes through the full refresh path.
        /// </summary>
        private void DataUpdateTimer_Tick(object sender, EventArgs e)
        {
            // data update timer only refresh layout data
            if (!mDocumentsQuickViewManager.UpdateLayoutData)
            {
                mDocumentsQuickViewManager.UpdateLayoutData = true;
                mUpdateRequestByTimer = true;
            }
            mDataUpdateTimer.Stop();
        }

        internal static uint kDefaultPreviewSize = 256;
        /// <summary>
        /// Frees a Win32 icon handle; AddQVDataForDocImages calls it on the frame icon's handle
        /// after converting the icon.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool DestroyIcon(System.IntPtr handle);

        /// <summary>
        /// Every document entry unsubscribes before the list is emptied, otherwise database events
        /// would stay attached to the discarded entries.
        /// </summary>
        private void ClearDocumentDataList()
        {
            // must unsubscribe the event handlers
            System.Collections.Generic.IEnumerator<QuickViewData> iter = mDocumentDataList.GetEnumerator();
            while (iter.MoveNext())
            {
                if (iter.Current is QuickViewDocumentData)
                {
                    (iter.Current as QuickViewDocumentData).UnsubscribeAcadEvents();
                }
            }
            mDocumentDataList.Clear();
        }
        /// <summary>
        /// Clearing mCurrentDocData forces the next level-1 request to rebuild instead of returning
        /// the cached layout list.
        /// </summary>
        public override void FreeData()
        {
            base.FreeData();
            mCurrentDocData = null;
            if (mLayoutDataList != null)
            {
                mLayoutDataList.Clear();
            }
            if (mDocumentDataList != null)
            {
                ClearDocumentDataList();
            }
        }

        /// <summary>
        /// Level 0 rebuilds the document list on every call; level 1 returns the cached layout list
        /// when nothing changed, otherwise builds a new one, and returns null when the chosen entry
        /// cannot be found.
        /// </summary>
        public override List<QuickViewData> GetListBoxData(int iLevel, int iPrevLevelItem)
        {
            System.Collections.Generic.List<QuickViewData> qvDataList = new System.Collections.Generic.List<QuickViewData>();
            DocumentCollection dc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager;

            if (iLevel == 0)
            {
                
                // Documents with a null or empty name are skipped without using an index, so n
                // equals each entry's position in qvDataList.
                int n = 0;
                    foreach (Autodesk.AutoCAD.ApplicationServices.Document d in dc)
                    {
                        if (d.Name == "" || d.Name == null)
                            continue;
                        AddQVDataForDocImages(d, qvDataList, iLevel, n++);
                    }
                // Old entries are unsubscribed only after the new ones exist, since each new entry
                // subscribes in its constructor.
                if (mDocumentDataList != null)
                {
                    ClearDocumentDataList();
                }
                mDocumentDataList = qvDataList;

                if (!mDocumentsQuickViewManager.UpdateData)
                {
                    mDocumentsQuickViewManager.UpdateData = true;
                }
            }
            else if (iLevel == 1) // layout images, all documents included
            {
                // The bound uses the full document count; if iPrevLevelItem still runs past
                // mDocumentDataList, MoveNext returns false and reading Current throws
                // InvalidOperationException, which the catch turns into null.
                if (dc.Count <= iPrevLevelItem)
                {
                    return null;
                }

                QuickViewDocumentData qvDocData = null; // get up-level data object
                try
                {
                    // data is being updated by LayoutModified events, below judge is for checking the necessity of updating data
                    System.Collections.IEnumerator ier = (mDocumentDataList as List<QuickViewData>).GetEnumerator();
                    // Advances iPrevLevelItem + 1 times so Current is element iPrevLevelItem; for
                    // 2 that is three MoveNext calls and the third entry.
                    for (int i = 0; i <= iPrevLevelItem; i++)
                    {
                        ier.MoveNext();
                    }
                    if (ier.Current is QuickViewDocumentData)
                    {
                        qvDocData = (ier.Current as QuickViewDocumentData);
                    }
                    if (qvDocData == null)
                    {
                        throw new System.InvalidOperationException();
                    }
                    // The cache is reused only for the same document, with its image already
                    // refreshed and no layout change reported by its listener.
                    if ((mCurrentDocData != null)
                        && (qvDocData == mCurrentDocData)
                        && !mCurrentDocData.UpdateData
                        && !mCurrentDocData.DocumentModified)
                    {
                        // use the old data
                        return mLayoutDataList;
                    }

                    // Stop then Start restarts the full 100 ms interval on every rebuild.
                    mDataUpdateTimer.Stop();
                    mDataUpdateTimer.Start();

                    mCurrentDocData = qvDocData;
                    Autodesk.AutoCAD.ApplicationServices.Document doc = mCurrentDocData.CustomData as Autodesk.AutoCAD.ApplicationServices.Document;

                    // GettingListBoxData is held true only while layouts are read, and the catch
                    // clears it too so a failed read does not leave it set.
                    mDocumentsQuickViewManager.GettingListBoxData = true;
                    QuickViewManagerUtility.AddQVDataForLayoutImages(qvDataList, doc, iLevel);
                    mDocumentsQuickViewManager.GettingListBoxData = false;
                }
                catch (System.InvalidOperationException)
                {
                    mDocumentsQuickViewManager.GettingListBoxData = false;
                    return null; // not ready
                }

                mLayoutDataList = qvDataList;
                return qvDataList;
            }
            return qvDataList;
        }

        /// <summary>
        /// Maps the chosen document's listener state to manager flags: an object change asks for a
        /// layout refresh, a count change asks for full data and margin updates. The state is not
        /// reset here, so the flags are raised again on each idle until RefreshImage resets it.
        /// </summary>
        public override void OnIdle()
        {
            base.OnIdle();
            // use the state to notify the mgr
            if (mCurrentDocData == null)
            {
                return;
            }
            switch (mCurrentDocData.UpdateState)
            {
                case QuickViewLayoutUpdateState.eLayoutModified:
                    mDocumentsQuickViewManager.UpdateLayoutData = true;
                    break;
                case QuickViewLayoutUpdateState.eLayoutDictionaryModified:
                    mDocumentsQuickViewManager.UpdateData = true;
                    mDocumentsQuickViewManager.UpdateMargin = true;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Returns false without work when nothing is cached or the editor is not quiescent, true
        /// once a refresh ran; the timer request, the block editor and the full refresh are tried
        /// in that order.
        /// </summary>
        public bool RefreshLayoutData()
        {
            // QVMgr call this function only when UpdateLayoutData is true
            if (mCurrentDocData == null || mLayoutDataList == null)
            {
                return false; // do not updating layout data
            }

            Autodesk.AutoCAD.ApplicationServices.Document doc = mCurrentDocData.CustomData as Autodesk.AutoCAD.ApplicationServices.Document;
            if (doc == null || doc.Editor == null || !doc.Editor.IsQuiescent)
            {
                return false;
            }
            // get the data flags from mCurrentDocData, not from the layout data
            if (mUpdateRequestByTimer)
            {
                // The timer path refreshes the document image only when it is still pending and no
                // layout change is reported, updates layout images without the modified flag, and
                // clears the timer request.
                if(mCurrentDocData.UpdateData && !mCurrentDocData.DocumentModified)
                {
                    mCurrentDocData.RefreshImage();
                }
                QuickViewManagerUtility.UpdateQVDataForLayoutImages(mLayoutDataList, doc, false);
                mUpdateRequestByTimer = false;
                return true;
            }
            // for block editor
            if (Autodesk.AutoCAD.Internal.Utils.IsDocumentInBlockEditor(doc))
            {
                mCurrentDocData.RefreshImage();
                return true;
            }

            mDocumentsQuickViewManager.GettingListBoxData = true;
            
            // update the other document data
            foreach (QuickViewData data in mDocumentDataList)
            {
                if (data is QuickViewDocumentData)
                {
                    QuickViewDocumentData docData = data as QuickViewDocumentData;
                    if (docData != mCurrentDocData)
                    {
                        if (docData.DocumentModified || docData.UpdateData) // save/close as/close
                        {
                            docData.RefreshImage();
                        }
                    }
                }
            }
            // update the current document data and its layout data
            if (mCurrentDocData != null)
            {
                // Captured before any refresh because RefreshImage clears UpdateData and resets
                // the listener; when layouts changed, the layout images get DocumentModified as
                // true first, and only then does RefreshImage reset the state.
                bool bActiveDocUpdateData = mCurrentDocData.UpdateData && !mCurrentDocData.DocumentModified;
                if (bActiveDocUpdateData)
                {
                    mCurrentDocData.RefreshImage();
                }
                QuickViewManagerUtility.UpdateQVDataForLayoutImages(mLayoutDataList, doc, mCurrentDocData.DocumentModified); // layout modified
                if (!bActiveDocUpdateData) // when update data due to layout modified
                {
                    mCurrentDocData.RefreshImage();
                }
            }

            mDocumentsQuickViewManager.GettingListBoxData = false;
            return true;
        }
        /// <summary>
        /// Looks an entry up by file name without extension, the same key AddQVDataForDocImages
        /// gives ImageName; removing the chosen document also drops the cached layouts. Returns
        /// false when there is no list, otherwise the result of List.Remove.
        /// </summary>
        public bool RemoveDocument(string docName)
        {
            
                if (mDocumentDataList == null)
                {
                    return false;
                }

                string fileName = QuickViewManagerUtility.GetFileNameWithoutExtension(docName);
                QuickViewData theData = QuickViewManagerUtility.FindQuickViewData(mDocumentDataList, fileName);
                if (theData == mCurrentDocData)
                {
                    mCurrentDocData = null;
                    if (mLayoutDataList != null)
                    {
                        mLayoutDataList.Clear();
                    }
                }
                if (theData is QuickViewDocumentData)
                {
                    (theData as QuickViewDocumentData).UnsubscribeAcadEvents();
                }
                return mDocumentDataList.Remove(theData);
            
        }

        public Autodesk.AutoCAD.ApplicationServices.Document GetCurrentDocument()
        {
            // Requires a chosen document: with mCurrentDocData null this throws
            // NullReferenceException.
            return (Autodesk.AutoCAD.ApplicationServices.Document)mCurrentDocData.CustomData;
        }
        /// <summary>
        /// Builds one level-0 entry with thumbnail, save and close button images, tooltips and the
        /// frame icon; an AutoCAD exception while reading the thumbnail leaves Image unset rather
        /// than failing the entry.
        /// </summary>
        private void AddQVDataForDocImages(
            Autodesk.AutoCAD.ApplicationServices.Document doc,
            System.Collections.Generic.List<QuickViewData> qvDataList,
            int iLevel, int index
                                            )
        {
            QuickViewData qvData = new QuickViewDocumentData(doc, iLevel, index);
            qvData.ImageName = QuickViewManagerUtility.GetFileNameWithoutExtension(doc.Name);
            
                
                System.Drawing.Bitmap image;
                try
                {
                    image = doc.Database.ThumbnailBitmap;
                    if (image == null)
                    {
                        image = QuickViewManagerUtility.GetDefaultImageBitmap(DefaultImageType.eXSymbol);
                        qvData.ImageToolTip = ResxResource.GetString("TT_NoThumbnail") + "\n" + ResxResource.GetString("TT_UpdateThumbs");
                    }
                    if (qvData.Current)
                    {
                        image = QuickViewManagerUtility.AddActiveMaskImage(image);
                    }
                    if (image != null)
                    {
                        qvData.Image = QuickViewManagerUtility.CreateBitmapSourceFromBitmap(image);
                    }
                    if (qvData.Image != null)
                    {
                        qvData.Image.Freeze();
                    }
                }
                catch (Autodesk.AutoCAD.Runtime.Exception)
                {
                }
                

                qvData.HasChild = true;
                qvData.IsImageNameEditable = false;
                qvData.CustomData = doc;

                BitmapImage bimg = new BitmapImage();
                bimg.BeginInit();
                bimg.UriSource = new Uri("/AcWindows;component/Resources/Images/DrawingSave.ico", UriKind.Relative);
                bimg.EndInit();

                qvData.LeftButtonImage = bimg;

                bimg = new BitmapImage();
                bimg.BeginInit();
                bimg.UriSource = new Uri("/AcWindows;component/Resources/Images/DrawingClose.ico", UriKind.Relative);
                bimg.EndInit();
                qvData.RightButtonImage = bimg;

                qvData.LeftButtonToolTip = ResxResource.GetString("TT_QVD_TN_SAVE");
                qvData.RightButtonToolTip = ResxResource.GetString("TT_QVD_TN_CLOSE");

                // show icon
                Icon icon = Autodesk.AutoCAD.Internal.Utils.GetDwgFrameIcon(doc);
                System.IntPtr icon_h = icon.Handle;
                System.Drawing.Bitmap bitmap = icon.ToBitmap();
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                bitmap.Dispose();

                bimg = new BitmapImage();
                bimg.BeginInit();
                ms.Seek(0, System.IO.SeekOrigin.Begin);
                bimg.StreamSource = ms;
                bimg.EndInit();
                qvData.FileTypeIcon = bimg;

                qvDataList.Add(qvData);
                // The handle was read before ToBitmap and is freed only after the icon is no
                // longer used, followed by disposing the Icon.
                DestroyIcon(icon_h);
                icon.Dispose();

        }

    }

    /// <summary>
    /// Popup window sized to the control height for the given level plus a border on each side,
    /// placed at the bottom left of the main window.
    /// </summary>
    internal class QuickViewFrame : System.Windows.Window
    {
        [DllImport("user32.dll")]
        private static extern int GetSystemMetrics(int smIndex);
        private double mWindowBorderThickness;
        private QuickViewFrame() { }
        public QuickViewFrame(int nLevel)
        {
            // The value from GetSystemMetrics is used as the border thickness, counted twice in
            // Height and once in the Top offset.
            mWindowBorderThickness = GetSystemMetrics(33);
            this.Height = QuickViewControl.GetQuickViewControlMaximumHeight(nLevel) + 2 * mWindowBorderThickness;
            UpdateQuickViewPlacement(this.Height, true, true);
        }

        /// <summary>
        /// bLeft sets Left to the smallest working-area Left across screens, never above 0: screens
        /// starting at -1920 and 0 give -1920, a single screen gives 0.
        /// </summary>
        public void UpdateQuickViewPlacement(double qvCtrlHeight, bool bTop, bool bLeft)
        {
            Autodesk.AutoCAD.Windows.Window mainWindow = Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow;
            Autodesk.AutoCAD.Windows.StatusBar statusBar = Autodesk.AutoCAD.ApplicationServices.Application.StatusBar;

            if (bLeft)
            {
                int iLeft = 0;
                var screens = System.Windows.Forms.Screen.AllScreens;
                if (screens.Length > 1)
                {

                    for (int i = 0; i < screens.Length; i++)
                    {
                        if (iLeft > screens[i].WorkingArea.Left)
                        {
                            iLeft = screens[i].WorkingArea.Left;
                        }
                    }
                }

                this.Left = iLeft;
            }
   

            if (bTop)
            {
                // Top is the main window's bottom edge minus the control height, the status bar
                // height (0 when STATUSBAR is 0), 8 and one border: Y 0, height 1000, control 300,
                // bar 30, border 4 gives 1000 - 342 = 658.
                double statusBarHeight = statusBar.Window.DeviceIndependentSize.Height;
                int showValue = System.Convert.ToInt16(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("STATUSBAR"));

                if (showValue == 0)
                {
                    statusBarHeight = 0;
                }

                this.Top = mainWindow.DeviceIndependentLocation.Y
                            + mainWindow.DeviceIndependentSize.Height
                            - (qvCtrlHeight + statusBarHeight + 8 + mWindowBorderThickness);
                
            }
        }
    }

}
