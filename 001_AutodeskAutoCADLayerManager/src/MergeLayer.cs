using System;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Merges the selected layers of the palette into one: the objects of the others move to
    /// it and the others are removed. The layer kept is the first selected one that cannot
    /// be removed (layer 0, Defpoints, the current layer, a dependent layer), else the first
    /// selected one.
    /// </summary>
    internal class MergeLayer
    {
        private int layerMgrCtrlId_;
        private Boolean bInRibbon_;
        private Boolean bTilemode_;
        private ArrayList layers_;
        private String targetLayer_;

        public MergeLayer(int layerMgrCtrlId, Boolean bInRibbon, Boolean bTilemode)
        {
            layerMgrCtrlId_ = layerMgrCtrlId;
            bInRibbon_ = bInRibbon;
            bTilemode_ = bTilemode;
            layers_ = new ArrayList();
        }

        public void Collect(LayerRecordImmediate lr, Boolean bSelected)
        {
            if (!bSelected)
                return;

            String name = (String)lr.Name;
            bool bKeep = lr.IsDependent
                || (AbstractRecord.StatusType)lr.IsUsed == AbstractRecord.StatusType.kCurrent
                || (AbstractRecord.StatusType)lr.IsUsed == AbstractRecord.StatusType.kVPCurrent
                || SymbolUtilityServices.GetLayerZeroId(lr.Database) == lr.ObjectId
                || SymbolUtilityServices.GetLayerDefpointsId(lr.Database) == lr.ObjectId;

            if (bKeep)
            {
                if (targetLayer_ == null)
                    targetLayer_ = name;
                return;
            }
            layers_.Add(new CommandPiper.ItemNameId(name, lr.ObjectId));
        }

        public void Send()
        {
            if (targetLayer_ == null && layers_.Count > 0)
            {
                targetLayer_ = ((CommandPiper.ItemNameId)layers_[0]).name_;
                layers_.RemoveAt(0);
            }
            if (targetLayer_ == null || layers_.Count == 0)
                return;

            CommandStringer cmdStrer = new CommandStringer();
            cmdStrer.LayerMerge(targetLayer_);

            CommandPiper cp = new CommandPiper(layerMgrCtrlId_, bInRibbon_);
            cp.BuildCommands(cmdStrer.CmdPrefix, cmdStrer.Prefix, cmdStrer.Suffix, cmdStrer.CmdSuffix, ref layers_, true, 0);
            cp.Send();
        }
    }
}
