using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog
{
    /// <summary>
    /// Hwtuner dialog interface type for "known graphics hardware issue but card not on blacklist"
    /// </summary>
    internal interface IHardwareNotBlacklistedDialog : IHardwareDialog
    {
        /// <summary>
        /// Gets or sets whether to use hardware acceleration
        /// </summary>
        bool HardwareAcceleration { get; set; }

        /// <summary>
        /// Gets a command used to set hardware acceleration
        /// </summary>
        ICommand Cm_TurnHWAccelerationOn { get; }

    }
}
