namespace Autodesk.AutoCAD.LayerManager
{
    using System;
    using System.Collections;
    using Autodesk.AutoCAD.DatabaseServices;

    /// <summary>
    /// One command line the palette sends, with what is needed when it runs: which control
    /// sent it, whether the dialog is to be updated, and the layers to regenerate.
    /// Statically it keeps the commands not sent yet because the host was busy (sent again
    /// on idle), and those sent but not started, so that the command reactors can tell the
    /// palette's own commands from the others.
    /// </summary>
    internal class CommandInfo
    {
        internal string command_;
        internal int layerMgrCtrlId_;
        internal bool updateDlg_;
        internal bool bInRibbon_;
        internal ObjectId layerId_;
        internal ArrayList regenLayerIds_;
        internal int regenFlags_;

        static ArrayList unsent_ = new ArrayList();
        static ArrayList notStarted_ = new ArrayList();
        static CommandInfo started_;
        static bool bSendingQueue_;

        public CommandInfo(
            string command,
            int id,
            bool update,
            bool bInRibbon,
            Autodesk.AutoCAD.DatabaseServices.ObjectId layerId,
            ArrayList regenLayerIds,
            int regenFlags
        )
        {
            command_ = command;
            layerMgrCtrlId_ = id;
            updateDlg_ = update;
            bInRibbon_ = bInRibbon;
            layerId_ = layerId;
            regenLayerIds_ = regenLayerIds;
            regenFlags_ = regenFlags;
        }

        public static event EventHandler CommandsUnsentCleared;

        public static int QueueCount
        {
            get { return unsent_.Count; }
        }

        // keeps the commands from startIdx on, to be sent when the host is free
        public static void TransferToQueue(int startIdx, ArrayList commands)
        {
            for (int i = startIdx; i < commands.Count; i++)
                unsent_.Add(commands[i]);
        }

        public static void QueueClear()
        {
            unsent_.Clear();
            notStarted_.Clear();
            started_ = null;
        }

        // sends the kept commands (those whose layers still exist) before anything newer
        public static void QueueSend()
        {
            if (bSendingQueue_)
                return;

            if (unsent_.Count > 0)
            {
                bSendingQueue_ = true;
                try
                {
                    ArrayList unsent = unsent_;
                    unsent_ = new ArrayList();
                    CommandInfo first = (CommandInfo)unsent[0];
                    CommandPiper piper = new CommandPiper(first.layerMgrCtrlId_, first.bInRibbon_);
                    if (piper.Document == null)
                    {
                        unsent_.AddRange(unsent);
                    }
                    else
                    {
                        piper.FilterFromQueue(unsent);
                        piper.Send();
                    }
                }
                finally
                {
                    bSendingQueue_ = false;
                }
            }

            if (unsent_.Count == 0)
            {
                if (CommandsUnsentCleared != null)
                {
                    CommandsUnsentCleared(null, null);
                }
            }
        }

        public static void NotYetStarted(CommandInfo info)
        {
            notStarted_.Add(info);
        }

        // the last command handed to the host was not taken
        public static void NotYetStartedClawback()
        {
            if (notStarted_.Count > 0)
                notStarted_.RemoveAt(notStarted_.Count - 1);
        }

        // a -LAYER or VPLAYER command starts: true when it is the next one this control sent
        public static bool CommandWillStart(int layerMgrCtrlId)
        {
            started_ = null;
            if (notStarted_.Count == 0)
                return false;
            started_ = (CommandInfo)notStarted_[0];
            notStarted_.RemoveAt(0);
            return started_.layerMgrCtrlId_ == layerMgrCtrlId;
        }

        // the layers the running command changes, and how to regenerate them
        public static int GetRegenLayers(ObjectIdCollection layerIds)
        {
            if (started_ == null || started_.regenLayerIds_ == null)
                return 0;
            foreach (CommandPiper.ItemNameId item in started_.regenLayerIds_)
                layerIds.Add(item.id_);
            return started_.regenFlags_;
        }

        public static void CommandsSentButNotStartedClear()
        {
            started_ = null;
        }

        // true while commands sent are still to run
        public static bool SkipUpdate()
        {
            return started_ != null || notStarted_.Count > 0;
        }
    }
}
