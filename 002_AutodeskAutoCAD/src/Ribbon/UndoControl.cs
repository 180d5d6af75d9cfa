/*
 * Quick access toolbar undo and redo buttons that hand their actions to an UndoRedoHandler. Each
 * control waits for its Initialized event, then enables command-handler use and assigns a handler
 * built with itself and a flag.
 */
using System;
using System.Windows;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcWin = Autodesk.Windows;
using AcAp = Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Ribbon
{
    public class QuickAccessUndoControl : AcWin.ToolBars.QuickAccessUndoButton
    {
        public QuickAccessUndoControl()
        {
            Initialized += new EventHandler(QuickAccessUndoControl_Initialized);
        }

        void QuickAccessUndoControl_Initialized(object sender, EventArgs e)
        {
            EnableUsingCommandHandler = true;
            // The boolean is the only difference between the two controls: true here, false in the
            // redo control.
            CommandHandler = new UndoRedoHandler(this, true);
        }
    }

    public class QuickAccessRedoControl : AcWin.ToolBars.QuickAccessRedoButton
    {
        public QuickAccessRedoControl()
        {
            Initialized += new EventHandler(QuickAccessRedoControl_Initialized);
        }

        void QuickAccessRedoControl_Initialized(object sender, EventArgs e)
        {
            EnableUsingCommandHandler = true;
            CommandHandler = new UndoRedoHandler(this, false);
        }
    }
}
