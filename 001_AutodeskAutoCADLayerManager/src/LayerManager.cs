/*
 * Two property editors open AutoCAD dialogs to edit a layer's color and its transparency. Each
 * editor receives the value by ref and replaces it only when the dialog returns OK. On OK the
 * method returns true; otherwise it returns false and leaves the value unchanged.
 */
using System;
using System.Windows;
using System.Windows.Forms;
using Microsoft.Win32;
using Autodesk.AutoCAD.Colors;

using AcWin = Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// This class implements a simple property editor that invokes the standard
    /// AutoCAD color dialog box when its ShowDialog method is invoked
    /// </summary>

    internal class ColorPropertyEditor : DialogPropertyEditor
    {
        public override bool ShowDialog(IWin32Window owner, ref object valueBeingEdited)
        {
            Autodesk.AutoCAD.Colors.Color color =
                (valueBeingEdited as Autodesk.AutoCAD.Colors.Color);

            // Any incoming value that is not a Color, including null, opens the dialog on ByLayer
            // with index 0.
            if (color == null)
                color = Autodesk.AutoCAD.Colors.Color.FromColorIndex(ColorMethod.ByLayer, 0);

            AcWin.ColorDialog dlg = new AcWin.ColorDialog();
            // With ByBlock/ByLayer hidden, the user can only choose from the ACI, true color and
            // color book tabs set below.
            dlg.IncludeByBlockByLayer = false;
                            
            AcWin.ColorDialog.ColorTabs tabs = AcWin.ColorDialog.ColorTabs.ACITab | 
                                               AcWin.ColorDialog.ColorTabs.TrueColorTab | 
                                               AcWin.ColorDialog.ColorTabs.ColorBookTab;
            dlg.SetDialogTabs(tabs);
            dlg.Color = color;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                valueBeingEdited = dlg.Color;
                
                return true;
            }
            
            return false;
        }
    }


    internal class TransparencyPropertyEditor : DialogPropertyEditor
    {
        public override bool ShowDialog(IWin32Window owner, ref object valueBeingEdited)
        {
            uint percent = 0;
            try
            {
                // Any conversion failure, such as a non-numeric string, is swallowed, so the
                // dialog starts at 0 percent.
                percent = Convert.ToUInt32(valueBeingEdited);
            }
            catch {}

            AcWin.LayerTransparencyDialog dlg = new AcWin.LayerTransparencyDialog();
            dlg.Percent = percent;

            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // The result is written back as a string, so 40 percent becomes "40" rather than a
                // number.
                valueBeingEdited = Convert.ToString(dlg.Percent);
                return true;
            }

            return false;
        }

    }

}
