/*
 * Isolates a chosen set of layers: the caller passes every layer record through Collect, marking
 * which ones are selected, and then calls Send once. Collect sorts names and ids into kept and
 * isolated lists and sets each record's flags while SkipSend is raised. Send then issues the
 * matching commands through one CommandPiper in a fixed order: thaw and turn on the kept layers,
 * change the current layer if needed, and then apply the isolation mode. The mode comes from the
 * ISO_Vpfreeze profile value read in the constructor. Mode 0 turns other layers off, mode 1
 * freezes them in the current viewport and mode 2 locks them.
 */
using System;
using System.Collections;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Acdb = Autodesk.AutoCAD.DatabaseServices;
using Acap = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.LayerManager
{
    internal class IsolateLayer
    {
        private int layerMgrCtrlId_;
        private Boolean bInRibbon_;
        private Boolean bTilemode_;
        /// <summary>
        /// Isolation mode, 0, 1 or 2. For any other value, unselected layers are left alone in
        /// Collect and Send skips the isolation step, though selected layers are still thawed and
        /// turned on.
        /// </summary>
        private int nISOVpState_;
        private ArrayList layerOnNames_;
        private ArrayList layerOffNames_;
        private ObjectIdCollection layerOnIds_;
        private ObjectIdCollection layerOffIds_;
        /// <summary>
        /// Name of the first layer passed to Collect as selected. It becomes the new current layer
        /// only when the current layer is among the unselected ones.
        /// </summary>
        private String firstSelectedLayer_;
        /// <summary>
        /// Set by Collect when an unselected layer reports IsUsed as kCurrent, which means the
        /// current layer is about to be isolated away.
        /// </summary>
        private Boolean bSwitchCLayer_;

        public IsolateLayer(int layerMgrCtrlId, Boolean bInRibbon, Boolean bTilemode)
        {
            layerMgrCtrlId_ = layerMgrCtrlId;
            bInRibbon_ = bInRibbon;
            bTilemode_ = bTilemode;
            layerOnNames_ = new ArrayList();
            layerOffNames_ = new ArrayList();
            layerOnIds_ = new Acdb.ObjectIdCollection();
            layerOffIds_ = new Acdb.ObjectIdCollection();
            // The profile value is read first so that the tilemode check below can lower it.
            nISOVpState_ = ReadISO_Vpfreeze();
            bSwitchCLayer_ = false;

            // Reset back to 0 when
            // 1. IsolateLayer uses viewport freeze option while in tilemode
            // 2. CVPORT < 2
            short sCVPORT = (short)Acap.GetSystemVariable("CVPORT");
            // Mode 1 needs a paper-space viewport, so in tilemode or with CVPORT 1 it falls back
            // to mode 0. For example, a profile value of 1 with CVPORT 1 turns the other layers
            // off instead of freezing them in the viewport.
            if (bTilemode_ || sCVPORT == 1)
            {
                if (nISOVpState_ == 1)
                    nISOVpState_ = 0;
            }
        }

        /// <summary>
        /// Call once per layer before Send. Passing the same layer twice adds it to the lists
        /// twice.
        /// </summary>
        public void Collect(LayerRecordImmediate lr, Boolean bSelected)
        {
            // Collect the layer names and object ids
            if (bSelected)
            {
                layerOnNames_.Add((String)lr.Name);
                layerOnIds_.Add(lr.ObjectId);
                if (firstSelectedLayer_ == null)
                    firstSelectedLayer_ = (String)lr.Name;
            }
            else
            {
                if ((AbstractRecord.StatusType)lr.IsUsed == AbstractRecord.StatusType.kCurrent)
                    bSwitchCLayer_ = true;
                layerOffNames_.Add((String)lr.Name);
                layerOffIds_.Add(lr.ObjectId);
            }

            // Set the layer on/off/freeze/lock flag
            lr.SkipSend = true;
            if (bSelected)
            {
                lr.IsOn = true;
                lr.IsFrozen = false;
                // Selected layers are unlocked only in lock mode, and have their current-viewport
                // freeze cleared only in viewport mode, so each mode undoes just its own effect on
                // kept layers.
                if (nISOVpState_ == 2)
                    lr.IsLocked = false;
                if (nISOVpState_ == 1)
                    lr.ViewportVisibilityCurrent = false;
            }
            else
            {
                switch (nISOVpState_)
                {
                    case 0:
                        lr.IsOn = false;
                        break;
                    case 1:
                        lr.ViewportVisibilityCurrent = true;
                        break;
                    case 2:
                        lr.IsLocked = true;
                        break;
                    default:
                        break;
                }
            }
            lr.SkipSend = false;
        }

        public void Send()
        {
            // When the current layer stays visible, firstSelectedLayer_ is cleared so that no
            // LayerCurrent command is sent.
            if (!bSwitchCLayer_)
                firstSelectedLayer_ = null; // No need to switch current layer

            CommandPiper cp = new CommandPiper(layerMgrCtrlId_, bInRibbon_);
            // Kept layers are thawed and turned on before LayerCurrent, and LayerCurrent comes
            // before the mode 0 command that turns layers off. That order means the old current
            // layer is no longer current by the time it is switched off.
            cp.LayerFrozen(false, layerOnNames_, layerOnIds_);
            cp.Send();
            cp.LayerOn(true, layerOnNames_);
            cp.Send();
            if (firstSelectedLayer_ != null)
            {
                cp.LayerCurrent(firstSelectedLayer_);
                cp.Send();
            }

            switch (nISOVpState_)
            {
                case 0:
                    cp.LayerOn(false, layerOffNames_);
                    cp.Send();
                    break;
                case 1:
                    cp.VplayerFrozen(false, CommandPiper.VPType.kCUR, layerOnNames_, layerOnIds_);
                    cp.Send();
                    cp.VplayerFrozen(true, CommandPiper.VPType.kCUR, layerOffNames_, layerOffIds_);
                    cp.Send();
                    break;
                case 2:
                    cp.LayerLocked(false, layerOnNames_);
                    cp.Send();
                    cp.LayerLocked(true, layerOffNames_);
                    cp.Send();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns 0 when there is no HostApplicationServices.Current or the Dialogs section has no
        /// LayerTools subsection. If LayerTools exists but has no ISO_Vpfreeze entry, ReadProperty
        /// supplies its default of 1.
        /// </summary>
        private int ReadISO_Vpfreeze()
        {
            int nISOVpState = 0; // Make sure that the default value = 0 here

            // Check if there is a user profile
            if(HostApplicationServices.Current != null)
            {
                // Read the user profile
                IConfigurationSection cs1 = Acap.UserConfigurationManager.OpenCurrentProfile();
                IConfigurationSection cs2 = cs1.OpenSubsection("Dialogs");
                if(cs2.ContainsSubsection("LayerTools"))
                {
                    IConfigurationSection cs3 = cs2.OpenSubsection("LayerTools");
                    Object isoVpStateObj = cs3.ReadProperty("ISO_Vpfreeze", 1);
                    nISOVpState = (int)isoVpStateObj;
                }
            }

            return nISOVpState;
        }
    }
}
