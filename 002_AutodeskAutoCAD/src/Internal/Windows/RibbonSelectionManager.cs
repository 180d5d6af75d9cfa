using System;
using System.Collections.Generic;
using System.Windows.Interop;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
    internal class RibbonSelectionManager : ICommandEventTarget
    {
        // to be set if the last command executed by the user was a contextual tab element
        // that can trigger this contextual tab.
        private bool bContextualTabElementExecuting = false;
        private ApplicationServices.Document mDoc = null;
        private string mLastContextualCommand = null;
        private RibbonPaletteSet mRibbonPaletteSet;

        public RibbonSelectionManager(RibbonPaletteSet ps)
        {
            mRibbonPaletteSet = ps;
        }

        public void Initialize()
        {
            CommandEventReactor.Instance.Add(this);
            // track characters typed by user.
            CommandThroat.InputCharactersQueued += new InputCharactersQueuedEventHandler(CommandThroat_InputCharactersQueued);
            Autodesk.Windows.ComponentManager.PreviewExecute += new EventHandler(ComponentManager_PreviewExecute);
        }

        public void Uninitialize()
        {
            CommandEventReactor.Instance.Remove(this);
            CommandThroat.InputCharactersQueued -= new InputCharactersQueuedEventHandler(CommandThroat_InputCharactersQueued);
            Autodesk.Windows.ComponentManager.PreviewExecute -= new EventHandler(ComponentManager_PreviewExecute);
        }

        void ComponentManager_PreviewExecute(object sender, EventArgs args)
        {
            // this event can be triggered by all ribbonitems, so we can't 
            // assume that the sender is contextual tab element.
            RibbonItem item = sender as RibbonItem;
            bContextualTabElementExecuting = IsItemFromSelectionTriggeredContextualTab(item);
        }

        private bool IsItemFromSelectionTriggeredContextualTab(RibbonItem item)
        {
            if (item == null || mRibbonPaletteSet == null || mRibbonPaletteSet.RibbonControl == null)
            {
                return false;
            }

            // if the RibbonItem is from selection triggered contextual tabs, bContextualTabElementExecuting will be set.
            // otherwise it is reset.
            RibbonControl rc = mRibbonPaletteSet.RibbonControl;
            foreach (RibbonTab rt in rc.Tabs)
            {
                // only care about contextual tabs
                if (rt.IsContextualTab && !mRibbonPaletteSet.NonSelectionBasedContextualTabs.Contains(rt.Id))
                {
                    foreach (RibbonPanel rp in rt.Panels)
                    {
                        // ribbon item can be in a RibbonList, RibbonRowPanel or RibbonSplitButton
                        if (rp.Source != null)
                        {
                            foreach (RibbonItem ri in rp.Source.Items)
                            {
                                if (Object.ReferenceEquals(ri, item))
                                {
                                    return true;
                                }
                                // find all items if its type is RibbonList
                                if (ri is RibbonList)
                                {
                                    RibbonList ril = ri as RibbonList;
                                    foreach (RibbonItem rli in ril.Items)
                                    {
                                        if (Object.ReferenceEquals(rli, item))
                                        {
                                            return true;
                                        }
                                    }
                                    continue;
                                }
                                // find all items if its type RibbonPanelRow
                                if (ri is RibbonRowPanel)
                                {
                                    RibbonRowPanel rrp = ri as RibbonRowPanel;
                                    foreach (RibbonItem rii in rrp.Items)
                                    {
                                        if (Object.ReferenceEquals(rii, item))
                                        {
                                            return true;
                                        }
                                        if (rii is RibbonSplitButton)
                                        {
                                            RibbonSplitButton rsb = rii as RibbonSplitButton;
                                            foreach (RibbonItem rsbi in rsb.Items)
                                            {
                                                if (Object.ReferenceEquals(rsbi, item))
                                                {
                                                    return true;
                                                }
                                            }
                                        }
                                    }
                                    continue;
                                }
                                // find all items if its type is RibbonSplitButton
                                if (ri is RibbonSplitButton)
                                {
                                    RibbonSplitButton rrb = ri as RibbonSplitButton;
                                    foreach (RibbonItem rb in rrb.Items)
                                    {
                                        if (Object.ReferenceEquals(rb, item))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }

        private void CommandThroat_InputCharactersQueued(object sender, InputCharactersQueuedEventArgs e)
        {
            // Get notified when characters are typed into the commandline.
            // Keep track of the last buffer of characters typed during the lifetime
            // of the document so that it can be used when the Contextual Tab Element 
            // command completes to determine whether the initial selection can 
            // continue to the following command or not.

            if ((GetRibbonSelectMode() && ApplicationServices.Application.UIBindings.Collections.Selection.Count > 0) ||
                ApplicationServices.Application.UIBindings.ActiveCommands.AllCommands != null)
            {
                ApplicationServices.Document doc = (ApplicationServices.Document)sender;

                if (mDoc == doc)
                {
                    mLastContextualCommand += e.Characters.ToUpperInvariant();
                }
                else
                {
                    mLastContextualCommand = e.Characters.ToUpperInvariant();
                }
                mDoc = doc;
            }
            else
            {
                mLastContextualCommand = null;
                mDoc = null;
            }
        }

        public void CommandWillStart(ApplicationServices.Document doc, string commandName)
        {
            if (GetRibbonSelectMode() && doc != null)
            {
                if (bContextualTabElementExecuting && mDoc == doc)
                {
                    // Detect whether continuation should be enabled.
                    if (mLastContextualCommand != null)
                    {
                        if (String.Compare(commandName, "SETVAR", true) == 0)
                        {
                            commandName = Utils.SysVarInProgress;
                        }

                        if (mLastContextualCommand.IndexOf(commandName.ToUpperInvariant()) != -1)
                        {
                            ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
                        }
                    }
                }
            }

            // reset the flags.
            mDoc = null;
            mLastContextualCommand = null;
            bContextualTabElementExecuting = false;
        }

        public void CommandEnded(ApplicationServices.Document doc, string commandName)
        {
        }

        public void CommandCancelled(ApplicationServices.Document doc, string commandName)
        {
        }

        public void CommandFailed(ApplicationServices.Document doc, string commandName)
        {
        }

        public static bool GetRibbonSelectMode()
        {
            object vRibbonSelectMode = ApplicationServices.Core.Application.GetSystemVariable("RIBBONSELECTMODE");
            return ((short)vRibbonSelectMode == 1);
        }
    }
}
