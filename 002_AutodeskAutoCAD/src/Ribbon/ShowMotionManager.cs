/*
 * Runs the floating ShowMotion panel in AutoCAD. A single, lazily created instance asks its base
 * class to build the frame, fills the frame with a ShowMotionViewsControl wired to this class's
 * loop, stop, play-all and close handlers, and registers itself with SmManagerUtilities so
 * SMManager can reach it. Item clicks arrive through PerformTask and go to SequenceTask or
 * ShotTask, which start playback by running a command in the active document, toggle pause and
 * resume, or restore a named view. The fields mShotName, mSeqName, mbPause and mbSeqPause record
 * what was last started, so a second click on the same item pauses or resumes instead of
 * restarting; ResetParam clears them. Closing the frame saves the preview size, unregisters the
 * manager and drops the singleton, so the next GetInstance call builds a fresh manager that needs
 * InvokeQVCtrl again.
 */
using System;
using System.ComponentModel;
using System.Windows.Interop;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal;
using System.Text;
using Autodesk.AutoCAD.Settings;

namespace Autodesk.AutoCAD.Ribbon
{
    //SM = Autodesk.AutoCAD.Ribbon.ShowMotionManager
    internal class ShowMotionManager : QuickViewManager, ISMManager
    {
        #region Private Members
        /// <summary>
        /// The one shared instance. QuickViewFrame_Closed sets it back to null, so the next
        /// GetInstance call builds a new manager whose fields all start at their defaults,
        /// including mbLoop false.
        /// </summary>
        private static ShowMotionManager mSelf = null;
        /// <summary>
        /// Pause state for a shot started from a shot panel. ShotTask flips it on each repeat click
        /// of the same shot. A new play and ResetParam both clear it.
        /// </summary>
        private bool mbPause = false;
        /// <summary>
        /// Pause state for a sequence, toggled by SequenceTask the same way mbPause is toggled for
        /// shots. AllPlayBack reads both flags to decide whether to resume.
        /// </summary>
        private bool mbSeqPause = false;
        /// <summary>
        /// Name of the shot last started by ShotTask. It is null after a sequence starts or after
        /// ResetParam, and a null value forces the next shot click to play rather than pause.
        /// </summary>
        private string mShotName = null;
        /// <summary>
        /// Name of the sequence last started by SequenceTask. ShotTask and ResetParam clear it, and
        /// the comparison in SequenceTask uses it to tell a new play from a pause or resume.
        /// </summary>
        private string mSeqName = null;
        /// <summary>
        /// Loop state. ResetParam does not clear it, so it survives stops and new plays, but it is
        /// lost when the frame closes and the singleton is dropped.
        /// </summary>
        private bool mbLoop = false;
        #endregion // Private Members

        #region Public Functions
        //Get the instance of this singleton class
        public static ShowMotionManager GetInstance()
        {
            // Builds a new manager only when none exists, including after a close has dropped the
            // previous one. The private constructor creates the data manager but not the frame.
            if (mSelf == null)
                mSelf = new ShowMotionManager();
            return mSelf;
        }

        //Update the quick view control
        public void Update()
        {
            // SMControl returns the frame's Content, so this needs InvokeQVCtrl to have run first.
            // The cast throws if the content is not a QuickViewControl.
            QuickViewControl qvc = (QuickViewControl)SMControl;
            qvc.UpdateQuickViewUI(true, true); //Required to refresh the UI
            mQVFrame.Show();
        }

        //Close the frame
        public void Close()
        {
            // The actual close is delegated to Commands. The waypoint that follows is reported
            // only when CipUtils says it is operational.
            Autodesk.AutoCAD.Ribbon.Commands.DoCloseNavMotion();

            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
            {
                Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                    "PANEL_CLOSE");
            }
        }

        //Resets MQ.NET playback related parameters
        public void ResetParam()
        {
            // The play-all state on the control is set to paused before SMManager.EndPlay stops
            // whatever is playing.
            ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
            xql.PauseAllPlay = true;
            SMManager.EndPlay();
            // Both names become null and both pause flags false, so the next item click in
            // SequenceTask or ShotTask always takes the play branch.
            mbPause = false;
            mbSeqPause = false;
            mShotName = null;
            mSeqName = null;
        }

        //We should update play status and its start, pause, and stop buttons
        public void PlayStatusChanged()
        {
            // Only refreshes the play status shown on the control. No field of this class changes
            // here.
            ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
            xql.UpdateQuickViewPlayStatus();
        }

        //The loop button
        public void LoopStatusChange()
        {
            // The flag is flipped first, and then SMManager and the button are both given the new
            // value. For example, false becomes true, SMManager.LoopStatusChanged(true) runs, the
            // button is shown as on, and PANEL_LOOP_ON is reported.
            mbLoop = !mbLoop;
            SMManager.LoopStatusChanged(mbLoop);
            ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
            xql.UpdateLoopButtonStatus(mbLoop);

            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
            {
                if (mbLoop == true)
                {
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                        "PANEL_LOOP_ON");
                }
                else
                {
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                        "PANEL_LOOP_OFF");
                }
            }
        }

        //The stop button
        public void StopPlayBack()
        {
            // ResetParam ends playback before the mode is queried, so the stop name reflects
            // whatever mode SMManager reports after EndPlay. If that is none of the three known
            // modes, the helper returns null and no waypoint is sent.
            ResetParam();
            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
            {
                string cipModeName = this.getCipStopOrPauseModeName(true);
                if (cipModeName != null)
                {
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                        cipModeName);
                }
            }
        }

        //Get the Stop or Pause name for CIP
        public string getCipStopOrPauseModeName(bool bStop)
        {
            // GetPlayStatus fills all five outputs, but only eMode is used. The name, type, action
            // and pause values are ignored.
            SMManager.PlayMode eMode = default(SMManager.PlayMode);
            string sName = null;
            string sType = null;
            SMManager.PlayAction eAction = default(SMManager.PlayAction);
            bool bPauseAllPlay = false;
            SMManager.GetPlayStatus(ref sName, ref sType, ref eMode, ref eAction, ref bPauseAllPlay);

            string cipModeName = null;
            // bStop selects the STOP family of names and false selects the PAUSE family. For
            // example, Sequence with bStop false gives SEQUENCE_PAUSE. Any other mode leaves the
            // result null, and callers must check for that.
            if (bStop == true)
            {
                switch (eMode)
                {
                    case SMManager.PlayMode.QuickView:
                        cipModeName = "PANEL_STOP";
                        break;
                    case SMManager.PlayMode.Sequence:
                        cipModeName = "SEQUENCE_STOP";
                        break;
                    case SMManager.PlayMode.Single:
                        cipModeName = "SHOT_STOP";
                        break;
                    default:
                        break;
                }
            }
            else
            {
                switch (eMode)
                {
                    case SMManager.PlayMode.QuickView:
                        cipModeName = "PANEL_PAUSE";
                        break;
                    case SMManager.PlayMode.Sequence:
                        cipModeName = "SEQUENCE_PAUSE";
                        break;
                    case SMManager.PlayMode.Single:
                        cipModeName = "SHOT_PAUSE";
                        break;
                    default:
                        break;
                }
            }

            return cipModeName;
        }

        //The play all button
        public void AllPlayBack(bool bPauseAllPlay)
        {
            // Chooses one of three outcomes. A playing shot is paused. Otherwise, if the control's
            // flag or either of this class's pause flags is set, playback is resumed. With nothing
            // playing and every flag false, a fresh play-all starts.
            if (SMManager.IsShotPlaying() == true)
            {
                // true pauses, matching SequenceTask and ShotTask, which pass true when their flag
                // turns on.
                SMManager.PauseOrResumePlayBack(true);
                if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                {
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                        "PANEL_PAUSE");
                }
            }
            else if((bPauseAllPlay == true) || (mbPause == true) || (mbSeqPause == true))
            {
                // false resumes. mbPause and mbSeqPause are not cleared here, so a later repeat
                // click in ShotTask or SequenceTask still flips them from their current values.
                SMManager.PauseOrResumePlayBack(false);
                if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                {
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                        "PANEL_RESUME");
                }
            }
            else
            {
                // Clears stale names and flags first, so an item click after play-all starts that
                // item instead of toggling pause.
                ResetParam();
                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                if (doc != null)
                {
                    // The play-all command is queued only when a document is active. The control
                    // flag below is set in either case.
                    Autodesk.AutoCAD.Ribbon.QuickViewManagerUtility.RunCommand(doc, "_ALLPLAY", "", true, false, true);
                }
                ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
                xql.PauseAllPlay = true; //Resolve the starting pause inconsistency issue
                if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                {
                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                        "PANEL_PLAY");
                }
            }
        }

        /// <summary>
        /// Handed to the control as its close callback. It goes through the base CloseQVCtrl
        /// instead of Close, so no Commands close runs and no waypoint is reported.
        /// </summary>
        public void ShowMotionClose()
        {
            this.CloseQVCtrl();
        }
        #endregion // Public Functions

        #region Overrides
        //Called by the ribbon control, it will invoke initialize the quick view control and show it
        public override void InvokeQVCtrl()
        {
            base.InvokeQVCtrl(); //This function will create the quick view frame
            // Everything below depends on the frame. If the base class did not create one, nothing
            // is registered, built or shown.
            if (this.mQVFrame != null)
            {
                // Registers the singleton field so SMManager-side code can reach this manager
                // until QuickViewFrame_Closed unregisters it.
                SmManagerUtilities.SetSmManagerInterface(mSelf);
                SMManager.UIToBeShown();
                // Pushes the current loop state, which is false for a freshly built singleton.
                SMManager.LoopStatusChanged(mbLoop);

                // The system variable comes back as a boxed short. It has to be unboxed as short
                // before widening to int, because casting the object straight to int would throw.
                int nPreviewSize = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("QVSMPREVIEWSIZE");

                // The control gets the data manager's list source, four callbacks bound to this
                // instance, and the stored preview size.
                ShowMotionViewsControl smContent = new ShowMotionViewsControl(
                    mQVDataMgr.GetListBoxData,
                    LoopStatusChange,
                    StopPlayBack,
                    AllPlayBack,
                    ShowMotionClose,
                    nPreviewSize);

                // Item clicks from either panel level come back through this handler and are
                // routed to SequenceTask or ShotTask.
                smContent.PerformTask += new QuickViewControl.PerformTaskEventHandler(ShowMotionViewsControl_PerformTask);

                // Every later SMControl cast relies on this assignment.
                this.mQVFrame.Content = smContent;


                this.mQVFrame.Title = Autodesk.AutoCAD.Windows.ResxResource.GetString("QV_ShowMotionTitle");

                this.mQVFrame.Show();

                // Brings the control's pin state in line with SHOWMOTIONPIN once the frame is
                // visible.
                UpdatePopupStyle();
            }
        }

        protected override void QuickViewFrame_Closed(object sender, EventArgs e)
        {
            // Only Runtime exceptions from saving the size are swallowed. Any other exception
            // escapes before the base cleanup runs.
            try
            {
                if (this.mQVFrame != null)
                {
                    QuickViewControl showMotionViewsControl = (QuickViewControl)mQVFrame.Content;
                    if (showMotionViewsControl != null)
                    {
                        // The control's nMouseWheel value is written back as the preview size, so
                        // the next InvokeQVCtrl opens at the size the user last chose.
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("QVSMPREVIEWSIZE", showMotionViewsControl.nMouseWheel);
                    }
                }
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
                //Nothing can be done in here. As we are closing the frame and preview size variables does not exist anymore
            }

            //Arrange before calling base to clean up, because base function calls OnClosed()
            base.QuickViewFrame_Closed(sender, e);
            // After the base cleanup, the manager is unregistered, SMManager is told the UI is
            // hidden, and the names and singleton are cleared. The pause and loop flags are not
            // reset, but they disappear with this instance.
            SmManagerUtilities.SetSmManagerInterface((ISMManager)null);
            SMManager.UIToBeHidden();
            mShotName = null;
            mSeqName = null;
            mSelf = null;
        }

        //Both in sequence and shot quick view panels, we should deal with the c#->lisp playback play request
        private void ShowMotionViewsControl_PerformTask(object sender, QuickViewControl.PerformTaskEventArgs e)
        {
            // A null argument is ignored, and so is any Level other than SEQUENCE or SHOT.
            if (e == null)
                return;

            switch (e.Level)
            {
                case QuickViewControl.Level.SEQUENCE:
                    {
                        SequenceTask(e);
                        return;
                    }
                case QuickViewControl.Level.SHOT:
                    {
                        ShotTask(e);
                        return;
                    }
                default:
                    break;
            }
        }

        //Adjust the frame's style
        void UpdatePopupStyle()
        {
            // The frame must already exist, as it does when InvokeQVCtrl calls this method. A null
            // Content casts to null and returns early.
            QuickViewControl qvc = (QuickViewControl)mQVFrame.Content;
            if (qvc == null)
                return;

            // Only the value 1 counts as pinned. Any other value means unpinned.
            bool pinned = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SHOWMOTIONPIN") == 1 ? true : false;
            // Returns when the control already matches, so the pin button is not updated
            // needlessly.
            if (pinned == qvc.IsPinned)
                return;

            qvc.IsPinned = pinned;
            this.UpdateQVPinButtonState(pinned);
        }

        /// <summary>
        /// Overrides the base handler with an empty body, so the base closing logic does not run
        /// here and the close is never cancelled.
        /// </summary>
        protected override void QuickViewFrame_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
        }

        //We are monitoring what happens to the variable outside our application
        protected override void AcadApplication_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
        {
            // The base handler runs for every variable. Only a changed SHOWMOTIONPIN is handled
            // below, and only while the frame has content.
            base.AcadApplication_SystemVariableChanged(sender, e);

            //Differentiate by Variable
            if (e.Changed == true && string.CompareOrdinal(e.Name, "SHOWMOTIONPIN") == 0 && this.mQVFrame != null && (ShowMotionViewsControl)this.mQVFrame.Content != null)
            {
                ShowMotionViewsControl qvc = (ShowMotionViewsControl)this.mQVFrame.Content;
                // This starting value is always overwritten by the read that follows.
                bool pinned = true;
                
                pinned = (short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("SHOWMOTIONPIN") == 1 ? true : false;

                // Does nothing when the control already shows the new pin state.
                if (pinned == qvc.IsPinned)
                {
                    return;
                }
                
                qvc.IsPinned = pinned;

                this.UpdateQVPinButtonState(pinned);
                
                // When the panel becomes unpinned and mWih exists, focus moves to that handle.
                // mWih and SetFocus are not declared in this class.
                if (pinned == false && this.mWih != null)
                {
                    SetFocus(this.mWih.Handle);
                }
            }
            return;
        }

        /// <summary>
        /// For a sequence, the left icon or thumbnail plays it or toggles its pause, and the right
        /// icon jumps to the view of the sequence's first shot.
        /// </summary>
        private void SequenceTask(QuickViewControl.PerformTaskEventArgs e)
        {
            if (e == null)
                return;

            switch (e.TaskSource) //how does user clicked
            {
                case Autodesk.AutoCAD.Windows.QuickViewControl.TaskSource.LeftIcon:
                case Autodesk.AutoCAD.Windows.QuickViewControl.TaskSource.Thumbnail:
                    {
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                        ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
                        // Decides between play and toggle. With mSeqName "A" and a click on "B", B
                        // plays; a second click on "B" pauses it. The explicit null test makes a
                        // click play even when ActiveCategoryName is also null, since the two
                        // would otherwise compare equal.
                        if (mSeqName != xql.ActiveCategoryName || mSeqName == null) // play
                        {
                            // Clearing the shot name means a following shot click plays instead of
                            // toggling.
                            mShotName = null;
                            mSeqName = xql.ActiveCategoryName;
                            // Any current playback ends before the new sequence command is queued.
                            SMManager.EndPlay();
                            mbSeqPause = false;
                            mbPause = false;
                            string sSeqNm = xql.ActiveCategoryName;
                            // The sequence name follows the command after a newline, so it is
                            // passed as the command's input.
                            string strCmd = "_SEQUENCEPLAY\n" + sSeqNm;
                            QuickViewManagerUtility.RunCommand(doc, strCmd, "", true, false, true);
                            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                            {
                                Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                    "SEQUENCE_PLAY");
                            }
                        }
                        else // pause or resume
                        {
                            // The first repeat click turns the flag from false to true and pauses;
                            // the next one turns it back and resumes.
                            mbSeqPause = !mbSeqPause;
                            SMManager.PauseOrResumePlayBack(mbSeqPause);

                            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                            {
                                if (mbSeqPause == true)
                                {
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                        "SEQUENCE_PAUSE");
                                }
                                else
                                {
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                        "SEQUENCE_RESUME");
                                }
                            }
                        }
                    }
                    break;
                case Autodesk.AutoCAD.Windows.QuickViewControl.TaskSource.RightIcon:
                    {
                        // Stops playback and clears names, so the next left-icon click plays from
                        // the start.
                        ResetParam();
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;

                        string sShotName = null;
                        string sSeqNm = xql.ActiveCategoryName;

                        Database db = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument.Database;
                        // Opens a read-only transaction, which is disposed in finally without a
                        // commit.
                        Transaction acTrans = db.TransactionManager.StartTransaction();
                        try
                        {
                            // Only the first shot id is used. An empty array or a failing lookup
                            // throws, and the empty catch skips the restore and the waypoint.
                            Array savedShotIds = SMManager.GetShotIds(xql.ActiveCategoryName);
                            ObjectId objId = (ObjectId)savedShotIds.GetValue(0);
                            ViewTableRecord pVTR = (ViewTableRecord)acTrans.GetObject((ObjectId)objId, Autodesk.AutoCAD.DatabaseServices.OpenMode.ForRead);
                            sShotName = pVTR.Name;
                            if (sShotName != null)
                            {
                                // Restores the first shot's named view through the VIEW command's
                                // restore option. A null name skips the command.
                                string strCmd = "'_-view _restore\n" + sShotName;
                                QuickViewManagerUtility.RunCommand(doc, strCmd, "", true, false, true);

                                if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                                {
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                        "SEQUENCE_GO_THERE");

                                    // The target shot is logged only when CipUtils is operational,
                                    // after the waypoint.
                                    Autodesk.AutoCAD.Internal.SMManager.CIP_LogTargetShot(sShotName);
                                }
                            }
                        }
                        catch
                        {
                        }
                        finally
                        {
                            if (acTrans != null)
                            {
                                acTrans.Dispose();
                            }
                        }
                    }
                    break;
                default:
                    break;
            };
        }

        /// <summary>
        /// For a shot, this mirrors SequenceTask but keys on the list-box name and starts playback
        /// with _VIEWPLAY.
        /// </summary>
        private void ShotTask(QuickViewControl.PerformTaskEventArgs e)
        {
            if (e == null)
                return;

            switch (e.TaskSource)
            {
                case Autodesk.AutoCAD.Windows.QuickViewControl.TaskSource.LeftIcon:
                case Autodesk.AutoCAD.Windows.QuickViewControl.TaskSource.Thumbnail:
                    {
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                        ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
                        // A different or null remembered shot name starts playback; clicking the
                        // same shot again toggles pause.
                        if (mShotName != xql.ActiveListBoxName || mShotName == null) //play
                        {
                            // Clearing the sequence name means a following sequence click plays
                            // instead of toggling.
                            mSeqName = null;
                            mShotName = xql.ActiveListBoxName;
                            SMManager.EndPlay();
                            mbSeqPause = false;
                            mbPause = false;
                            string sShotNm = xql.ActiveListBoxName;
                            string strCmd = "_VIEWPLAY\n" + sShotNm;
                            QuickViewManagerUtility.RunCommand(doc, strCmd, "", true, false, true);

                            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                            {
                                Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                    "SHOT_PLAY");
                            }
                        }
                        else //pause or resume
                        {
                            // Flips the pause state on each repeat click: pause, then resume, then
                            // pause again.
                            mbPause = !mbPause;
                            SMManager.PauseOrResumePlayBack(mbPause);

                            if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                            {
                                if (mbPause == true)
                                {
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                        "SHOT_PAUSE");
                                }
                                else
                                {
                                    Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                        Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                        "SHOT_RESUME");
                                }
                            }
                        }
                    }
                    break;
                case Autodesk.AutoCAD.Windows.QuickViewControl.TaskSource.RightIcon:
                    {
                        // Restores the clicked shot's view directly by its name, with no database
                        // lookup and no try block, unlike the sequence case.
                        ResetParam();
                        Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
                        ShowMotionViewsControl xql = (ShowMotionViewsControl)SMControl;
                        // A null name concatenates as an empty string, so the command is sent with
                        // no view name.
                        string sShotName = xql.ActiveListBoxName;
                        string strCmd = "'_-view _restore\n" + sShotName;
                        QuickViewManagerUtility.RunCommand(doc, strCmd, "", true, false, true);

                        if (Autodesk.AutoCAD.Internal.CipUtils.Instance().IsOperational() == true)
                        {
                            Autodesk.AutoCAD.Internal.CipUtils.Instance().WaypointReachedWithStringAtt(
                                Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_CLICKED"),
                                Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_CLICKED"),
                                Autodesk.AutoCAD.Internal.CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_PART"),
                                "SHOT_GO_THERE");

                            Autodesk.AutoCAD.Internal.SMManager.CIP_LogTargetShot(sShotName);
                        }
                    }
                    break;
                default:
                    break;
            };
        }

        #endregion //Overrides

        #region Private Methods and Variables
        /// <summary>
        /// The constructor is private, so instances come only from GetInstance.
        /// </summary>
        private ShowMotionManager()
            : base(2)
        {
            // The data manager keeps a reference back to this manager, and its GetListBoxData
            // later feeds the control built in InvokeQVCtrl.
            mQVDataMgr = new ShowMotionDataManager(this);
        }
        #endregion // Private Methods and Variables

        #region Properties
        //Return the WPF control embedded by the hosting WF control
        public object SMControl
        {
            get
            {
                // Returns the content untyped, and callers cast it to the control type they need.
                // It throws if mQVFrame is null, so it is only usable after InvokeQVCtrl has
                // created the frame.
                return this.mQVFrame.Content;
            }
        }
        #endregion //Properties
    }
}
