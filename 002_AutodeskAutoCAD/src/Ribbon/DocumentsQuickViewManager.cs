/*
 * Runs the documents quick view popup: one shared manager puts a QuickViewDocumentsControl into
 * the inherited frame and turns the control's menu commands and icon or thumbnail clicks into
 * document and layout actions. Document created, activated and destroyed events, plus a layout
 * events listener on the active drawing's database, set the inherited mUpdateData and
 * mUpdateMargin flags, which the idle handler passes on to the base class. Layout data is
 * refreshed on its own path whenever the control moves to a deeper level. Each command or task
 * first disables the frame, and in this code only thumbnail clicks enable it again. Closing the
 * frame saves the preview size, removes the extra handlers and clears the shared instance, so the
 * next GetInstance builds a new manager with new subscriptions.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.ComponentModel;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    class DocumentsQuickViewManager : QuickViewManager
    {
        /// <summary>
        /// Shared instance handed out by GetInstance; QuickViewFrame_Closed sets it back to null,
        /// so a closed popup is never reused.
        /// </summary>
        private static DocumentsQuickViewManager mSelf = null;

        private bool mGettingListBoxData = false;
        public bool GettingListBoxData
        {
            get 
            {
                return mGettingListBoxData;
            }
            set 
            {
                mGettingListBoxData = value;
            }
        }

        /// <summary>
        /// Set when the control drills to a deeper level; the idle handler clears it only after
        /// RefreshLayoutData returns true, so a refresh that returns false is tried again on a
        /// later idle.
        /// </summary>
        private bool mUpdateLayoutData = false;
        public bool UpdateLayoutData
        {
            get
            {
                return mUpdateLayoutData;
            }
            set
            {
                mUpdateLayoutData = value;
            }
        }

        /// <summary>
        /// Tracks layout changes in one database only; it is replaced whenever a document is
        /// activated and stays null when there is no active document to attach to.
        /// </summary>
        private QuickViewLayoutEventsListener mEventsListener = null;
        
        /// <summary>
        /// The first call runs the private constructor, which creates the data manager and
        /// subscribes to document events.
        /// </summary>
        public static DocumentsQuickViewManager GetInstance()
        {
            if (mSelf == null)
            {
                mSelf = new DocumentsQuickViewManager();
            }

            return mSelf;
        }

        public override void InvokeQVCtrl()
        {
            base.InvokeQVCtrl();

            // The control is built only when the base call has left a frame to host it.
            if (mQVFrame != null)
            {
                // The stored preview size becomes the control's starting scroll value;
                // QuickViewFrame_Closed writes the control's nMouseWheel back into the same system
                // variable.
                int scrollVal = (Int16)AcadApp.GetSystemVariable("QVDRAWINGPREVIEWSIZE");
                // The control pulls its rows through the data manager's GetListBoxData and sends
                // context menu commands back to PerformQVCommand.
                QuickViewDocumentsControl ctrl = new QuickViewDocumentsControl(mQVDataMgr.GetListBoxData, new QuickViewDocumentsControl.PerformQVCommand(this.PerformQVCommand), scrollVal);
                ctrl.PerformTask += new QuickViewControl.PerformTaskEventHandler(QuickViewDocumentsControl_PerformTask);
                ctrl.DisplayChanged += new QuickViewControl.DisplayChangedEventHandler(QuickViewDocumentsControl_DisplayChanged);
                mQVFrame.Content = ctrl;
                mQVFrame.Title = ResxResource.GetString("QV_DocumentsTitle");
                mQVFrame.Show();
                // Runs after Content is assigned because UpdatePopupStyle reads the control from
                // mQVFrame.Content.
                UpdatePopupStyle();

                // The opened state is logged as PINNED or UNPINNED, taken from the pin state just
                // applied.
                string sqlog = "";
                if (ctrl.IsPinned)
                    sqlog = "PINNED";
                else
                    sqlog = "UNPINNED";

                QuickViewManagerUtility.CIPQVLayoutOpenedStateLog(sqlog);
            }
        }

        /// <summary>
        /// Only a move to a deeper level asks for a layout refresh: going from level 0 to level 1
        /// sets the flag, going from 1 back to 0 does not.
        /// </summary>
        private void QuickViewDocumentsControl_DisplayChanged(object sender, QuickViewControl.DisplayChangedEventArgs e)
        {
            if (e.CurrentLevel > e.PreviousLevel)
            {
                UpdateLayoutData = true;
            }
        }

        /// <summary>
        /// Ignored while the control reports it is busy. iLevelItem picks the document for the
        /// single file commands; the window arrangement, close all and save all commands do not use
        /// it.
        /// </summary>
        public void PerformQVCommand(QuickViewDocumentsControl.QVCommand command, int iLevel, int iLevelItem)
        { 
            QuickViewControl ctrl = (QuickViewControl)mQVFrame.Content;

            if (ctrl != null && !ctrl.Idle)
            {
                return;
            }

            // The frame is disabled before any command runs, and none of the cases below enable it
            // again.
            EnableQVFrame(false);

            switch (command)
            {
                # region QVCommand_Documents
                case QuickViewDocumentsControl.QVCommand.WindowsArrangeIcons:
                    {
                        AcadApp.DocumentWindowCollection.ArrangeIcons();
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.WindowsTileVertically:
                    {
                        AcadApp.DocumentWindowCollection.TileVertically();
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.WindowsTileHorizontally:
                    {
                        AcadApp.DocumentWindowCollection.TileHorizontally();
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.WindowsCascade:
                    {
                        AcadApp.DocumentWindowCollection.Cascade();
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.CopyFileAsALink:
                    {
                        QuickViewManagerUtility.CopyFileAsALink(iLevelItem);
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.CloseAll:
                    {
                        QuickViewManagerUtility.CloseAllDocuments();
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.CloseOtherFiles:
                    {
                        QuickViewManagerUtility.CloseOtherFiles(iLevelItem);
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.SaveAll:
                    {
                        QuickViewManagerUtility.SaveAllDocuments();
                    }
                    break;
                case QuickViewDocumentsControl.QVCommand.CloseFile:
                    {
                        QuickViewManagerUtility.CloseDocument(iLevelItem);
                    }
                    break;
                #endregion
            }
        }

        /// <summary>
        /// Level 0 events go to DocumentTask and level 1 events go to LayoutTask, after the same
        /// busy check and frame disabling as PerformQVCommand.
        /// </summary>
        private void QuickViewDocumentsControl_PerformTask(object sender, QuickViewControl.PerformTaskEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            QuickViewControl ctrl = (QuickViewControl)mQVFrame.Content;

            if (ctrl != null && !ctrl.Idle)
            {
                return;
            }

            EnableQVFrame(false);

            switch (e.Level)
            {
                case 0:
                    {
                        DocumentTask(e);
                    }
                    break;
                case 1:
                    {
                        LayoutTask(e);
                    }
                    break;
            }
        }

        /// <summary>
        /// A QVDRAWINGPIN value of 1 means pinned and any other value means unpinned; the result
        /// goes to both the control and the pin button.
        /// </summary>
        private void UpdatePopupStyle()
        {
            QuickViewControl ctrl = (QuickViewControl)mQVFrame.Content;

            if (ctrl == null)
            {
                return;
            }

            bool bIsPinned = ((Int16)AcadApp.GetSystemVariable("QVDRAWINGPIN") == 1);
            ctrl.IsPinned = bIsPinned;
            UpdateQVPinButtonState(bIsPinned);
        }

        /// <summary>
        /// The base close on mouse leave is skipped while the control reports InvokedExternalUI, so
        /// the popup stays open while that UI is showing.
        /// </summary>
        protected override void QuickViewFrame_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mQVFrame != null && (QuickViewDocumentsControl)mQVFrame.Content != null && !((QuickViewDocumentsControl)mQVFrame.Content).InvokedExternalUI)
            {
                base.QuickViewFrame_MouseLeave(sender, e);
            }
        }

        /// <summary>
        /// Empty override: the base class's closing logic is not run from here.
        /// </summary>
        protected override void QuickViewFrame_Closing(object sender, CancelEventArgs e)
        {
        }

        /// <summary>
        /// An AutoCAD exception from writing the preview size is swallowed so that the base close,
        /// handler removal and reset of the shared instance still happen, in that order.
        /// </summary>
        protected override void QuickViewFrame_Closed(object sender, EventArgs e)
        {
            try
            {
                if (mQVFrame != null)
                {
                    QuickViewControl ctrl = (QuickViewControl)mQVFrame.Content;

                    if (ctrl != null)
                    {
                        AcadApp.SetSystemVariable("QVDRAWINGPREVIEWSIZE", ctrl.nMouseWheel);
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                //do not process
            }

            base.QuickViewFrame_Closed(sender, e);
            RemoveAdditionalAcadEventHandlers();
            mSelf = null;
        }        

        /// <summary>
        /// When *SDI reads 1 the popup is closed and the pin check is skipped.
        /// </summary>
        protected override void AcadApplication_SystemVariableChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
        {
            base.AcadApplication_SystemVariableChanged(sender, e);

            Int16 val = (Int16)AcadApp.GetSystemVariable("*SDI");

            if (val == 1)
            {
                this.CloseQVCtrl();
                return;
            }

            // Pin state is pushed to the control only when the QVDRAWINGPIN change differs from
            // what the control shows; on unpinning, focus goes to the mWih window handle.
            if (e.Changed && string.CompareOrdinal(e.Name, "QVDRAWINGPIN") == 0 && mQVFrame != null && (QuickViewDocumentsControl)mQVFrame.Content != null)
            {
                QuickViewDocumentsControl qvCtrl = (QuickViewDocumentsControl)mQVFrame.Content;
                bool bIsPinned = ((Int16)AcadApp.GetSystemVariable("QVDRAWINGPIN") == 1);
                if (bIsPinned != qvCtrl.IsPinned)
                {
                    qvCtrl.IsPinned = bIsPinned;
                    UpdateQVPinButtonState(bIsPinned);
                    if (!bIsPinned && mWih != null)
                    {
                        QuickViewManager.SetFocus(mWih.Handle);
                    }
                }                
            }
        }

        /// <summary>
        /// While the control is animating, the whole idle pass is skipped, including the base
        /// handler and the listener reset, so the listener's pending state waits for a later idle.
        /// </summary>
        protected override void AcadApplication_Idle(object sender, EventArgs e)
        {
            if (mQVFrame != null && ((QuickViewControl)mQVFrame.Content).AnimationON)
            {
                return;
            }

            // A layout change marks the data for update; a layout dictionary change also marks the
            // margin. With no listener the state counts as unmodified.
            switch(mEventsListener != null ? mEventsListener.State : QuickViewLayoutUpdateState.eNotModified)
            {
                case QuickViewLayoutUpdateState.eLayoutModified:
                {
                    mUpdateData = true;
                }
                break;
                case QuickViewLayoutUpdateState.eLayoutDictionaryModified:
                {
                    mUpdateData = true;
                    mUpdateMargin = true;
                }
                break;
            }

            // The flags are set before the base handler runs, so it sees them in this same idle
            // pass.
            base.AcadApplication_Idle(sender, e);

            if (mUpdateLayoutData && mQVDataMgr != null && ((DocumentsQuickViewDataManager)mQVDataMgr).RefreshLayoutData())
            {
                mUpdateLayoutData = false;
            }

            // The listener is reset only after its state has been read, so each change is acted on
            // once.
            if (mEventsListener != null)
            {
                mEventsListener.ResetState();
            }
        }

        /// <summary>
        /// The destroyed document is removed from the data manager by file name before the base
        /// handler runs, and then both data and margin are marked for update.
        /// </summary>
        protected override void DocCollection_DocumentDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentDestroyedEventArgs e)
        {
            if (mQVDataMgr != null)
            {
                ((DocumentsQuickViewDataManager)mQVDataMgr).RemoveDocument(e.FileName);
            }

            base.DocCollection_DocumentDestroyed(sender, e);
            mUpdateData = true;
            mUpdateMargin = true;
        }

        # region Constructor
        /// <summary>
        /// Private so that instances come only from GetInstance; the data manager receives this
        /// manager as its owner.
        /// </summary>
        private DocumentsQuickViewManager() : base(QuickViewManagerType.QMT_DOCUMENTS)
        {
            mQVDataMgr = new DocumentsQuickViewDataManager(this);
            AddAdditionalAcadEventHandlers();
        }
        # endregion

        # region AcadDatabaseEvents
        /// <summary>
        /// DocumentDestroyed is not subscribed here; the override below handles it. A
        /// NullReferenceException while reading the active document's database leaves the listener
        /// null.
        /// </summary>
        private void AddAdditionalAcadEventHandlers()
        {
            Autodesk.AutoCAD.ApplicationServices.DocumentCollection pDocCollection = AcadApp.DocumentManager;
            pDocCollection.DocumentCreated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocCollection_DocumentCreated);
            pDocCollection.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocCollection_DocumentActivated);

            Autodesk.AutoCAD.DatabaseServices.Database acadDb = null;
            try
            {
                acadDb = pDocCollection.MdiActiveDocument.Database;
            }
            catch (System.NullReferenceException)
            {
                acadDb = null;
            }

            if (acadDb != null)
            {
                mEventsListener = new QuickViewLayoutEventsListener(acadDb);
            }
        }

        /// <summary>
        /// Removing a new delegate instance works because delegates compare equal by target and
        /// method.
        /// </summary>
        private void RemoveAdditionalAcadEventHandlers()
        {
            Autodesk.AutoCAD.ApplicationServices.DocumentCollection pDocCollection = AcadApp.DocumentManager;
            pDocCollection.DocumentCreated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocCollection_DocumentCreated);
            pDocCollection.DocumentActivated -= new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocCollection_DocumentActivated);

            if (mEventsListener != null)
            {
                mEventsListener.UnsubscribeLayoutEvents();
            }
        }

        /// <summary>
        /// The old listener is unsubscribed before a new one is attached to the activated
        /// document's database, so edits in the previous drawing stop setting update flags.
        /// </summary>
        void DocCollection_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {            
            mUpdateData = true;

            if (mEventsListener != null)
            {
                mEventsListener.UnsubscribeLayoutEvents();
                mEventsListener = null;
            }

            Autodesk.AutoCAD.ApplicationServices.Document acadDoc = e.Document;

            Autodesk.AutoCAD.DatabaseServices.Database acadDb = null;
            try
            {
                acadDb = acadDoc.Database;
            }
            catch (System.NullReferenceException)
            {
                acadDb = null;
            }

            if (acadDb != null)
            {
                mEventsListener = new QuickViewLayoutEventsListener(acadDb);
            }
        }

        void DocCollection_DocumentCreated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            mUpdateData = true;
            mUpdateMargin = true;
        }
        # endregion

        # region Tasks
        /// <summary>
        /// e.Index is the document row: the left icon saves it, the right icon closes it, and the
        /// thumbnail activates it and enables the frame again; save and close leave the frame
        /// disabled.
        /// </summary>
        private void DocumentTask(QuickViewControl.PerformTaskEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            switch (e.TaskSource)
            {
                case QuickViewControl.TaskSource.LeftIcon:
                    {
                        QuickViewManagerUtility.SaveDocument(e.Index);
                    }
                    break;
                case QuickViewControl.TaskSource.RightIcon:
                    {
                        QuickViewManagerUtility.CloseDocument(e.Index);
                    }
                    break;
                case QuickViewControl.TaskSource.Thumbnail:
                    {
                        QuickViewManagerUtility.ActivateDocument(e.Index);
                        EnableQVFrame(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// e.Index points into LayoutDataList. The left icon activates that layout before plotting,
        /// so the plot runs on it; the right icon publishes without activating anything.
        /// </summary>
        private void LayoutTask(QuickViewControl.PerformTaskEventArgs e)
        {
            //Check if data manager object and tooltip info are available, else return
            if (mQVDataMgr == null || e == null)
            {
                return;
            }

            //get layout QuickViewData list
            List<QuickViewData> layoutData = ((DocumentsQuickViewDataManager)mQVDataMgr).LayoutDataList;

            switch (e.TaskSource)
            {
                case QuickViewControl.TaskSource.LeftIcon:
                    {                        
                        QuickViewManagerUtility.ActivateLayout(layoutData, e.Index);
                        QuickViewManagerUtility.Plot();                        
                    }
                    break;
                case QuickViewControl.TaskSource.RightIcon:
                    {                        
                        QuickViewManagerUtility.Publish();                        
                    }
                    break;
                case QuickViewControl.TaskSource.Thumbnail:
                    {
                        QuickViewManagerUtility.ActivateLayout(layoutData, e.Index);
                        EnableQVFrame(true);
                    }
                    break;
                // Rename
                case QuickViewControl.TaskSource.TextLabel:
                    {
                        // A rename runs only when the event carries RenameTaskEventArgs with old
                        // and new names, and the mWih window handle is passed to RenameLayout.
                        QuickViewControl.RenameTaskEventArgs args = null;
                        
                        if (e is QuickViewControl.RenameTaskEventArgs)
                        {
                            args = e as QuickViewControl.RenameTaskEventArgs;
                            
                            QuickViewControl ctrl = (QuickViewControl)mQVFrame.Content;

                            if (ctrl != null)
                            {
                                QuickViewManagerUtility.RenameLayout(mWih.Handle, layoutData, args.Index, args.OldName, args.NewName);
                            }
                        }                        
                    }
                    break;
            }
        }  
        # endregion
    }
}
