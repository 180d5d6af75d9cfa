/*
 * Checks, each time its drop-down closes, whether making the chosen section or detail view style
 * current is vetoed. On a veto it invalidates that style's effective property, both the property
 * and its entry, then writes back the Current value it read on closing and shows a warning. The
 * section check runs first, and the detail check runs only when the section check is not vetoed.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

namespace Autodesk.AutoCAD.Ribbon
{
    public class Ribbon2DViewStyleCombo : RibbonCombo
    {
        public Ribbon2DViewStyleCombo() : base()
        {
            base.DropDownClosed += new EventHandler<EventArgs>(OpenViewStyleList_Closed);
        }

        private void OpenViewStyleList_Closed(object sender, EventArgs e)
        {
            // This is read before the veto checks and assigned back below when a veto applies.
            object current = base.Current;

            if(Application.UIBindings.Views2DCommands.isVetoSetCurrentSectionViewStyle())
            {
                // The collection and the named entry must both be non-null. Otherwise only Current
                // is reset and the warning is shown.
                if (Application.UIBindings.EffectivePropertySource.EffectiveProperties != null && Application.UIBindings.EffectivePropertySource.EffectiveProperties["SectionViewStyle"] != null)
                {
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.InvalidateProperty("SectionViewStyle");
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.Invalidate("SectionViewStyle");
                }
                base.Current = current;
                Application.UIBindings.Views2DCommands.showVetoWarning();
            }
            else if (Application.UIBindings.Views2DCommands.isVetoSetCurrentDetailViewStyle())
            {
                if (Application.UIBindings.EffectivePropertySource.EffectiveProperties != null && Application.UIBindings.EffectivePropertySource.EffectiveProperties["DetailViewStyle"] != null)
                {
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.InvalidateProperty("DetailViewStyle");
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.Invalidate("DetailViewStyle");
                }
                base.Current = current;
                Application.UIBindings.Views2DCommands.showVetoWarning();
            }
        }
    }
}
