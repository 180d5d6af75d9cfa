/*
 * View model for the dialog that offers to turn hardware acceleration on. On construction it reads
 * the current acceleration state, except in the designer. The command sets acceleration on, closes
 * the view through the base class event, and then writes the settings. Saving sets acceleration
 * and then sets every other feature to whether it is both available and recommended.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using Autodesk.AutoCAD.GraphicsSystem;

namespace Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog
{
    /// <summary>
    /// This is the dialog for when hardware was off, but not on the blacklist.
    /// User can enable HA (it will make note of settings on their system), or cancel
    /// </summary>
    internal class HardwareNotBlacklistedDialogViewModel : HardwareDialogViewModel, IHardwareNotBlacklistedDialog
    {
        /// <summary>
        /// Only want a single "Please Turn On HA" command handed out.
        /// </summary>
        static bool isTurnHWAccelerationClicked = false;

        /// use this for binding to the checkbox
        public static readonly DependencyProperty HardwareAccelerationProperty = DependencyProperty.Register("HardwareAcceleration", typeof(bool), typeof(HardwareNotBlacklistedDialogViewModel), new UIPropertyMetadata(false));
        /// accessor for property
        public bool HardwareAcceleration
        {
            get { return (bool)GetValue(HardwareAccelerationProperty); }
            set { SetValue(HardwareAccelerationProperty, value); }
        }

        /// <summary>
        /// Construct this ViewModel, sets up default behavior
        /// </summary>
        public HardwareNotBlacklistedDialogViewModel()
        {
            // The designer builds this object to render the XAML, so the graphics Configuration is
            // not read there.
            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                Initialize();
            }
        }

        /// <summary>
        /// Set up the viewmodel into a state according to the system hardware and user settings.
        /// </summary>
        private void Initialize()
        {
            Configuration configuration = new Configuration();
            HardwareAcceleration = configuration.IsFeatureEnabled(HardwareFeature.HardwareAcceleration);
        }

        /// <summary>
        /// Save the user settings onto the host.
        /// </summary>
        private void SaveSettings()
        {
            Configuration configuration = new Configuration();

            // convenient to have this as special logic.
            configuration.SetFeatureEnabled(HardwareFeature.HardwareAcceleration, HardwareAcceleration);

            // Save the state for all the other features.
            for (HardwareFeature feature = HardwareFeature.Cull; feature < HardwareFeature.Max; feature++)
            {
                // The two Recommended entries are skipped and are never written here.
                if (feature != HardwareFeature.RecommendedAboveBaseline && feature != HardwareFeature.RecommendedDefault)
                {
                    configuration.SetFeatureEnabled(feature, configuration.IsFeatureAvailable(feature) && configuration.IsFeatureRecommended(feature));
                }
            }

            configuration.SaveSettings();
        }

        #region Commands

		/// <summary>
		/// The flag is static, so only the first read in the whole application gets a command.
		/// Every later read, from any instance, returns null.
		/// </summary>
		public ICommand Cm_TurnHWAccelerationOn
		{
			get
			{
				if (isTurnHWAccelerationClicked)
					return null;

				isTurnHWAccelerationClicked = true;

				return new DelegateCommand(
					() =>
					{
						HardwareAcceleration = true;
						CloseView();
						// The view is closed before the settings are written, and SaveSettings
						// stores the values set in the lines above.
						SaveSettings();
					});
			}
		}
        #endregion
    }
}
