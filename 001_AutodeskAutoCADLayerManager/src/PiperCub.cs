/*
 * Builds AutoCAD command-line strings for layer, layer-filter and viewport-layer changes and sends
 * them to the active document, or hands them to a shared queue when the editor cannot take them
 * yet. A CommandPiper method first asks CommandStringer for the command text, then empties the
 * pending list and adds one CommandInfo that records the command, whether the palette should
 * refresh, the affected layers and the regen flags. Send then either executes the pending commands
 * transparently or transfers them to the static CommandInfo queue. The static blocking-command
 * counter and layer counter are shared by every instance. FilterFromQueue re-admits unsent
 * commands and drops any whose layer ids are no longer in the layer table.
 */
using System;
using System.Collections;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Holds the pending CommandInfo list for one document and decides whether to execute it now or
    /// queue it. State such as the blocking counter and LayerCount is static, so every instance
    /// reads and writes the same values.
    /// </summary>
    class PiperCub
    {
        /// <summary>
        /// Regen flag values stored in each CommandInfo; NO_REGEN is also the value that the plain
        /// Add(command) overload passes as 0.
        /// </summary>
        protected const int NO_REGEN = 0;
        protected const int REGEN = 1;
        /// <summary>
        /// Sets the REGEN bit plus the 4096 bit, so the value is 4097. It is chosen only when
        /// VplayerFrozen thaws layers while REGENMODE is not 1.
        /// </summary>
        protected const int REGEN_FREEVPCACHE = (4096 + REGEN);

        /// <summary>
        /// Pending CommandInfo objects in the order they were added; Send and
        /// TransferCommandsToQueue empty it.
        /// </summary>
        ArrayList                               commands_;
        protected int                           layerMgrCtrlId_;
        protected bool                          bInRibbon_;
        Document                                doc_;        
        /// <summary>
        /// Count of active commands that stop the palette from changing layers; while it is
        /// nonzero, Send queues instead of executing and OkToExecute is false.
        /// </summary>
        static int                              blockingCommands_;        
        /// <summary>
        /// Running total of regen layer ids across all commands sent by any instance; only the
        /// setter resets it.
        /// </summary>
        static int                              LayerCount_;


        public PiperCub(int layerMgrCtrlId, bool bInRibbon)
        {
            layerMgrCtrlId_ = layerMgrCtrlId;
            commands_       = new ArrayList();
            bInRibbon_      = bInRibbon;
            // Captures whichever document is active at construction; the Document property can
            // retarget it later.
            doc_            = Application.DocumentManager.MdiActiveDocument;
        }

        public Document Document
        {
            get
            {
                return doc_;
            }
            set
            {
                doc_ = value;
            }
        }

        public static int BlockingCommands
        {
            get
            {
                return blockingCommands_;
            }
            set
            {
                // Clamps negative values to zero, so a decrement past zero cannot leave the
                // counter negative and block sending for good.
                if (value > 0)
                    blockingCommands_ = value;
                else
                    blockingCommands_ = 0;
            }
        }

        /// <summary>
        /// Passes the pending list and a start index to CommandInfo.TransferToQueue, then empties
        /// the local list so this instance cannot resend the same commands.
        /// </summary>
        void TransferCommandsToQueue(int startIdx)
        {  
            CommandInfo.TransferToQueue(startIdx, commands_);
            Clear();
        }

        protected void Clear()
        {
            commands_.Clear();
        }

        public static int LayerCount
        {
            get
            {
                return LayerCount_;
            }
            set
            {
                LayerCount_ = value;
            }
        }

        /// <summary>
        /// Returns NullObjectPointer with no document and InvalidInput when nothing is pending.
        /// Otherwise returns OK whether the commands were executed, queued, or partly failed with a
        /// runtime error other than BufferTooSmall.
        /// </summary>
        public ErrorStatus Send()
        {
            if (null == doc_)
                return ErrorStatus.NullObjectPointer;
            if (commands_.Count == 0)
                return ErrorStatus.InvalidInput;
            if (OkToExecuteTransparently())
            {
                // The shared queue is sent before this instance's commands, which then go out one
                // at a time in list order.
                CommandInfo.QueueSend();
                for (int i = 0; i < commands_.Count; i++)
                {
                    string cmdSubset;
                    // The log key is at most the first 20 characters: a 50-character command logs
                    // its first 20, and an 8-character one logs all 8.
                    int cmdStrLength = ((CommandInfo)commands_[i]).command_.Length;
                    cmdSubset = ((CommandInfo)commands_[i]).command_.Substring(0, cmdStrLength < 20 ? cmdStrLength : 20);
                    try
                    {
                        CipUtils.Instance().LogModelessLayerItem(cmdSubset, ((CommandInfo)commands_[i]).bInRibbon_ );

                        // mark each piper as Undone, in case clawback occurs
                        CommandInfo.NotYetStarted((CommandInfo)commands_[i]);
                        // Sends the command string to the document with activate true and echo
                        // off; the command text is not echoed to the command line.
                        doc_.SendStringToExecute(((CommandInfo)commands_[i]).command_, true, false, false);
                        
                        // Commands without regen layers add nothing; a command carrying three
                        // regen layer ids raises LayerCount by 3.
                        if (((CommandInfo)commands_[i]).regenLayerIds_ != null)
                            LayerCount_ += ((CommandInfo)commands_[i]).regenLayerIds_.Count;
                    }
                    catch (Autodesk.AutoCAD.Runtime.Exception e)
                    {
                        // Only a full input buffer stops the loop. Any other AutoCAD runtime error
                        // for one command is swallowed and the loop moves on to the next command.
                        if (e.ErrorStatus == ErrorStatus.BufferTooSmall)
                        {
                            // mark the ones in progress as cancelled, in case a clawback occurs
                            CommandInfo.NotYetStartedClawback();

                            // Passes i, the index of the command whose send failed, so the
                            // transfer starts at that command rather than at 0.
                            TransferCommandsToQueue(i);
                            break;
                        }
                    }
                }
                // Empties the list after a full pass so a second Send returns InvalidInput. After
                // a break the list is already empty and this call has no effect.
                Clear();
            }
            else
                TransferCommandsToQueue(0);
            return ErrorStatus.OK;
        }

        /// <summary>
        /// A stricter check than OkToExecuteTransparently: the editor must be fully quiescent, not
        /// dragging, and no blocking command may be active.
        /// </summary>
        public bool OkToExecute()
        {
            return ( doc_.Editor.IsQuiescent &&
                     doc_.Editor.IsDragging == false &&
                     blockingCommands_ == 0 );
        }

        public bool OkToExecuteTransparently()
        {
            // The blocking counter is tested first, so the editor is not queried while a blocking
            // command is running.
            return (blockingCommands_ == 0 &&
                    doc_.Editor.IsQuiescentForTransparentCommand);
        }

        // Add command to 'commands_'
        public void CommandAdd(CommandInfo ci)
        {
            commands_.Add(ci);
        }

        // remove commands from 'commands_' that reference layers which no longer exist

        public void FilterFromQueue(System.Collections.ArrayList commandsUnsent)
        {       

            LayerTable layertable = null;
            // Reuses the open top transaction when one exists so the read happens inside it.
            // Otherwise the table is opened directly and must be closed at the end.
            Transaction tr = doc_.Database.TransactionManager.TopTransaction;
            if (tr == null)
            {
                layertable = (LayerTable)doc_.Database.LayerTableId.Open(OpenMode.ForRead, false);
            }
            else
            {
                layertable = tr.GetObject(doc_.Database.LayerTableId, OpenMode.ForRead) as LayerTable;
            }
            // If the layer table cannot be obtained, no unsent command is re-added.
            if (layertable != null)
            {

                // Kept commands are appended to commands_ in their original order; the list is not
                // cleared first, so anything already pending stays ahead of them.
                for (int i = 0; i < commandsUnsent.Count; i++)
                {
                    CommandInfo info = (CommandInfo)commandsUnsent[i];
                    bool removeLayerCmd = false;
                    if (info.regenLayerIds_ != null)
                    {
                        foreach (CommandPiper.ItemNameId itemNameId in info.regenLayerIds_)
                        {
                            // Items with a null id are never checked. A command built only from
                            // plain name strings is therefore always kept.
                            if (!itemNameId.id_.IsNull)
                            {
                                bool layerStillExists = false;
                                // A linear scan of every layer id for each tracked item, so the
                                // cost grows with layers times tracked ids.
                                foreach (ObjectId layerInfo in layertable)
                                {
                                    if (itemNameId.id_ == layerInfo)
                                    {
                                        layerStillExists = true;
                                        break;
                                    }
                                }
                                // A single missing layer is enough to drop the whole command, even
                                // if its other layers still exist.
                                if (!layerStillExists)
                                {
                                    removeLayerCmd = true;
                                    break;
                                }
                            }
                        }
                    }

                    if (!removeLayerCmd)
                        commands_.Add(info);
                }
                if (tr == null)
                {
                    layertable.Close();
                }
            }                
        }
    }

    /// <summary>
    /// Adds one builder method per layer, filter or viewport-layer operation. Each builder replaces
    /// the pending list with exactly one new command, so calling two builders before Send keeps
    /// only the second.
    /// </summary>
    class CommandPiper : PiperCub
    {
        public CommandPiper(int layerMgrCtrlId, bool bInRibbon) : base(layerMgrCtrlId, bInRibbon)
        {
        }

        // the viewports a VPLAYER freeze or thaw applies to: the current one, all but the current one, all
        public enum VPType { kCUR, FrozenVP, FrozenAll }

        /// <summary>
        /// Static pass-throughs to CommandInfo's shared queue, so callers can manage it through
        /// this class alone.
        /// </summary>
        public static int QueueCount { get { return CommandInfo.QueueCount; } }
        public static void QueueClear() { CommandInfo.QueueClear(); }
        public static void QueueSend() { CommandInfo.QueueSend(); }
        public static bool CommandWillStart(int layerMgrCtrlId) { return CommandInfo.CommandWillStart(layerMgrCtrlId); }
        public static int GetRegenLayers(ObjectIdCollection layerIds) { return CommandInfo.GetRegenLayers(layerIds); }
        public static void CommandsSentButNotStartedClear() { CommandInfo.CommandsSentButNotStartedClear(); }
        public static bool SkipUpdate() { return CommandInfo.SkipUpdate(); }

        // commands during which the layers cannot be changed from the palette
        static readonly string[] blockingCommands_ = { "XREF", "-XREF", "XBIND", "-XBIND", "REFEDIT", "-REFEDIT", "REFCLOSE", "LAYMRG", "-LAYMRG", "LAYDEL", "-LAYDEL", "LAYTRANS" };
        /// <summary>
        /// Array.IndexOf compares strings exactly and case-sensitively, so only uppercase global
        /// names such as "XREF" or "-LAYDEL" match; "xref" returns false.
        /// </summary>
        public static bool IsBlockingCommand(string globalCommandName) { return Array.IndexOf(blockingCommands_, globalCommandName) >= 0; }

        /// <summary>
        /// Pairs each name with the id at the same index; if ids is shorter, the remaining names
        /// get ObjectId.Null, and extra ids are ignored. For example, names [A, B, C] with ids
        /// [id1] give (A,id1), (B,Null), (C,Null).
        /// </summary>
        static ArrayList Items(ArrayList names, ObjectIdCollection ids)
        {
            ArrayList list = new ArrayList();
            for (int i = 0; i < names.Count; i++)
                list.Add(new ItemNameId((string)names[i], i < ids.Count ? ids[i] : ObjectId.Null));
            return list;
        }

        /// <summary>
        /// These overloads pass plain name lists through to the ref versions, and BuildCommands
        /// wraps each string in an ItemNameId with a null id. Only the two frozen variants pair
        /// names with ids first, so FilterFromQueue can later check those layers.
        /// </summary>
        public void LayerDelete(ArrayList layerList) { LayerDelete(ref layerList); }
        public void LayerOn(bool value, ArrayList layerList) { LayerOn(value, ref layerList); }
        public void LayerFrozen(bool value, ArrayList layerList, ObjectIdCollection ids) { ArrayList items = Items(layerList, ids); LayerFrozen(value, ref items); }
        public void LayerLocked(bool value, ArrayList layerList) { LayerLocked(value, ref layerList); }
        public bool LayerColor(Color value, ArrayList layerList) { return LayerColor(value, ref layerList); }
        public void LayerLinetype(string value, ArrayList layerList) { LayerLinetype(value, ref layerList); }
        public void LayerLineWeight(LineWeight value, ArrayList layerList) { LayerLineWeight(value, ref layerList); }
        public void LayerTransparency(string value, ArrayList layerList) { LayerTransparency(value, ref layerList); }
        public void LayerPlotStyle(string value, ArrayList layerList) { LayerPlotStyle(value, ref layerList); }
        public void LayerPlot(bool value, ArrayList layerList) { LayerPlot(value, ref layerList); }
        public void LayerDescription(string value, bool existingValueEmpty, ArrayList layerList) { LayerDescription(value, existingValueEmpty, ref layerList); }
        public void LayerReconcile(ArrayList layerList) { LayerReconcile(ref layerList); }
        public void LayerFilterEditGroup(bool add, string filterName, ArrayList layerList) { LayerFilterEditGroup(add, filterName, ref layerList); }
        public void LayerFilterEditGroupReplace(string filterName, string parentName, ArrayList layerList) { LayerFilterEditGroupReplace(filterName, parentName, ref layerList); }
        public void LayerFilterDelete(ArrayList filterList) { LayerFilterDelete(ref filterList); }
        public void VplayerFrozen(bool value, VPType type, ArrayList layerList, ObjectIdCollection ids) { ArrayList items = Items(layerList, ids); VplayerFrozen(value, type, ref items); }
        public bool VplayerColor(Color value, bool all, ArrayList layerList) { return VplayerColor(value, all, ref layerList); }
        public void VplayerLinetype(string value, bool all, ArrayList layerList) { VplayerLinetype(value, all, ref layerList); }
        public void VplayerLineWeight(LineWeight value, bool all, ArrayList layerList) { VplayerLineWeight(value, all, ref layerList); }
        public void VplayerTransparency(string value, bool all, ArrayList layerList) { VplayerTransparency(value, all, ref layerList); }
        public void VplayerPlotStyle(string value, bool all, ArrayList layerList) { VplayerPlotStyle(value, all, ref layerList); }
        public void VplayerViewportVisibilityDefault(bool bFrozen, bool all, ArrayList layerList) { VplayerViewportVisibilityDefault(bFrozen, all, ref layerList); }
        /// <summary>
        /// The parameter order differs from the ref overload: property comes first here and last
        /// there.
        /// </summary>
        public void VplayerRemoveOverrides(string property, bool all, ArrayList layerList) { VplayerRemoveOverrides(all, ref layerList, property); }

        public void LayerClose()
        {
            CommandStringer cmdStrer = new CommandStringer();

            // Like the other builders, the command text comes from the CommandStringer's state
            // after the call, and Clear then discards any earlier pending command.
            cmdStrer.LayerClose();

            Clear();
            Add(cmdStrer.Command);
        }

        /// <summary>
        /// default(ObjectId) is ObjectId.Null, so without an id no regen layer is recorded and
        /// FilterFromQueue never drops this command.
        /// </summary>
        public void LayerCurrent(string layerName, ObjectId layerId = default(ObjectId))
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerCurrent(layerName);

            Clear();

            Add(cmdStrer.Command, false, layerName, layerId, NO_REGEN);
        }

        public void LayerNew(string layerName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerNew(layerName);

            Clear();

            // Requests a palette refresh; the null id leaves regenLayers null, so the name is not
            // tracked.
            Add(cmdStrer.Command, true, layerName, ObjectId.Null, NO_REGEN);
        }

	public void LayerTemplate(string protoName, string layerName, bool showUsed, bool freezeInAllVPs)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerTemplate(protoName, layerName, showUsed, freezeInAllVPs);

            Clear();

            Add(cmdStrer.Command, true, layerName, ObjectId.Null, NO_REGEN);
        }

        public void LayerDelete(ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerDelete();

            Clear();

            // Deletion requests a palette refresh through the updateDlg overload; the name list
            // goes through BuildCommands like every multi-layer operation.
            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        /// <summary>
        /// Wraps a single name and id into a one-item list so the same command-building path is
        /// used.
        /// </summary>
        public void LayerDelete(string layerName, ObjectId id = default(ObjectId))
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            LayerDelete(ref layerList);
        }

        public void LayerRename(string value, string layerName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerRename(value, layerName);

            Clear();
            Add(cmdStrer.Command);
        }

        public void LayerOn(bool value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerOn(value);

            Clear();

            // The six-argument BuildCommands passes updateDlg as false, so turning layers on or
            // off does not request a palette refresh.
            BuildCommands( cmdStrer.CmdPrefix,
                            cmdStrer.Prefix,
                            cmdStrer.Suffix,
                            cmdStrer.CmdSuffix,
                            ref layerList,
                            NO_REGEN );
        }

        public void LayerOn(bool value, string layerName, ObjectId id = default(ObjectId))
        {
            ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            LayerOn(value, ref layerList);
        }

        public void LayerOffCurrent(string layerName, ObjectId id = default(ObjectId))
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerOffCurrent(layerName);

            Clear();

            // Records the layer with its id only when the id is not null, through the Add overload
            // that builds the regen list.
            Add(cmdStrer.Command, false, layerName, id, NO_REGEN);
        }

        public void LayerFrozen(bool value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFrozen(value);
            Clear();

            // Only thawing (value false) while REGENMODE is not 1 asks for a regen. Freezing, or
            // thawing with REGENMODE at 1 or unreadable, keeps NO_REGEN.
            int regenFlags = NO_REGEN;
            if (!value && !regenmode())
            {
                regenFlags = REGEN;
            }

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             regenFlags );

        }

        public void LayerFrozen(bool value, string layerName, ObjectId id)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add( new ItemNameId(layerName, id) );
            LayerFrozen(value, ref layerList);
        }

        public void LayerLocked(bool value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerLocked(value);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

        public void LayerLocked(bool value, string layerName, ObjectId id = default(ObjectId))
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add( new ItemNameId(layerName, id) );
            LayerLocked(value, ref layerList);
        }

        public bool LayerColor(Color value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // CommandStringer reports whether it could express the color. The pending list is
            // cleared before that result is checked, so a false result leaves this piper with
            // nothing to send.
            bool bRes = cmdStrer.LayerColor(value);

            Clear();

            if (bRes == false)
                return false;

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );

            return true;
        }

        public bool LayerColor(Color value, string layerName, ObjectId layerId = default(ObjectId))
        {
            ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add( new ItemNameId(layerName, layerId) );
            return LayerColor(value, ref layerList);
        }

        public void LayerLinetype(string value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerLinetype(value);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

        public void LayerLinetype(string value, string layerName, ObjectId id = default(ObjectId))
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            LayerLinetype(value, ref layerList);
        }

        public void LayerLineWeight(
            LineWeight value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // The line weight becomes text first; ByLayer, ByBlock and the default all become
            // "_default", and other values become a number in the current LWUNITS.
            string strValue = LWToString(value);

            cmdStrer.LayerLineWeight(strValue);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

       public void LayerLineWeight(LineWeight value, string layerName, ObjectId id = default(ObjectId))
       {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            LayerLineWeight(value, ref layerList);
        }

        public void LayerTransparency( string value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerTransparency(value);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

       public void LayerTransparency(string value, string layerName)
       {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            // This overload has no id parameter, so the layer is recorded with a null id and is
            // never filtered out by FilterFromQueue.
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            LayerTransparency(value, ref layerList);
        }

        public void LayerPlotStyle(string value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerPlotStyle(value);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

       public void LayerPlotStyle(string value, string layerName)
       {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            LayerPlotStyle(value, ref layerList);
        }

        public void LayerPlot(bool value, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerPlot(value);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

        public void LayerPlot(bool value, string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            LayerPlot(value, ref layerList);
        }

        public void LayerDescription(string value, bool existingValueEmpty, ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // The description and the flag for an empty existing value go to CommandStringer,
            // which shapes the command text from them.
            cmdStrer.LayerDescription(value, existingValueEmpty, false);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             NO_REGEN );
        }

        public void LayerDescription(string value, bool existingValueEmpty, string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            LayerDescription(value, existingValueEmpty, ref layerList);
        }

        public void LayerReconcile(ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerReconcile();
            Clear();

            // Reconcile requests a palette refresh, unlike the on, lock and linetype operations.
            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void LayerReconcile(string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            LayerReconcile(ref layerList);
        }

        public void LayerFilterRename(string value, string filterName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterRename(value, filterName);
            Clear();
            Add(cmdStrer.Command);
        }

        public void LayerFilterSet(string filterName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterSet(filterName);
            Clear();
            Add(cmdStrer.Command);
        }

        public void LayerFilterNewProperty(string filterName, string filterExpression,
            string parentName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterNewProperty(filterName, filterExpression, parentName);
            Clear();
            Add(cmdStrer.Command);
        }

        public void LayerFilterEditPropertyDef(string filterName, string filterExpression)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterEditPropertyDef(filterName, filterExpression);
            Clear();
            Add(cmdStrer.Command);
        }

        public void LayerFilterEditPropertyConvert(string filterName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterEditPropertyConvert(filterName);
            Clear();
            // Refreshes the palette. With a null id the filter name does not enter regenLayers, so
            // it has no effect beyond the call.
            Add(cmdStrer.Command, true, filterName, ObjectId.Null, NO_REGEN);
        }

        public void LayerFilterNewGroup(string filterName, string parentName)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterNewGroup(filterName, parentName);
            Clear();
            Add(cmdStrer.Command);
        }

        public void LayerFilterEditGroup(bool add, string filterName,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterEditGroup(add, filterName);

            Clear();

            // Adding names to or removing them from a group filter requests a palette refresh, and
            // the names are joined into one list like layer names.
            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void LayerFilterEditGroup(bool add, string filterName, string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            LayerFilterEditGroup(add, filterName, ref layerList);
        }

        public void LayerFilterEditGroupReplace(string filterName, string parentName,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterEditGroupReplace(filterName, parentName);

            Clear();
            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void LayerFilterDelete(ref System.Collections.ArrayList filterList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.LayerFilterDelete();

            Clear();

            // Filter names travel through the same BuildCommands path as layer names, but without
            // a palette refresh.
            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref filterList,
                             NO_REGEN );
        }

        public void VplayerFrozen(bool value, VPType type,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.VplayerFrozen(value, type);
            Clear();

            // As with LayerFrozen, only a thaw while REGENMODE is not 1 asks for a regen, here
            // with the 4097 value that adds the 4096 bit.
            int regenFlags = NO_REGEN;
            if (!value && !regenmode())
            {
                regenFlags = REGEN_FREEVPCACHE;
            }

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             regenFlags );
        }

        public void VplayerFrozen(bool value, VPType type, string layerName, ObjectId id)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            VplayerFrozen(value, type, ref layerList);
        }

        public bool VplayerColor(Color value, bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // As in LayerColor, the pending list is emptied before the result is checked, so a
            // false result leaves nothing to send.
            bool retval = cmdStrer.VplayerColor(value, all);

            Clear();

            if (retval == false)
                return false;

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
            return true;
        }

        public bool VplayerColor(Color value, bool all, string layerName, ObjectId layerId = default(ObjectId))
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, layerId));
            return VplayerColor(value, all, ref layerList);
        }

        public void VplayerLinetype(string value, bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.VplayerLinetype(value, all);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void VplayerLinetype(string value, bool all, string layerName, ObjectId id = default(ObjectId))
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            VplayerLinetype(value, all, ref layerList);
        }

        public void VplayerLineWeight(LineWeight value, bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // Uses the same LWUNITS-dependent conversion as LayerLineWeight, so both commands
            // receive the same text for the same weight.
            string strValue = LWToString(value);

            cmdStrer.VplayerLineWeight(strValue, all);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void VplayerLineWeight(LineWeight value, bool all, string layerName, ObjectId id = default(ObjectId))
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            VplayerLineWeight(value, all, ref layerList);
        }

        public void VplayerTransparency(string value, bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.VplayerTransparency(value, all);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void VplayerTransparency(string value, bool all, string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            VplayerTransparency(value, all, ref layerList);
        }

        public void VplayerPlotStyle(string value, bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.VplayerPlotStyle(value, all);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void VplayerPlotStyle(string value, bool all, string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            VplayerPlotStyle(value, all, ref layerList);
        }

        public void VplayerViewportVisibilityDefault(bool bFrozen, bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // bFrozen and all are passed through unchanged; every viewport-layer builder requests
            // a palette refresh.
            cmdStrer.VplayerViewportVisibilityDefault(bFrozen, all);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void VplayerViewportVisibilityDefault(bool bFrozen, bool all, string layerName)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, ObjectId.Null));
            VplayerViewportVisibilityDefault(bFrozen, all, ref layerList);
        }

        public void VplayerReset(bool all,
            ref System.Collections.ArrayList layerList)
        {
            CommandStringer cmdStrer = new CommandStringer();

            // Unlike the other viewport-layer operations, this one has no public non-ref list
            // overload; callers use the ref or single-name form.
            cmdStrer.VplayerReset(all);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                             cmdStrer.Prefix,
                             cmdStrer.Suffix,
                             cmdStrer.CmdSuffix,
                             ref layerList,
                             true,
                             NO_REGEN );
        }

        public void VplayerReset(bool all, string layerName, ObjectId id)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            VplayerReset(all, ref layerList);
        }

        public void VplayerRemoveOverrides(bool all, ref System.Collections.ArrayList layerList, string property)
        {
            CommandStringer cmdStrer = new CommandStringer();

            cmdStrer.VplayerRemoveOverrides(all, property);

            Clear();

            BuildCommands( cmdStrer.CmdPrefix,
                            cmdStrer.Prefix,
                            cmdStrer.Suffix,
                            cmdStrer.CmdSuffix,
                            ref layerList,
                            true,
                            NO_REGEN );
        }

        public void VplayerRemoveOverrides(bool all, string layerName, string property, ObjectId id)
        {
            System.Collections.ArrayList layerList = new System.Collections.ArrayList();
            layerList.Add(new ItemNameId(layerName, id));
            VplayerRemoveOverrides(all, ref layerList, property);
        }

        /// <summary>
        /// Convenience overload that never requests a palette refresh.
        /// </summary>
        public void BuildCommands(
            string cmdPrefix,
            string prefix,
            string suffix,
            string cmdSuffix,
            ref System.Collections.ArrayList list,
            int regenFlags )
        {
            BuildCommands(cmdPrefix, prefix, suffix, cmdSuffix, ref list, false, regenFlags);
        }

        /// <summary>
        /// Produces one command: cmdPrefix + prefix + "=name1,name2\n" + suffix + cmdSuffix. For
        /// the list ["A", "", "B"] the name part is "=A,B\n". If the list is empty or every name is
        /// empty, only cmdPrefix + cmdSuffix is produced and regenLayers stays empty.
        /// </summary>
        public void BuildCommands(
            string cmdPrefix,
            string prefix,
            string suffix,
            string cmdSuffix,
            ref System.Collections.ArrayList list,
            bool updateDlg,
            int regenFlags )
        {
            System.Collections.ArrayList regenLayers = new System.Collections.ArrayList();
            // Starts with "=" so the joined list reads as one "=a,b" argument.
            string names = "=";
            string finalCommand = cmdPrefix;

            int l = 0;
            for (int i = 0; i < list.Count; i++)
            {
                // Entries may be ItemNameId objects or plain strings. A string is wrapped with a
                // null id, and any other type throws InvalidCastException here.
                ItemNameId idItem = list[i] as ItemNameId ?? new ItemNameId((string)list[i], ObjectId.Null);
                // Empty names are skipped: they are neither written nor tracked for regen.
                if (idItem.name_.Length > 0)
                {
                    if (l > 0)
                        names += ",";
                    names += idItem.name_;
                    regenLayers.Add(idItem);
                    // After the first name, l is nonzero and serves as the "a name was added"
                    // flag; it decides both the comma and whether the list is emitted.
                    l = names.Length;
                }

                // The list is closed only at the last index. It is still emitted when that last
                // entry is empty, as long as an earlier name was added.
                if ( (i + 1) == list.Count && l > 0 )
                {
                    names += "\n";
                    finalCommand += prefix + names + suffix;
                }
            }
            finalCommand += cmdSuffix;

            // regenLayers holds exactly the entries whose names were written, with their ids,
            // which is what Send counts and FilterFromQueue checks.
            this.Add(finalCommand, updateDlg, regenLayers, regenFlags);
        }

        /// <summary>
        /// Pairs a displayed name with its database id; ObjectId.Null means the item is tracked by
        /// name only.
        /// </summary>
        public class ItemNameId
        {
            public ItemNameId(string name, ObjectId id)
            {
                name_ = name;
                id_ = id;
            }

            public string name_;
            public ObjectId id_;
        }

        /// <summary>
        /// The simplest form: no palette refresh, no regen layers, and regen flags 0.
        /// </summary>
        protected void Add(string command)
        {
            Add(command, false, null, ObjectId.Null, 0);
        }

        protected void Add(
            string command, bool updateDlg, string layerName, ObjectId layerId,
            int regenFlags)
        {
            ArrayList regenLayers = null;
            // A regen list is built only when an id is given, so a name alone records nothing for
            // Send to count or FilterFromQueue to check.
            if (!layerId.IsNull)
            {
                regenLayers = new System.Collections.ArrayList();
                regenLayers.Add(new ItemNameId(layerName, layerId));
            }
            this.CommandAdd(
                new CommandInfo(command, 
                                 layerMgrCtrlId_, updateDlg, bInRibbon_,
                                 layerId,
                                 regenLayers,
                                 regenFlags));
        }

        /// <summary>
        /// The list form passes ObjectId.Null as the command's own layer id and hands over the
        /// caller's regen list unchanged.
        /// </summary>
        protected void Add(
            string command, bool updateDlg,
            ArrayList regenLayers,
            int regenFlags)
        {
            this.CommandAdd(
                new CommandInfo(command,
                                 layerMgrCtrlId_, updateDlg, bInRibbon_,
                                 ObjectId.Null,
                                 regenLayers,
                                 regenFlags));
        }

        /// <summary>
        /// LineWeight values are hundredths of a millimetre. With LWUNITS 1, LineWeight030 (30)
        /// gives 0.01 * 30 = "0.3". With LWUNITS 0, the value is divided by 2540, the number of
        /// hundredths of a millimetre in an inch, so 30 gives about "0.0118110236220472".
        /// </summary>
        protected string LWToString(LineWeight value)
        {
            if ((value == LineWeight.ByLayer) || (value == LineWeight.ByBlock) || (value == LineWeight.ByLineWeightDefault))
                return "_default";

            // If reading LWUNITS raises an AutoCAD runtime error, units stays 1 and millimetres
            // are used.
            short units = 1;
            try
            {
                units = (short) Application.GetSystemVariable("lwunits");
            }
            catch (Autodesk.AutoCAD.Runtime.Exception ex)
            {
                ErrorStatus retCode = ex.ErrorStatus;
            }
            if (units == 0)
            {
                double dVal = (int)value / 2540.0;
                // InvariantCulture keeps a period as the decimal separator under every locale, so
                // the text reaches the command line in the same form.
                return dVal.ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                return (0.01 * ((int)value)).ToString(CultureInfo.InvariantCulture);
            }
        }

        protected bool regenmode()
        {
            // many commands (not just Freeze)
            // are ridiculously slow
            // if they are allowed to regen the drawing.
            //
            // Will examine regenmode and
            // if 0, set regen to manual;
            // if 1, let the command "do its thing".
            bool retVal = true;
            // The result defaults to true, so if REGENMODE cannot be read, freezing and thawing
            // never add a regen flag.
            try
            {
                // Going through ToString before parsing accepts whatever boxed integer type the
                // system variable returns; only the value 1 counts as on.
                retVal = int.Parse(Application.GetSystemVariable("REGENMODE").ToString()) == 1;
            }
            catch (Autodesk.AutoCAD.Runtime.Exception)
            {
            }
            return retVal;
        }

    }
}
