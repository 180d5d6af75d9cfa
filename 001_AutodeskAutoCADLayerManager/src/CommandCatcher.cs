/*
 * Keeps the layer manager control in step with host commands and idle time. CommandCatcher passes
 * every event on to two nested helpers that share one UpdateOnIdle object. UpdateOnIdle merges
 * refresh requests into a single pending request, applies it on a later idle call, and sends any
 * queued commands. ReactorSynchronizer watches -LAYER and VPLAYER: when the piper reports the
 * starting command as this control's own, it sets NOMUTT to 1, and when the command ends it
 * regenerates layers or requests a refresh. XATTACH and other blocking commands raise a shared
 * counter on start and lower it on end, so start and end events must come in pairs.
 */
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LayerManager
{
    internal class CommandCatcher
    {
        /// <summary>
        /// The same instance is handed to synch_, so refresh requests raised when -LAYER or VPLAYER
        /// ends join the pending state that OnIdle reads.
        /// </summary>
        private UpdateOnIdle update_;
        private ReactorSynchronizer synch_;

        public CommandCatcher(int layerMgrCtrlId)
        {
            update_ = new UpdateOnIdle();
            // update_ has to exist before synch_ is built, because the synchronizer keeps a
            // reference to it.
            synch_ = new ReactorSynchronizer(layerMgrCtrlId, update_);
        }

        public bool IsUpdatingOnIdle
        {
            get { return update_.IsUpdatingOnIdle; }
        }

        public void ClearUpdate()
        {
            update_.Clear();
        }

        public void UpdateLayerManagerRequest(
            LayerManagerControl.RestoreType eRestore,
            bool bForce
        )
        {
            update_.UpdateLayerManagerRequest(eRestore, bForce);
        }

        public void OnIdle(LayerManagerControl lmc)
        {
            update_.OnIdle(lmc);
        }

        public void ClearSynch()
        {
            synch_.Clear();
            // Besides the synchronizer's flag, this empties the piper's queue of pending commands.
            CommandPiper.QueueClear();
        }

        public void OnCommandWillStart(Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            synch_.OnCommandWillStart(e);
            // XATTACH is counted without asking the piper; any other command is counted only when
            // CommandPiper.IsBlockingCommand accepts it, and OnCommandEnded uses the same test to
            // decrement.
            switch (e.GlobalCommandName)
            {
                case "XATTACH":
                    CommandPiper.BlockingCommands++;
                    break;
                default:
                    if (CommandPiper.IsBlockingCommand(e.GlobalCommandName))
                        CommandPiper.BlockingCommands++;
                    break;
            }
        }

        public void OnCommandEnded(Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
        {
            synch_.OnCommandEnded(e);
            switch (e.GlobalCommandName)
            {
                case "XATTACH":
                    // XATTACH can change layers, so a transient, unforced refresh is queued before
                    // the blocking count drops.
                    UpdateLayerManagerRequest(
                        LayerManagerControl.RestoreType.kTransient,
                        false
                    );
                    CommandPiper.BlockingCommands--;
                    break;

                default:
                    if (CommandPiper.IsBlockingCommand(e.GlobalCommandName))
                        CommandPiper.BlockingCommands--;
                    break;
            }
        }

        /// <summary>
        /// Holds at most one pending refresh; further requests before the next idle call merge into
        /// it rather than stacking up.
        /// </summary>
        private class UpdateOnIdle
        {
            private bool bUpdateOnIdle_;
            private LayerManagerControl.RestoreType eRequestmine_;
            private bool bRequestForce_;

            internal bool IsUpdatingOnIdle
            {
                get { return bUpdateOnIdle_; }
            }

            public UpdateOnIdle()
            {
                Clear();
                // Any change of the LAYEREVALCTL system variable queues a transient, unforced
                // refresh.
                Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables[
                    "LAYEREVALCTL"
                ].PropertyChanged +=
                    new System.ComponentModel.PropertyChangedEventHandler(
                        LayerEvalCtlChanged
                    );
            }

            public void Clear()
            {
                bUpdateOnIdle_ = false;
            }

            private void LayerEvalCtlChanged(
                object sender,
                System.ComponentModel.PropertyChangedEventArgs e
            )
            {
                UpdateLayerManagerRequest(
                    LayerManagerControl.RestoreType.kTransient,
                    false
                );
            }

            public void UpdateLayerManagerRequest(
                LayerManagerControl.RestoreType eRestore,
                bool bForce
            )
            {
                // A new request takes over the restore type; a request that merges into a pending
                // one keeps the larger numeric value, e.g. pending 2 and new 1 stays 2, while
                // pending 1 and new 2 becomes 2.
                if (!bUpdateOnIdle_ || (int)eRequestmine_ < (int)eRestore)
                    eRequestmine_ = eRestore;

                // Force is set by a new request, and a merging request can only raise it to true,
                // so a forced request stays forced until OnIdle clears the pending state.
                if (!bUpdateOnIdle_ || bForce)
                    bRequestForce_ = bForce;

                bUpdateOnIdle_ = true;
            }

            public void OnIdle(LayerManagerControl lmc)
            {
                Autodesk.AutoCAD.Windows.Data.DataItemCollection dic =
                    Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Layers;
                // While the Layers collection is empty the update waits and the request stays
                // pending for a later idle call.
                if (bUpdateOnIdle_ && dic.Count > 0)
                {
                    lmc.UpdateLayerManager(eRequestmine_, bRequestForce_);
                    bUpdateOnIdle_ = false;
                }

                // Queued commands are sent on each idle call, whether or not an update ran.
                if (CommandPiper.QueueCount > 0)
                {
                    CommandPiper.QueueSend();
                }
            }
        }

        /// <summary>
        /// Acts only on -LAYER and VPLAYER; restoreNoMutt_ records whether this object changed
        /// NOMUTT, so it puts back only what it changed.
        /// </summary>
        private class ReactorSynchronizer
        {
            private int layerMgrCtrlId_;
            private bool restoreNoMutt_;
            private bool noMutt_;
            UpdateOnIdle update_;

            public ReactorSynchronizer(int layerMgrCtrlId, UpdateOnIdle update)
            {
                layerMgrCtrlId_ = layerMgrCtrlId;
                update_ = update;
                Clear();
            }

            public void OnCommandWillStart(Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
            {
                switch (e.GlobalCommandName)
                {
                    case "-LAYER":
                    case "VPLAYER":
                        OnCommandWillStart();
                        break;
                    default:
                        break;
                }
            }

            public void OnCommandEnded(Autodesk.AutoCAD.ApplicationServices.CommandEventArgs e)
            {
                switch (e.GlobalCommandName)
                {
                    case "-LAYER":
                    case "VPLAYER":
                        // A refresh is requested only when the ended command reported layers with
                        // zero regen flags, meaning no regen was done for them here.
                        if (OnCommandEnded())
                            update_.UpdateLayerManagerRequest(
                                LayerManagerControl.RestoreType.kTransient,
                                false
                            );
                        break;

                    default:
                        break;
                }
            }

            private void OnCommandWillStart()
            {
                // flush last active command, if it did not end properly
                OnCommandEnded();
                // The flush above has already reset restoreNoMutt_, and the reset below covers the
                // case where the command is not this control's.
                bool bMyCommand =
                    CommandPiper.CommandWillStart(layerMgrCtrlId_);
                restoreNoMutt_ = false;
                if (bMyCommand)
                {
                    noMutt_ =
                        ((short)
                                Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(
                                    "NOMUTT"
                                )
                            == 1);
                    // If NOMUTT is already 1 it is left alone and will not be set back to 0 when
                    // the command ends.
                    if (!noMutt_)
                    {
                        restoreNoMutt_ = true;
                        Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable(
                            "NOMUTT",
                            1
                        );
                    }
                    Autodesk.AutoCAD.Internal.LayerUtilities.SetNotDefaultCommand(true);
                }
            }

            private bool OnCommandEnded()
            {
                Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection needRegenLayerIds =
                    new Autodesk.AutoCAD.DatabaseServices.ObjectIdCollection();
                int nFlags = CommandPiper.GetRegenLayers(needRegenLayerIds);

                // Nonzero flags mean the layers are regenerated here; zero flags with ids mean the
                // caller refreshes instead, e.g. flags 0 with 2 ids gives no regen and true, while
                // flags 4 with 2 ids regenerates and returns false.
                bool bPhysicallyVisible = ((nFlags != 0) ? true : false);
                bool bUpdate =
                    needRegenLayerIds.Count > 0 && !bPhysicallyVisible;

                if (nFlags != 0 && needRegenLayerIds.Count > 0)
                {
                    Autodesk.AutoCAD.DatabaseServices.ObjectId[] idsToRegen;

                    int eHint =
                        (int)Autodesk.AutoCAD.Internal.LayerUtilities.RegenPending;

                    // null ids may be reported; skip them so that no null object is regenerated
                    int nRegenIdCount = 0;
                    // Two passes: count the non-null ids, then fill an array of exactly that size,
                    // e.g. [A, Null, B] gives 2 and then [A, B]; if every id is null, nothing is
                    // regenerated.
                    for (int i = 0; i < needRegenLayerIds.Count; i++)
                    {
                        if (needRegenLayerIds[i] != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                        {
                            nRegenIdCount++;
                        }
                    }

                    if (nRegenIdCount > 0)
                    {
                        idsToRegen = new Autodesk.AutoCAD.DatabaseServices.ObjectId[nRegenIdCount];
                        nRegenIdCount = 0;
                        for (int i = 0; i < needRegenLayerIds.Count; i++)
                        {
                            if (needRegenLayerIds[i] != Autodesk.AutoCAD.DatabaseServices.ObjectId.Null)
                            {
                                idsToRegen[nRegenIdCount++] = needRegenLayerIds[i];
                            }
                        }
                        Autodesk.AutoCAD.Internal.LayerUtilities.RegenLayers(
                              idsToRegen,
                              eHint,
                              nFlags
                          );
                    }
                }
                // NOMUTT goes back to 0 only when the start step set it, so a value of 1 set by
                // the user survives.
                if (restoreNoMutt_)
                {
                    Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("NOMUTT", 0);
                }
                // The reset happens on every end, including the flush at command start, so a
                // command that never ended properly leaves no state behind.
                Clear();
                CommandPiper.CommandsSentButNotStartedClear();
                return bUpdate;
            }

            public void Clear()
            {
                restoreNoMutt_ = false;
            }
        }
    }
}
