using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog
{
    /// <summary>
    /// Hwtuner dialog interface type for known graphics hardware issue.
    /// </summary>
    /// <remarks>See dd:HWTuner spec for details.</remarks>
    internal interface IHardwareDialog
    {
        /// <summary>
        /// Gets or sets the OSID for this instance.
        /// </summary>
        int OSID { get; set; }

        /// <summary>
        /// Gets or sets the CardID for this instance.
        /// </summary>
        int CardID { get; set; }

        /// <summary>
        /// Gets or sets whether the user wants to check the known graphics hardware issue each time
        /// AutoCAD starts.
        /// </summary>
        bool DoNotCheckOnStartup { get; set; }

        /// <summary>
        /// Gets a command that closes the dialog.
        /// </summary>
        ICommand Cm_Close { get; }

        /// <summary>
        /// Gets a command that brings user the info center topic related to this issue.
        /// </summary>
        ICommand Cm_Info { get; }

        /// <summary>
        /// Gets a command used to browse to the CardDatabase. 
        /// </summary>
        /// <remarks>
        /// <see cref="Autodesk.AutoCAD.Windows.ToolTips.DatabaseWarningToolTip"/>
        /// </remarks>
        ICommand Cm_BrowseToCardDatabase { get; }
    }
}
