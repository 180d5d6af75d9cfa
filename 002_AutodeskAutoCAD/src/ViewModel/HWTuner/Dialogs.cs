/*
 * Entry point that picks the hardware dialog to show, gives its view model the OS and card IDs,
 * and shows it as a modal window. It also holds the placeholder replacement that both dialogs use
 * when they load.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog;

namespace Autodesk.AutoCAD.ViewModel.HWTuner
{
    /// <summary>
    /// Entry points for the hardware startup dialogs.
    /// </summary>
    public static class Dialogs
    {
        /// <summary>
        /// Shows the dialog matching the hardware state as a modal window.
        /// </summary>
        public static void InvokeHardwareDialogs(bool hardwareBlacklisted, int osID, int cardID)
        {
            Window dialog = null;
            if (hardwareBlacklisted)
            {
                dialog = new HardwareBlacklisted();
            }
            else
            {
                dialog = new HardwareOffNotBlacklisted();
            }

            // The IDs are set before the window is shown, because the modal call blocks and the
            // commands read OSID and CardID.
            IHardwareDialog model = dialog.DataContext as IHardwareDialog;
            if (model != null)
            {
                model.OSID = osID;
                model.CardID = cardID;
            }

            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModalWindow(dialog);
        }

        /// <summary>
        /// Replaces each text with its counterpart in every run of the text block.
        /// </summary>
        public static void ReplaceText(TextBlock input, string[] textToReplace, string[] newText)
        {
            // If the two arrays differ in length, the text block is left unchanged.
            if (textToReplace.Length != newText.Length)
            {
                return;
            }

            // Only top-level inlines that are Run objects are changed. Text inside other inlines,
            // such as a Hyperlink, is skipped.
            for (int i = 0; i < input.Inlines.Count; i++)
            {
                Run run = input.Inlines.ElementAt(i) as Run;
                if (run != null)
                {
                    for (int j = 0; j < textToReplace.Length; j++)
                    {
                        // Pairs are applied in order, so later pairs also see the output of
                        // earlier ones. For example, "%PRODUCTNAME% by %COMPANYNAME%" with the
                        // replacements X and Y becomes "X by Y".
                        run.Text = run.Text.Replace(textToReplace[j], newText[j]);
                    }
                }
            }
        }
    }
}
