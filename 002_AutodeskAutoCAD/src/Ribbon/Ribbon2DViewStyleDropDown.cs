/*
 * Once initialized, this data-bound ribbon drop-down registers itself as the style object of the
 * 2D views command bindings, replacing any earlier value.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public class Ribbon2DViewStyleDropDown : RibbonDataBoundDropDown
    {
        public Ribbon2DViewStyleDropDown() :base()
        {
        }


        protected override void OnInitialized(object sender, EventArgs e)
        {
            // Base initialization finishes before the drop-down is handed over.
            base.OnInitialized(sender, e);
            Application.UIBindings.Views2DCommands.StyleObject = this;
        }
    }
}
