/*
 * A single lazily created manager drives the layouts popup. Its constructor builds a layouts data
 * manager and hooks document activation, plus a layout events listener on the active database.
 * InvokeQVCtrl builds the control with the stored preview size, wires up its task event and shows
 * the frame. User actions go from QuickViewLayoutsControl_PerformTask to LayoutTask, which
 * activates, plots, publishes or renames a layout by index into the data manager's layout list. On
 * idle, the listener's recorded state sets refresh flags, the layout data is refreshed and the
 * listener is reset. Closing stores the preview size, unhooks the handlers and clears the
 * instance.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class LayoutsQuickViewManager : QuickViewManager
    {
        /// <summary>
        /// The one live manager; QuickViewFrame_Closed sets it back to null, so the next
        /// GetInstance builds a new manager with freshly added event handlers.
        /// </summary>
        private static LayoutsQuickViewManager mSelf = null;
        private bool mGettingListBoxData = false;
        /// <summary>
        /// Set on idle when the listener reports a layout modification; cleared only after
        /// RefreshLayoutData has run.
        /// </summary>
        private bool mUpdateLayout = false;
        /// <summary>
        /// Bound to one database; replaced on every document activation and stays null when no
        /// document was active at creation.
        /// </summary>
        private QuickViewLayoutEventsListener mEventsListener = null;

        /// <summary>
        /// Starts true so the first idle after creation does a full regeneration;
        /// DocCollection_DocumentActivated sets it again, and RefreshLayoutData receives it.
        /// </summary>
        private bool mRegenAll = true;

        public bool GettingListBoxData
        {
            get { return mGettingListBoxData; }
            set { mGettingListBoxData = value; }
        }

        /// <summary>
        /// The instance is created on the first call and reused until the frame closes.
        /// </summary>
        public static LayoutsQuickViewManager GetInstance()
        {
            if (mSelf == null)
            {
                mSelf = new LayoutsQuickViewManager();
            }

            return mSelf;
        }

        private LayoutsQuickViewManager()
            : base(1)
        {
            // The data manager is given this manager before the handlers are added, so it exists
            // before any event can arrive.
            mQVDataMgr = new LayoutsQuickViewDataManager(this);
            AddAdditionalAcadEventHandlers();
        }

        public override void InvokeQVCtrl()
        {
            base.InvokeQVCtrl();

            if (mQVFrame != null)
            {
                // The system variable is read as a short and widened; QuickViewFrame_Closed writes
                // the control's nMouseWheel back to it, so the preview size carries over between
                // openings.
                int nIncrements = (short)Application.GetSystemVariable("QVDRAWINGPREVIEWSIZE");

                QuickViewLayoutsControl qvCtrl = new QuickViewLayoutsControl(mQVDataMgr.GetListBoxData, nIncrements);
                qvCtrl.PerformTask += new QuickViewControl.PerformTaskEventHandler(QuickViewLayoutsControl_PerformTask);
                mQVFrame.Content = qvCtrl;
                mQVFrame.Title = ResxResource.GetString("QV_LayoutsTitle");
                mQVFrame.Show();

                // Runs after Content is set, so QVLAYOUTPIN's pin state is applied to the live
                // control.
                UpdatePopupStyle();

                QuickViewManagerUtility.CIPQVLayoutOpenedStateLog(qvCtrl.IsPinned ? "PINNED" : "UNPINNED");
            }
        }

        /// <summary>
        /// Tasks are ignored while the control is not Idle; otherwise the frame is disabled first.
        /// Only level 0 tasks reach LayoutTask, and other levels return with the frame disabled.
        /// </summary>
        public void QuickViewLayoutsControl_PerformTask(object sender, QuickViewControl.PerformTaskEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            QuickViewControl qvCtrl = (QuickViewControl)mQVFrame.Content;
            if (qvCtrl != null && !qvCtrl.Idle)
            {
                return;
            }

            EnableQVFrame(false);
            if (e.Level != 0)
            {
                return;
            }

            LayoutTask(e);
        }

        protected override void QuickViewFrame_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (mQVFrame != null)
            {
                QuickViewLayoutsControl ctrl = (QuickViewLayoutsControl)mQVFrame.Content;
                // The popup stays open on mouse leave while the control reports that it has opened
                // external UI.
                if (ctrl != null && !ctrl.InvokedExternalUI)
                {
                    base.QuickViewFrame_MouseLeave(sender, e);
                }
            }
        }

        private void UpdatePopupStyle()
        {
            QuickViewControl layoutsIp = (QuickViewControl)mQVFrame.Content;
            if (layoutsIp == null)
            {
                return;
            }

            // Only 1 counts as pinned. The method returns early when the state already matches, so
            // the pin button changes only on a real change.
            bool bPin = ((short)Application.GetSystemVariable("QVLAYOUTPIN") == 1);
            if (bPin == layoutsIp.IsPinned)
            {
                return;
            }

            // update the layout popup UI
            layoutsIp.IsPinned = bPin;
            UpdateQVPinButtonState(bPin);
        }

        /// <summary>
        /// The empty body means the base closing logic is never run for this popup.
        /// </summary>
        protected override void QuickViewFrame_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        protected override void QuickViewFrame_Closed(object sender, EventArgs e)
        {
            try
            {
                if (mQVFrame != null)
                {
                    QuickViewControl qvCtrl = (QuickViewControl)mQVFrame.Content;
                    if (qvCtrl != null)
                    {
                        // A runtime exception from SetSystemVariable is caught so that the close
                        // still goes on to the base handler and the cleanup.
                        Application.SetSystemVariable("QVDRAWINGPREVIEWSIZE", qvCtrl.nMouseWheel);
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                // failures to store the preview size are ignored
            }

            base.QuickViewFrame_Closed(sender, e);

            // Handlers are removed before the instance is cleared, so the discarded manager gets
            // no further document or layout events.
            RemoveAdditionalAcadEventHandlers();
            mSelf = null;
        }

        protected override void AcadApplication_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            base.AcadApplication_SystemVariableChanged(sender, e);

            // Reacts only to an actual change of QVLAYOUTPIN while the layouts control is the
            // frame's content.
            if (e.Changed && string.CompareOrdinal(e.Name, "QVLAYOUTPIN") == 0 &&
                mQVFrame != null && (QuickViewLayoutsControl)mQVFrame.Content != null)
            {
                QuickViewLayoutsControl layoutsCtrl = (QuickViewLayoutsControl)mQVFrame.Content;
                bool bPin = ((short)Application.GetSystemVariable("QVLAYOUTPIN") == 1);
                if (bPin != layoutsCtrl.IsPinned)
                {
                    // pin state is changed
                    layoutsCtrl.IsPinned = bPin;
                    UpdateQVPinButtonState(bPin);

                    // if unpinned
                    if (!bPin && mWih != null)
                    {
                        // move the focus back to QUICKVIEW command line window
                        SetFocus(mWih.Handle);
                    }
                }
            }
        }

        protected override void AcadApplication_Idle(object sender, EventArgs e)
        {
            // eLayoutModified requests a data and layout refresh, and eLayoutDictionaryModified a
            // data and margin refresh. Both are set before the base idle handling so that it sees
            // them on this same pass.
            switch (mEventsListener != null ? mEventsListener.State : QuickViewLayoutUpdateState.eNotModified)
            {
                case QuickViewLayoutUpdateState.eLayoutModified:
                    mUpdateData = true;
                    mUpdateLayout = true;
                    break;

                case QuickViewLayoutUpdateState.eLayoutDictionaryModified:
                    mUpdateData = true;
                    mUpdateMargin = true;
                    break;

                default:
                    break;
            }

            base.AcadApplication_Idle(sender, e);

            // A full regeneration (mRegenAll true) happens after creation or a document switch; a
            // plain layout edit passes false. The flags stay set while there is no data manager,
            // so the refresh waits.
            if (mUpdateLayout || mRegenAll)
            {
                if (mQVDataMgr != null)
                {
                    ((LayoutsQuickViewDataManager)mQVDataMgr).RefreshLayoutData(mRegenAll);

                    mUpdateLayout = false;
                    mRegenAll = false;
                }
            }

            // reset the tester
            if (mEventsListener != null)
            {
                mEventsListener.ResetState();
            }
        }

        /// <summary>
        /// With no active document, MdiActiveDocument is null; the caught NullReferenceException
        /// leaves the listener null until a document is activated.
        /// </summary>
        private void AddAdditionalAcadEventHandlers()
        {
            DocumentCollection docs = Application.DocumentManager;
            docs.DocumentActivated += new DocumentCollectionEventHandler(DocCollection_DocumentActivated);

            Database db = null;
            try
            {
                db = docs.MdiActiveDocument.Database;
            }
            catch (System.NullReferenceException)
            {
                db = null;
            }

            if (db != null)
            {
                mEventsListener = new QuickViewLayoutEventsListener(db);
            }
        }

        private void RemoveAdditionalAcadEventHandlers()
        {
            DocumentCollection docs = Application.DocumentManager;
            // A new delegate instance still unsubscribes, because delegate equality compares
            // target and method.
            docs.DocumentActivated -= new DocumentCollectionEventHandler(DocCollection_DocumentActivated);

            if (mEventsListener != null)
            {
                mEventsListener.UnsubscribeLayoutEvents();
            }
        }

        /// <summary>
        /// A document switch asks for a data refresh, a margin refresh and a full regeneration,
        /// then rebinds the listener to the new database.
        /// </summary>
        private void DocCollection_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            mUpdateData = true;
            mUpdateMargin = true;
            mRegenAll = true;

            // clear the tester
            if (mEventsListener != null)
            {
                // The old listener is unsubscribed first, so events from the previous database can
                // no longer set the state.
                mEventsListener.UnsubscribeLayoutEvents();
                mEventsListener = null;
            }

            // re-subscribe the layout/dictionary events
            Document doc = e.Document;
            Database db = null;
            try
            {
                db = doc.Database;
            }
            catch (System.NullReferenceException)
            {
                db = null;
            }

            if (db != null)
            {
                mEventsListener = new QuickViewLayoutEventsListener(db);
            }
        }

        private void LayoutTask(QuickViewControl.PerformTaskEventArgs e)
        {
            if (mQVDataMgr == null || e == null)
                return;

            // e.Index selects an entry of LayoutDataList. LeftIcon activates and then plots that
            // layout, RightIcon publishes, Thumbnail activates and re-enables the frame, and
            // TextLabel renames.
            switch (e.TaskSource)
            {
                case QuickViewControl.TaskSource.LeftIcon:
                    QuickViewManagerUtility.ActivateLayout(((LayoutsQuickViewDataManager)mQVDataMgr).LayoutDataList, e.Index);
                    QuickViewManagerUtility.Plot();
                    break;
                case QuickViewControl.TaskSource.RightIcon:
                    QuickViewManagerUtility.Publish();
                    break;
                case QuickViewControl.TaskSource.Thumbnail:
                    QuickViewManagerUtility.ActivateLayout(((LayoutsQuickViewDataManager)mQVDataMgr).LayoutDataList, e.Index);
                    EnableQVFrame(true);
                    break;
                case QuickViewControl.TaskSource.TextLabel:
                    // A TextLabel task carries the old and new names in RenameTaskEventArgs, which
                    // is passed to RenameLayout along with the popup window handle.
                    QuickViewControl.RenameTaskEventArgs renameTaskArgs = null;
                    if (e is QuickViewControl.RenameTaskEventArgs)
                    {
                        renameTaskArgs = e as QuickViewControl.RenameTaskEventArgs;
                    }

                    QuickViewControl qvCtrl = (QuickViewControl)mQVFrame.Content;
                    if (qvCtrl != null)
                    {
                        var layouts = ((LayoutsQuickViewDataManager)mQVDataMgr).LayoutDataList;
                        QuickViewManagerUtility.RenameLayout(mWih.Handle, layouts, renameTaskArgs.Index, renameTaskArgs.OldName, renameTaskArgs.NewName);
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
