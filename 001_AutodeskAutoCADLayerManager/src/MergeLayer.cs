using System;
using System.Collections;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// Merges the selected layers of the palette: their names go to the host's layer-merge
    /// command, whose own prompt asks the user for the target layer. Layers that cannot be
    /// removed (layer 0, Defpoints, the current layer, a dependent layer) are left out.
    /// </summary>
    internal class MergeLayer
    {
        private int layerMgrCtrlId_;
        private Boolean bInRibbon_;
        private Boolean bTilemode_;
        private ArrayList layers_;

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
                return;
            layers_.Add(name);
        }

        // sent as it is, not through CommandPiper: its command reactors follow only -LAYER and VPLAYER
        public void Send()
        {
            if (layers_.Count == 0)
                return;

            CommandStringer cmdStrer = new CommandStringer();
            cmdStrer.LayerMerge(layers_);
            Application.DocumentManager.MdiActiveDocument.SendStringToExecute(cmdStrer.Command, true, false, false);
        }
    }
}
