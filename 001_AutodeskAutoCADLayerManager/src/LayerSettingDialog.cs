/*
 * Shows and edits the layer settings: new-layer evaluation and notification, isolated-layer
 * viewport behaviour with a fading slider, and the dialog's own options. The constructor builds
 * the designer controls, hosts the WPF slider and loads images. OnLoad recreates the color combo,
 * fills the three groups from system variables, the user profile and LayerUtilities, then
 * registers help topics. The OK click writes every group back; Cancel writes nothing.
 * m_nISOVpState carries the isolation choice between the radio handlers and the profile, and the
 * static overrideBg_ holds the viewport background color shared by all instances.
 */
#pragma warning disable 1591

using System;
using System.Text;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Interop;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Color = Autodesk.AutoCAD.Colors.Color;

namespace Autodesk.AutoCAD.LayerManager
{
	[ConfigurationSectionName("LayerSettingDialog")]
	public class LayerSettingDialog : System.Windows.Forms.Form
	{
		#region Private Variables
		private System.ComponentModel.Container components = null;

		#region Help IDCs
		// Help IDCs, please don't change
		private const string HIDC_LAYERMANAGER_NEW_LAYER_NOTIFICATION = "HIDC_LAYERMANAGER_NEW_LAYER_NOTIFICATION";
		/// <summary>
		/// Each key equals its own name and is paired with one control in InitializeHelpProvider.
		/// </summary>
		private const string HIDC_LAYERMANAGER_EVALUATE_ICON = "HIDC_LAYERMANAGER_EVALUATE_ICON";
		private const string HIDC_LAYERMANAGER_EVALUATE = "HIDC_LAYERMANAGER_EVALUATE";
		private const string HIDC_LAYERMANAGER_EVALUATE_XREF = "HIDC_LAYERMANAGER_EVALUATE_XREF";
		private const string HIDC_LAYERMANAGER_EVALUATE_ALL = "HIDC_LAYERMANAGER_EVALUATE_ALL";
		private const string HIDC_LAYERMANAGER_NOTIFY_ICON = "HIDC_LAYERMANAGER_NOTIFY_ICON";
		private const string HIDC_LAYERMANAGER_NOTIFY = "HIDC_LAYERMANAGER_NOTIFY";
		private const string HIDC_LAYERMANAGER_NOTIFY_OPEN = "HIDC_LAYERMANAGER_NOTIFY_OPEN";
		private const string HIDC_LAYERMANAGER_NOTIFY_SAVE = "HIDC_LAYERMANAGER_NOTIFY_SAVE";
		private const string HIDC_LAYERMANAGER_NOTIFY_ATTACH = "HIDC_LAYERMANAGER_NOTIFY_ATTACH";
		private const string HIDC_LAYERMANAGER_NOTIFY_INSERT = "HIDC_LAYERMANAGER_NOTIFY_INSERT";
		private const string HIDC_LAYERMANAGER_NOTIFY_RESTORE = "HIDC_LAYERMANAGER_NOTIFY_RESTORE";
		private const string HIDC_LAYERMANAGER_DISPLAY_ALERT = "HIDC_LAYERMANAGER_DISPLAY_ALERT";
		private const string HIDC_LAYERMANAGER_LOCKFADE = "HIDC_LAYERMANAGER_LOCKFADE";
		private const string HIDC_LAYERMANAGER_LOCKFADE_OFF = "HIDC_LAYERMANAGER_LOCKFADE_OFF";
		private const string HIDC_LAYERMANAGER_LOCKFADE_PAPERSPACE_OFF = "HIDC_LAYERMANAGER_LOCKFADE_PAPERSPACE_OFF";
		private const string HIDC_LAYERMANAGER_LOCKFADE_VPFREEZE = "HIDC_LAYERMANAGER_LOCKFADE_VPFREEZE";
		private const string HIDC_LAYERMANAGER_APPLY_FILTER = "HIDC_LAYERMANAGER_APPLY_FILTER";
		private const string HIDC_LAYERMANAGER_INDICATE_LAYERS_IN_USE_CHECKBOX = "HIDC_LAYERMANAGER_INDICATE_LAYERS_IN_USE_CHECKBOX";
		private const string HIDC_LAYERMANAGER_VIEWPORTCOLOR = "HIDC_LAYERMANAGER_VIEWPORTCOLOR";
		#endregion

		#region Work Value Definition
		// Bit values
		private const short kEvalNewLayer = 0;
		/// <summary>
		/// Values of LAYEREVAL. They are compared with == rather than masked; kEvalNewLayer (0) is
		/// what gets stored when the evaluate checkbox is off.
		/// </summary>
		private const short kEvalXrefOnly = 1;
		private const short kEvalAllNew = 2;

		/// <summary>
		/// Distinct bits of LAYERNOTIFY, OR-ed together on save. The sign of the whole value
		/// carries the separate notification checkbox, so the bits are always tested on the
		/// absolute value.
		/// </summary>
		private const short kNotifyOnPlot = 1;
		private const short kNotifyOnOpen = 2;
		private const short kNotifyOnAttRldXref = 4;
		private const short kNotifyOnRestore = 8;
		private const short kNotifyOnSave = 16;
		private const short kNotifyOnInsert = 32;
		#endregion
		#endregion

		#region Constructor
		/// <summary>
		/// InitializeComponent must run first: it creates sliderHost_, which InitializeFadeSlider
		/// fills, and the icon labels that LoadAllImages assigns.
		/// </summary>
		public LayerSettingDialog()
		{
			InitializeComponent();
			InitializeFadeSlider();
			LoadAllImages();
		}

		/// <summary>
		/// Splits one resource strip into imageList1_, with fuchsia pixels made transparent;
		/// overrideBg__DrawItem draws its index 39 for the choose-color entry. The icon is taken at
		/// 16x16 and the same bitmap is shared by both labels.
		/// </summary>
		private void LoadAllImages()
		{
			imageList1_ = new ImageList();
			imageList1_.ColorDepth = ColorDepth.Depth24Bit;
			imageList1_.TransparentColor = System.Drawing.Color.Fuchsia;
			imageList1_.Images.AddStrip((Bitmap)GlobalResources.GetObject("ListView_Images"));

			Icon iconSnap = new Icon(GlobalResources.GetObject("acaddwg") as Icon, new Size(16, 16));
			iconLabel1_.Image = iconLabel2_.Image = Bitmap.FromHicon(iconSnap.Handle);
		}

		/// <summary>
		/// Each load replaces the combo with a new, empty one. InitDialogSettingGroup can then add
		/// its fixed items without duplicating entries left from an earlier load. Layout and
		/// position come from the form's resources under the control's name.
		/// </summary>
		private void InitializeOwnerDrawComboBox()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerSettingDialog));

			// Delete exist owner draw combo box if possible
			if (null != vpOverrideBgColorComboCtrl_)
			{
				dlgSettingGroup_.Controls.Remove(vpOverrideBgColorComboCtrl_);
				vpOverrideBgColorComboCtrl_.Dispose();
				vpOverrideBgColorComboCtrl_ = null;
			}

			// Create new owner draw combo box
			vpOverrideBgColorComboCtrl_ = new OwnerDrawComboBox();
			dlgSettingGroup_.Controls.Add(vpOverrideBgColorComboCtrl_);
			this.vpOverrideBgColorComboCtrl_.FormattingEnabled = true;
			resources.ApplyResources(this.vpOverrideBgColorComboCtrl_, "vpOverrideBgColorComboCtrl_");
			this.vpOverrideBgColorComboCtrl_.Name = "vpOverrideBgColorComboCtrl_";
		}
		#endregion

		#region Override
		/// <summary>
		/// Order matters: the combo has to exist before InitDialogSettingGroup fills it and before
		/// InitializeHelpProvider registers it for help.
		/// </summary>
		protected override void OnLoad(System.EventArgs e)
		{
			CenterToScreen();
			base.OnLoad(e);

			// Uncheck Use Owner draw and recreate owner draw combo box manually
			InitializeOwnerDrawComboBox();

			InitNewLayerSettingGroup();
			InitIsoLayerSettingGroup();
			InitDialogSettingGroup();

			// Load Help provider
			InitializeHelpProvider();
		}

		#region HelpProvider
		/// <summary>
		/// Builds the provider only once per instance; any later load returns early and keeps the
		/// controls registered the first time.
		/// </summary>
		private void InitializeHelpProvider()
		{
			// The help provider may already be created after a undo or redo of layout deletion
			if (null != helpProvider_)
				return;

			// Create new help provider
			helpProvider_ = new Internal.Forms.HelpProvider();
			helpProvider_.HelpTopic = "LayerSettingsDialog";

			// Add IDC & related controls to help provider
			helpProvider_.Add(newLyNotifyChkBtn_, HIDC_LAYERMANAGER_NEW_LAYER_NOTIFICATION);
			helpProvider_.Add(iconLabel2_, HIDC_LAYERMANAGER_EVALUATE_ICON);
			helpProvider_.Add(evaNewLyAddChkBtn_, HIDC_LAYERMANAGER_EVALUATE);
			helpProvider_.Add(evaNewXrefLyRadBtn_, HIDC_LAYERMANAGER_EVALUATE_XREF);
			helpProvider_.Add(evaAllNewLyRadBtn_, HIDC_LAYERMANAGER_EVALUATE_ALL);
			helpProvider_.Add(iconLabel1_, HIDC_LAYERMANAGER_NOTIFY_ICON);
			helpProvider_.Add(notityNewLyPresChkBtn_, HIDC_LAYERMANAGER_NOTIFY);
			helpProvider_.Add(notifyOnOpenChkBtn_, HIDC_LAYERMANAGER_NOTIFY_OPEN);
			helpProvider_.Add(notifyOnSaveChkBtn_, HIDC_LAYERMANAGER_NOTIFY_SAVE);
			helpProvider_.Add(notifyOnAttRldXrefChkBtn_, HIDC_LAYERMANAGER_NOTIFY_ATTACH);
			helpProvider_.Add(notifyOnInsertChkBtn_, HIDC_LAYERMANAGER_NOTIFY_INSERT);
			helpProvider_.Add(notifyOnRestoreChkBtn_, HIDC_LAYERMANAGER_NOTIFY_RESTORE);
			helpProvider_.Add(dispAlert4LogChkBtn_, HIDC_LAYERMANAGER_DISPLAY_ALERT);
			helpProvider_.Add(vpLockRadBtn_, HIDC_LAYERMANAGER_LOCKFADE);
			helpProvider_.Add(vpOffFreRadBtn_, HIDC_LAYERMANAGER_LOCKFADE_OFF);
			helpProvider_.Add(vpOffRadBtn_, HIDC_LAYERMANAGER_LOCKFADE_PAPERSPACE_OFF);
			helpProvider_.Add(vpFreRadBtn_, HIDC_LAYERMANAGER_LOCKFADE_VPFREEZE);
			helpProvider_.Add(applyLyFlt2TBChkBtn_, HIDC_LAYERMANAGER_APPLY_FILTER);
			helpProvider_.Add(checkBoxLayerUsage_, HIDC_LAYERMANAGER_INDICATE_LAYERS_IN_USE_CHECKBOX);
			helpProvider_.Add(vpOverrideBgColorComboCtrl_, HIDC_LAYERMANAGER_VIEWPORTCOLOR);
		}

		private void helpBtn_OnClick(object sender, System.EventArgs e)
		{
			// Send help event for HTML help link
			helpProvider_.InvokeHelp();
		}
		#endregion

		/// <summary>
		/// okBtn_ has DialogResult.OK, so the form closes after these saves. The cancel path never
		/// reaches them, and OnClosed then reloads the color to drop any pick.
		/// </summary>
		private void okBtn_Click(object sender, System.EventArgs e)
		{
			SaveNewLayerSettingGroup();
			SaveDialogSettingGroup();
			SaveIsoLayerSettingGroup();
		}
		#endregion

		#region New Layer Setting Group
		// Init
		private void InitNewLayerSettingGroup()
		{
			// Get sysvars over values
			short LAYEREVALCTL = (short)Application.GetSystemVariable("LAYEREVALCTL");
			// These values are read as short, and each one is unboxed with a short cast.
			short LAYEREVAL = (short)Application.GetSystemVariable("LAYEREVAL");
			short LAYERNOTIFY = (short)Application.GetSystemVariable("LAYERNOTIFY");

			// Init evaluation state
			ignoreChecked_ = true;
			// ignoreChecked_ stays true while the checkboxes are set, so their CheckedChanged
			// handlers skip UpdateLayerCtrlsEnableState; one call at the end applies the enable
			// state once.
			if ( LAYEREVALCTL == 1 )
				newLyNotifyChkBtn_.Checked = true;
			else
				newLyNotifyChkBtn_.Checked = false;

			// A value of 0 unchecks evaluation, and any other value checks it. The radio picks
			// all-new only for 2; 0, 1 or any other value select xref-only, so a radio is still
			// chosen while disabled.
			evaNewLyAddChkBtn_.Checked = ( LAYEREVAL != kEvalNewLayer );
			if ( LAYEREVAL == kEvalAllNew )
				evaAllNewLyRadBtn_.Checked = true;
			else
				evaNewXrefLyRadBtn_.Checked = true;

			// Init notify state
			if ( LAYERNOTIFY == 0 )
			{
				// With 0 the sign cannot say whether notification was on, so the flag saved by
				// SaveNewLayerSettingGroup decides it (false if absent). A negative value leaves
				// the checkbox as it was.
				using (var section = Application.UserConfigurationManager.OpenDialogSection(this))
					notityNewLyPresChkBtn_.Checked = (bool)section.ReadProperty("LayerNotifyChecked", false);
			}
			else if ( LAYERNOTIFY > 0 )
				notityNewLyPresChkBtn_.Checked = true;

			// Example: -10 becomes 10 = 8 | 2, so restore and open are checked and the other four
			// are cleared.
			LAYERNOTIFY = Math.Abs(LAYERNOTIFY);
			notifyOnOpenChkBtn_.Checked = ( ( LAYERNOTIFY & kNotifyOnOpen) != 0);
			notifyOnSaveChkBtn_.Checked = ( ( LAYERNOTIFY & kNotifyOnSave) != 0);
			notifyOnAttRldXrefChkBtn_.Checked = ( ( LAYERNOTIFY & kNotifyOnAttRldXref) != 0);
			notifyOnRestoreChkBtn_.Checked = ( ( LAYERNOTIFY & kNotifyOnRestore) != 0);
			notifyOnInsertChkBtn_.Checked = ( ( LAYERNOTIFY & kNotifyOnInsert) != 0);
			dispAlert4LogChkBtn_.Checked = ( ( LAYERNOTIFY & kNotifyOnPlot) != 0);
			ignoreChecked_ = false;

			UpdateLayerCtrlsEnableState();
		}
		#endregion

		#region Iso Layer Setting Group
		// Property
    private LockedLayerFadingSlider WPFSlider
    {
      // The as-cast yields null when the host has no child or a different one, which is why every
      // use checks WPFSlider for null.
      get { return sliderHost_.Child as LockedLayerFadingSlider; }
      set { sliderHost_.Child = value; }
    }

		// Init
		private void InitIsoLayerSettingGroup()
		{
			// Init value from xml registry
			OperateRegistry(RegistryOperation.Read);

			// Init slider
			if ( null != WPFSlider )
				WPFSlider.Init();

			// Update UI
			UpdateIsoLayerSettingGroup();
			// Load Radio button click event
			LoadRadBtnEvent();
		}

		// Override
		protected override void OnClosed(System.EventArgs e)
		{
			// Handlers are removed before closing. LoadOverrideBg then reloads the static color
			// from LayerUtilities: after OK it matches what was saved, after Cancel it discards a
			// color picked in the dialog.
			UnloadRadBtnEvent();

			base.OnClosed(e);

			// Recover override backgound color
			LoadOverrideBg();
		}

		// Load RadioButton event
		private void LoadRadBtnEvent()
		{
			// All four radios share one handler. InitIsoLayerSettingGroup subscribes only after
			// UpdateIsoLayerSettingGroup, so the initial programmatic checks don't trigger it.
			vpLockRadBtn_.CheckedChanged += new System.EventHandler(IsoStateChanged);
			vpOffFreRadBtn_.CheckedChanged += new System.EventHandler(IsoStateChanged);
			vpFreRadBtn_.CheckedChanged += new System.EventHandler(IsoStateChanged);
			vpOffRadBtn_.CheckedChanged += new System.EventHandler(IsoStateChanged);
		}

		// Unload RadioButton event
		private void UnloadRadBtnEvent()
		{
			// Removing a freshly created delegate works because delegate equality compares target
			// and method.
			vpLockRadBtn_.CheckedChanged -= new System.EventHandler(IsoStateChanged);
			vpOffFreRadBtn_.CheckedChanged -= new System.EventHandler(IsoStateChanged);
			vpFreRadBtn_.CheckedChanged -= new System.EventHandler(IsoStateChanged);
			vpOffRadBtn_.CheckedChanged -= new System.EventHandler(IsoStateChanged);
		}

		// For functionality test only, for dialog developer DO NOT use this method
		private struct RegistryBackup
		{
			/// <summary>
			/// Holds the ISO_Vpfreeze value that was in the profile before this dialog's first
			/// write.
			/// </summary>
			public int iSOVpState;
		}
		RegistryBackup m_RegistryBackup;
		/// <summary>
		/// Set by the first Write so later writes don't overwrite the saved original; cleared by
		/// ClearRegistryBackup and RecoverRegistry.
		/// </summary>
		bool m_bIsRegistryBackuped = false;	// Use to avoid recored registry value from different UI
		/// <summary>
		/// Kept when no LayerTools subsection exists. A read that finds the subsection without the
		/// property gets 1 instead.
		/// </summary>
		int m_nISOVpState = 2;					// 0 for Off, 1 for Freeze, 2 for lock

		// For functionality test only, for dialog developer DO NOT use this method
		internal void RecoverRegistry()
		{
			// Check if registry is backuped
			if ( false == m_bIsRegistryBackuped )
				return;

			// Recover registry value from backup
			m_nISOVpState = m_RegistryBackup.iSOVpState;
			// The backup flag is still true here, so this write restores the value without
			// re-capturing the backup; the flag is cleared right after.
			OperateRegistry(RegistryOperation.Write);

			// Clear up registry backup
			ClearRegistryBackup();
		}

		// For functionality test only, for dialog developer DO NOT use this method
		internal void ClearRegistryBackup()
		{
			// The next Write will capture the profile's then-current value as a new backup.
			m_bIsRegistryBackuped = false;
		}

		private enum RegistryOperation
		{
			Read,
			Write,
		}
		/// <summary>
		/// Read loads m_nISOVpState only when Dialogs/LayerTools exists and otherwise leaves it
		/// unchanged. Write creates LayerTools if needed, backs up once, then stores the field.
		/// Nothing happens without HostApplicationServices.Current.
		/// </summary>
		private void OperateRegistry(RegistryOperation opFlag)
		{
			if ( null != HostApplicationServices.Current )
			{
				IConfigurationSection config = Application.UserConfigurationManager.OpenCurrentProfile();
				IConfigurationSection dialogs = config.OpenSubsection("Dialogs");

				IConfigurationSection layerTools;
				if ( dialogs.ContainsSubsection("LayerTools") )
				{
					layerTools = dialogs.OpenSubsection("LayerTools");
					if ( opFlag == RegistryOperation.Read )
					{
						object value = layerTools.ReadProperty("ISO_Vpfreeze", 1);
						// The stored property is unboxed as int.
						m_nISOVpState = (int)value;
						return;
					}
				}
				else if ( opFlag == RegistryOperation.Read )
					return;
				else
					layerTools = dialogs.CreateSubsection("LayerTools");

				// If registry have not been backuped yest, backup it
				if ( false == m_bIsRegistryBackuped )
				{
					// Read before the write below, so the backup is the previous value, or 1 on a
					// new subsection.
					object iSOVpState = layerTools.ReadProperty("ISO_Vpfreeze", 1);
					m_RegistryBackup.iSOVpState = (int)iSOVpState;

					m_bIsRegistryBackuped = true;
				}

				layerTools.WriteProperty("ISO_Vpfreeze", m_nISOVpState);
			}
		}

		// Update iso layer setting group ctrls
		private void UpdateIsoLayerSettingGroup()
		{
			// vpFreRadBtn_ and vpOffRadBtn_ sit in layOffPanel_, a separate radio group from lock
			// and off/freeze, so every button is set explicitly. 2 selects lock and the slider, 1
			// freeze and 0 off. Any other value checks off/freeze without touching the inner pair.
			if ( 2 == m_nISOVpState )
			{
				vpLockRadBtn_.Checked = true;
				if ( null != WPFSlider )
				  WPFSlider.IsEnabled = true;
				vpOffFreRadBtn_.Checked = false;
				vpFreRadBtn_.Checked = false;
				vpOffRadBtn_.Checked = false;
				layOffPanel_.Enabled = false;
			}
			else
			{
				vpLockRadBtn_.Checked = false;
				if ( null != WPFSlider )
				  WPFSlider.IsEnabled = false;
				vpOffFreRadBtn_.Checked = true;

				layOffPanel_.Enabled = true;
				if ( 0 == m_nISOVpState )
				{
					vpFreRadBtn_.Checked = false;
					vpOffRadBtn_.Checked = true;
				}
				else if ( 1 == m_nISOVpState )
				{
					vpFreRadBtn_.Checked = true;
					vpOffRadBtn_.Checked = false;
				}
			}
		}

		// Radio button click handler
		private void IsoStateChanged(object sender, System.EventArgs e)
		{
			// Unsubscribing stops the programmatic checks in UpdateIsoLayerSettingGroup from
			// re-entering this handler. If neither outer radio is checked at this moment,
			// m_nISOVpState is left unchanged.
			UnloadRadBtnEvent();

			if ( vpLockRadBtn_.Checked )
				m_nISOVpState = 2;
			else if ( vpOffFreRadBtn_.Checked )
			{
				// Example: choosing off/freeze while vpOffRadBtn_ is checked gives 0, and the
				// refresh keeps off selected and enables the panel.
				if ( vpFreRadBtn_.Checked )
					m_nISOVpState = 1;
				else
					m_nISOVpState = 0;
			}
			UpdateIsoLayerSettingGroup();

			LoadRadBtnEvent();
		}

		/// <summary>
		/// Writes the profile (taking the backup on first write) and lets the slider apply its own
		/// value.
		/// </summary>
		private void SaveIsoLayerSettingGroup()
		{
			// Update xml regisetry
			OperateRegistry(RegistryOperation.Write);

			// Update slider
			if ( null != WPFSlider )
				WPFSlider.Apply();
		}

		/// <summary>
		/// sliderHost_ is created by InitializeComponent with a null child; this gives it the
		/// slider that WPFSlider reads back.
		/// </summary>
		private void InitializeFadeSlider()
		{
      WPFSlider = new LockedLayerFadingSlider();
		}
		#endregion

		#region New Layer Setting Group
		// Save Value
		private void SaveNewLayerSettingGroup()
		{
			// LAYEREVALCTL is 1 only when the master checkbox is checked.
			short LAYEREVALCTL=0;
			if ( newLyNotifyChkBtn_.Checked )
			{
				LAYEREVALCTL = 1;
			}
			else
			{
				LAYEREVALCTL = 0;
			}

			// Save
			short LAYEREVAL=0;
			// Unchecked evaluation stores 0 whatever the radios show.
			if ( evaNewLyAddChkBtn_.Checked )
			{
				if ( evaNewXrefLyRadBtn_.Checked )
					LAYEREVAL = kEvalXrefOnly;
				else
					LAYEREVAL = kEvalAllNew;
			}

			// Save
			short LAYERNOTIFY=0;
			if ( notifyOnOpenChkBtn_.Checked )
				LAYERNOTIFY |= kNotifyOnOpen;
			if ( notifyOnSaveChkBtn_.Checked )
				LAYERNOTIFY |= kNotifyOnSave;
			if ( notifyOnAttRldXrefChkBtn_.Checked )
				LAYERNOTIFY |= kNotifyOnAttRldXref;
			if (notifyOnInsertChkBtn_.Checked)
				LAYERNOTIFY |= kNotifyOnInsert;
			if (notifyOnRestoreChkBtn_.Checked)
				LAYERNOTIFY |= kNotifyOnRestore;
			if (dispAlert4LogChkBtn_.Checked)
				LAYERNOTIFY |= kNotifyOnPlot;
			// Example: open and save checked but notification off gives 2 | 16 = 18, stored as
			// -18. If no bits are set, 0 stays 0 and only the profile flag below keeps the
			// checkbox.
			if (! notityNewLyPresChkBtn_.Checked)
				LAYERNOTIFY *= -1;

			// This profile flag is what InitNewLayerSettingGroup reads when LAYERNOTIFY is 0.
			using (var section = Application.UserConfigurationManager.OpenDialogSection(this))
				section.WriteProperty("LayerNotifyChecked",notityNewLyPresChkBtn_.Checked);
			Application.SetSystemVariable("LAYEREVALCTL", LAYEREVALCTL);
			Application.SetSystemVariable("LAYEREVAL", LAYEREVAL);
			Application.SetSystemVariable("LAYERNOTIFY", LAYERNOTIFY);
		}

		// Update Layer ctrls enable state
		private void UpdateLayerCtrlsEnableState()
		{
			// Cascade: master checkbox, then evaluate checkbox, then radios and notify checkbox,
			// then the six event checkboxes. Each level that is off disables everything below it.
			// Only Enabled changes; Checked values stay, so disabled choices are still saved.
			if ( ! newLyNotifyChkBtn_.Checked )
			{
				evaNewLyAddChkBtn_.Enabled = false;

				evaNewXrefLyRadBtn_.Enabled = false;
				evaAllNewLyRadBtn_.Enabled = false;

				notityNewLyPresChkBtn_.Enabled = false;

				notifyOnOpenChkBtn_.Enabled = false;
				notifyOnSaveChkBtn_.Enabled = false;
				notifyOnAttRldXrefChkBtn_.Enabled = false;
				notifyOnInsertChkBtn_.Enabled = false;
				notifyOnRestoreChkBtn_.Enabled = false;
				dispAlert4LogChkBtn_.Enabled = false;

				return;
			}
			else
			{
				evaNewLyAddChkBtn_.Enabled = true;
				if ( ! evaNewLyAddChkBtn_.Checked )
				{
					evaNewXrefLyRadBtn_.Enabled = false;
					evaAllNewLyRadBtn_.Enabled = false;

					notityNewLyPresChkBtn_.Enabled = false;

					notifyOnOpenChkBtn_.Enabled = false;
					notifyOnSaveChkBtn_.Enabled = false;
					notifyOnAttRldXrefChkBtn_.Enabled = false;
					notifyOnInsertChkBtn_.Enabled = false;
					notifyOnRestoreChkBtn_.Enabled = false;
					dispAlert4LogChkBtn_.Enabled = false;

					return;
				}
				else
				{
					evaNewXrefLyRadBtn_.Enabled = true;
					evaAllNewLyRadBtn_.Enabled = true;

					notityNewLyPresChkBtn_.Enabled = true;
					if ( ! notityNewLyPresChkBtn_.Checked )
					{
						notifyOnOpenChkBtn_.Enabled = false;
						notifyOnSaveChkBtn_.Enabled = false;
						notifyOnAttRldXrefChkBtn_.Enabled = false;
						notifyOnInsertChkBtn_.Enabled = false;
						notifyOnRestoreChkBtn_.Enabled = false;
						dispAlert4LogChkBtn_.Enabled = false;

						return;
					}
					else
					{
						notifyOnOpenChkBtn_.Enabled = true;
						notifyOnSaveChkBtn_.Enabled = true;
						notifyOnAttRldXrefChkBtn_.Enabled = true;
						notifyOnInsertChkBtn_.Enabled = true;
						notifyOnRestoreChkBtn_.Enabled = true;
						dispAlert4LogChkBtn_.Enabled = true;

						return;
					}
				}
			}
		}

		// CheckedChanged Event handler
		private void evaNewLyAddChkBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			// Wired in InitializeComponent, as are the two handlers below; all three skip the
			// update while ignoreChecked_ is set.
			if ( ! ignoreChecked_ )
				UpdateLayerCtrlsEnableState();
		}

		private void notifyNewLyPresChkBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if ( ! ignoreChecked_ )
				UpdateLayerCtrlsEnableState();
		}

		private void newLyNotifyChkBtn_CheckedChanged(object sender, System.EventArgs e)
		{
			if ( ! ignoreChecked_ )
				UpdateLayerCtrlsEnableState();
		}

		/// <summary>
		/// True only inside InitNewLayerSettingGroup.
		/// </summary>
		private bool ignoreChecked_;
		#endregion

		#region Dialog Setting Group
		/// <summary>
		/// Static, so every instance and the OverrideBg getter share one value between dialog
		/// openings.
		/// </summary>
		private static Color overrideBg_;
		public static Color OverrideBg
		{
			get { return overrideBg_; }
		}

		/// <summary>
		/// Copies the color from LayerUtilities; OnClosed calls it.
		/// </summary>
		public static void LoadOverrideBg()
		{
			overrideBg_ = LayerUtilities.VpOverrideBackgroundColor;
		}

		/// <summary>
		/// InitDialogSettingGroup reads overrideBg_ but does not load it, so LoadOverrideBg has to
		/// have run before the first load.
		/// </summary>
		private void InitDialogSettingGroup()
		{
			applyLyFlt2TBChkBtn_.Checked = LayerUtilities.ApplyLayerFilterToToolbar;

			ComboBox.ObjectCollection items = vpOverrideBgColorComboCtrl_.Items;
			// Fixed entries are color indexes 1 to 7 and one RGB color. The current color is added
			// only if Contains, which uses Color equality, does not find it. The DBNull sentinel
			// goes last, and the draw and selection handlers treat it as choose color.
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 1));
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 2));
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 3));
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 4));
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 5));
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 6));
			items.Add(Color.FromColorIndex(ColorMethod.ByColor, 7));
			items.Add(Color.FromRgb(106, 182, 226)); 

			if (!items.Contains(overrideBg_))
				items.Add(overrideBg_);

			items.Add(DBNull.Value);

			// The current color is always in the list by now, so IndexOf finds it.
			vpOverrideBgColorComboCtrl_.SelectedIndex = items.IndexOf(overrideBg_);
			vpOverrideBgColorComboCtrl_.DropDownStyle = ComboBoxStyle.DropDownList;
			vpOverrideBgColorComboCtrl_.DrawMode = DrawMode.OwnerDrawVariable;
			vpOverrideBgColorComboCtrl_.DrawItem += new DrawItemEventHandler(overrideBg__DrawItem);
			vpOverrideBgColorComboCtrl_.SelectionChangeCommitted += new System.EventHandler(overrideBg__SelectionChangeCommitted);

			// Only 1 counts as checked; any other value leaves the box unchecked.
			checkBoxLayerUsage_.Checked = ((short)Application.GetSystemVariable("SHOWLAYERUSAGE") == 1
				? true
				: false);
		}

		private void SaveDialogSettingGroup()
		{
			LayerUtilities.ApplyLayerFilterToToolbar = applyLyFlt2TBChkBtn_.Checked;
			LayerUtilities.VpOverrideBackgroundColor = overrideBg_;

			// The variable is written only when the checkbox differs. Example: with SHOWLAYERUSAGE
			// 2 and the box unchecked, both sides read false, so 2 is kept.
			if (checkBoxLayerUsage_.Checked != ((short)Application.GetSystemVariable("SHOWLAYERUSAGE") == 1
				? true
				: false))
			{
				Application.SetSystemVariable("SHOWLAYERUSAGE",
					(short)(checkBoxLayerUsage_.Checked
						? 1
						: 0));
			}
		}

		/// <summary>
		/// Example: with a font height of 15 the icon is 12 px, and on a 20 px row it starts 4 px
		/// down. The text then starts at 1 + 12 + 4 = 17 px.
		/// </summary>
		private void overrideBg__DrawItem(object sender, DrawItemEventArgs e)
		{
			System.Drawing.Color fg = Control.DefaultForeColor;
			int iconSize = 4 * e.Font.Height / 5;
			int indent = 1;
			string name = string.Empty;

			// Calculated icon bounds
			Rectangle iconRectangle = new Rectangle(e.Bounds.Left + indent,
				e.Bounds.Top + (e.Bounds.Height - iconSize) / 2, 
				iconSize, iconSize);

			// Get item
			object item = vpOverrideBgColorComboCtrl_.Items[e.Index];

			// Null?
			if (item == DBNull.Value)
			{
				// Sentinel entry: stock image plus a localized caption instead of a swatch.
				imageList1_.Draw(e.Graphics, iconRectangle.Left, iconRectangle.Top, 39);  // Choose color
				name = LocalResources.GetString("SelectColor");
			}
			else
			{
				// Get color
				System.Drawing.Color color = ((Color)item).ColorValue;

				// Draw icon
				using (SolidBrush bgBrush = new SolidBrush(fg))
				using (SolidBrush brush = new SolidBrush(color))
				{
					// The outer square in the default text color, shrunk by 1 px and refilled,
					// leaves a 1 px border around the swatch.
					e.Graphics.FillRectangle(bgBrush, iconRectangle);

					iconRectangle.Inflate(-1, -1);

					e.Graphics.FillRectangle(brush, iconRectangle);
				}

				// Get name
				name = ((Color)item).ToString();
			}

			indent += iconSize + 4;

			Rectangle textBounds = e.Bounds;
			textBounds.X = textBounds.Left + indent;
			textBounds.Width = textBounds.Width - indent;

			// Erase background
			if ((e.State & DrawItemState.ComboBoxEdit) == 0)
			{
				// Only list rows, not the edit portion, get their text area erased and use the
				// state's text color, so selected rows show highlight colors. The erase covers
				// textBounds only, so the icon already drawn survives.
				fg = e.ForeColor;
				using (SolidBrush brush = new SolidBrush(e.BackColor))
				{
					e.Graphics.FillRectangle(brush, textBounds);
				}
			}

			// Draw text
			e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;

			TextFormatFlags flags = TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine |
				TextFormatFlags.VerticalCenter;

			TextRenderer.DrawText(e.Graphics, name, e.Font, textBounds, fg, flags);
		}

		/// <summary>
		/// Choosing the sentinel opens the color editor seeded with the current color. An accepted
		/// color becomes overrideBg_ and is inserted before the sentinel, which stays last. Either
		/// way the combo then selects overrideBg_, so a cancelled pick returns to the previous
		/// color instead of leaving the sentinel selected.
		/// </summary>
		private void overrideBg__SelectionChangeCommitted(object sender, EventArgs e)
		{
			// Check for select a color item
			if (vpOverrideBgColorComboCtrl_.SelectedItem == DBNull.Value)
			{
				// Setup initial Color
				object initialColor = overrideBg_;

				// Launch color dialog
				LayerPropertyEditor editor = new ColorPropertyEditor();
				if (editor.Edit(this, ref initialColor))
				{
					overrideBg_ = initialColor as Color;

					// Add to combo box
					ComboBox.ObjectCollection items = vpOverrideBgColorComboCtrl_.Items;
					if (!items.Contains(overrideBg_))
					{
						// Count - 1 is the sentinel's index, so the new color lands just above it.
						items.Insert(items.Count - 1, overrideBg_);
					}
				}

				// Restore to last item
				vpOverrideBgColorComboCtrl_.SelectedItem = overrideBg_;
			}
			else
			{
				// Any other item is a Color and becomes the value SaveDialogSettingGroup writes.
				overrideBg_ = vpOverrideBgColorComboCtrl_.SelectedItem as Color;
			}
		}

		#endregion

		#region Visual Studio generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region private variable
    private Internal.Forms.HelpProvider helpProvider_;
		private System.Windows.Forms.GroupBox newLayNotifyGroup_;
		private System.Windows.Forms.CheckBox evaNewLyAddChkBtn_;
		private System.Windows.Forms.RadioButton evaNewXrefLyRadBtn_;
		private System.Windows.Forms.RadioButton evaAllNewLyRadBtn_;
		private System.Windows.Forms.CheckBox notityNewLyPresChkBtn_;
		private System.Windows.Forms.CheckBox notifyOnOpenChkBtn_;
		private System.Windows.Forms.CheckBox notifyOnSaveChkBtn_;
		private System.Windows.Forms.CheckBox notifyOnAttRldXrefChkBtn_;
		private System.Windows.Forms.CheckBox notifyOnInsertChkBtn_;
		private System.Windows.Forms.CheckBox notifyOnRestoreChkBtn_;
		private System.Windows.Forms.CheckBox dispAlert4LogChkBtn_;
		private System.Windows.Forms.GroupBox laySettingsGroup_;
		private System.Windows.Forms.Label noIsoSettingLabel_;
		private System.Windows.Forms.RadioButton vpLockRadBtn_;
		private System.Windows.Forms.Label inPSpaceVPUseLabel_;
		private System.Windows.Forms.RadioButton vpOffFreRadBtn_;
		private System.Windows.Forms.RadioButton vpFreRadBtn_;
		private System.Windows.Forms.RadioButton vpOffRadBtn_;
		/// <summary>
		/// Separate container that makes vpFreRadBtn_ and vpOffRadBtn_ their own radio group; it is
		/// enabled only for states other than lock.
		/// </summary>
		private System.Windows.Forms.Panel layOffPanel_;
    /// <summary>
    /// Hosts the WPF slider; reach it through WPFSlider.
    /// </summary>
    private System.Windows.Forms.Integration.ElementHost sliderHost_;
		private System.Windows.Forms.CheckBox newLyNotifyChkBtn_;
		private System.Windows.Forms.GroupBox dlgSettingGroup_;
		private System.Windows.Forms.CheckBox applyLyFlt2TBChkBtn_;
		private System.Windows.Forms.ImageList imageList1_;
		/// <summary>
		/// Not created in InitializeComponent; InitializeOwnerDrawComboBox creates it on each load.
		/// </summary>
		private OwnerDrawComboBox vpOverrideBgColorComboCtrl_;
		private Label vpOverrideBgColorLabel_;
		private Button okBtn_;
		private Button cancelBtn_;
		private Label iconLabel1_;
		private Label iconLabel2_;
		public CheckBox checkBoxLayerUsage_;
		private Button helpBtn_;
		#endregion

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerSettingDialog));
			this.newLayNotifyGroup_ = new System.Windows.Forms.GroupBox();
			this.iconLabel1_ = new System.Windows.Forms.Label();
			this.iconLabel2_ = new System.Windows.Forms.Label();
			this.newLyNotifyChkBtn_ = new System.Windows.Forms.CheckBox();
			this.dispAlert4LogChkBtn_ = new System.Windows.Forms.CheckBox();
			this.notifyOnRestoreChkBtn_ = new System.Windows.Forms.CheckBox();
			this.notifyOnInsertChkBtn_ = new System.Windows.Forms.CheckBox();
			this.notifyOnAttRldXrefChkBtn_ = new System.Windows.Forms.CheckBox();
			this.notifyOnSaveChkBtn_ = new System.Windows.Forms.CheckBox();
			this.notifyOnOpenChkBtn_ = new System.Windows.Forms.CheckBox();
			this.notityNewLyPresChkBtn_ = new System.Windows.Forms.CheckBox();
			this.evaAllNewLyRadBtn_ = new System.Windows.Forms.RadioButton();
			this.evaNewXrefLyRadBtn_ = new System.Windows.Forms.RadioButton();
			this.evaNewLyAddChkBtn_ = new System.Windows.Forms.CheckBox();
			this.dlgSettingGroup_ = new System.Windows.Forms.GroupBox();
			this.checkBoxLayerUsage_ = new System.Windows.Forms.CheckBox();
			this.vpOverrideBgColorLabel_ = new System.Windows.Forms.Label();
			this.applyLyFlt2TBChkBtn_ = new System.Windows.Forms.CheckBox();
			this.okBtn_ = new System.Windows.Forms.Button();
			this.cancelBtn_ = new System.Windows.Forms.Button();
			this.helpBtn_ = new System.Windows.Forms.Button();
			this.laySettingsGroup_ = new System.Windows.Forms.GroupBox();
			this.sliderHost_ = new System.Windows.Forms.Integration.ElementHost();
			this.layOffPanel_ = new System.Windows.Forms.Panel();
			this.vpFreRadBtn_ = new System.Windows.Forms.RadioButton();
			this.vpOffRadBtn_ = new System.Windows.Forms.RadioButton();
			this.inPSpaceVPUseLabel_ = new System.Windows.Forms.Label();
			this.vpOffFreRadBtn_ = new System.Windows.Forms.RadioButton();
			this.vpLockRadBtn_ = new System.Windows.Forms.RadioButton();
			this.noIsoSettingLabel_ = new System.Windows.Forms.Label();
			this.newLayNotifyGroup_.SuspendLayout();
			this.dlgSettingGroup_.SuspendLayout();
			this.laySettingsGroup_.SuspendLayout();
			this.layOffPanel_.SuspendLayout();
			this.SuspendLayout();
			// 
			// newLayNotifyGroup_
			// 
			this.newLayNotifyGroup_.Controls.Add(this.iconLabel1_);
			this.newLayNotifyGroup_.Controls.Add(this.iconLabel2_);
			this.newLayNotifyGroup_.Controls.Add(this.newLyNotifyChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.dispAlert4LogChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.notifyOnRestoreChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.notifyOnInsertChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.notifyOnAttRldXrefChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.notifyOnSaveChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.notifyOnOpenChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.notityNewLyPresChkBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.evaAllNewLyRadBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.evaNewXrefLyRadBtn_);
			this.newLayNotifyGroup_.Controls.Add(this.evaNewLyAddChkBtn_);
			resources.ApplyResources(this.newLayNotifyGroup_, "newLayNotifyGroup_");
			this.newLayNotifyGroup_.Name = "newLayNotifyGroup_";
			this.newLayNotifyGroup_.TabStop = false;
			// 
			// iconLabel1_
			// 
			resources.ApplyResources(this.iconLabel1_, "iconLabel1_");
			this.iconLabel1_.Name = "iconLabel1_";
			// 
			// iconLabel2_
			// 
			resources.ApplyResources(this.iconLabel2_, "iconLabel2_");
			this.iconLabel2_.Name = "iconLabel2_";
			// 
			// newLyNotifyChkBtn_
			// 
			resources.ApplyResources(this.newLyNotifyChkBtn_, "newLyNotifyChkBtn_");
			this.newLyNotifyChkBtn_.ForeColor = System.Drawing.SystemColors.ControlText;
			this.newLyNotifyChkBtn_.Name = "newLyNotifyChkBtn_";
			this.newLyNotifyChkBtn_.UseVisualStyleBackColor = true;
			this.newLyNotifyChkBtn_.CheckedChanged += new System.EventHandler(this.newLyNotifyChkBtn_CheckedChanged);
			// 
			// dispAlert4LogChkBtn_
			// 
			resources.ApplyResources(this.dispAlert4LogChkBtn_, "dispAlert4LogChkBtn_");
			this.dispAlert4LogChkBtn_.Name = "dispAlert4LogChkBtn_";
			this.dispAlert4LogChkBtn_.UseVisualStyleBackColor = true;
			// 
			// notifyOnRestoreChkBtn_
			// 
			resources.ApplyResources(this.notifyOnRestoreChkBtn_, "notifyOnRestoreChkBtn_");
			this.notifyOnRestoreChkBtn_.Name = "notifyOnRestoreChkBtn_";
			this.notifyOnRestoreChkBtn_.UseVisualStyleBackColor = true;
			// 
			// notifyOnInsertChkBtn_
			// 
			resources.ApplyResources(this.notifyOnInsertChkBtn_, "notifyOnInsertChkBtn_");
			this.notifyOnInsertChkBtn_.Name = "notifyOnInsertChkBtn_";
			this.notifyOnInsertChkBtn_.UseVisualStyleBackColor = true;
			// 
			// notifyOnAttRldXrefChkBtn_
			// 
			resources.ApplyResources(this.notifyOnAttRldXrefChkBtn_, "notifyOnAttRldXrefChkBtn_");
			this.notifyOnAttRldXrefChkBtn_.Name = "notifyOnAttRldXrefChkBtn_";
			this.notifyOnAttRldXrefChkBtn_.UseVisualStyleBackColor = true;
			// 
			// notifyOnSaveChkBtn_
			// 
			resources.ApplyResources(this.notifyOnSaveChkBtn_, "notifyOnSaveChkBtn_");
			this.notifyOnSaveChkBtn_.Name = "notifyOnSaveChkBtn_";
			this.notifyOnSaveChkBtn_.UseVisualStyleBackColor = true;
			// 
			// notifyOnOpenChkBtn_
			// 
			resources.ApplyResources(this.notifyOnOpenChkBtn_, "notifyOnOpenChkBtn_");
			this.notifyOnOpenChkBtn_.Name = "notifyOnOpenChkBtn_";
			this.notifyOnOpenChkBtn_.UseVisualStyleBackColor = true;
			// 
			// notityNewLyPresChkBtn_
			// 
			resources.ApplyResources(this.notityNewLyPresChkBtn_, "notityNewLyPresChkBtn_");
			this.notityNewLyPresChkBtn_.Name = "notityNewLyPresChkBtn_";
			this.notityNewLyPresChkBtn_.UseVisualStyleBackColor = true;
			this.notityNewLyPresChkBtn_.CheckedChanged += new System.EventHandler(this.notifyNewLyPresChkBtn_CheckedChanged);
			// 
			// evaAllNewLyRadBtn_
			// 
			resources.ApplyResources(this.evaAllNewLyRadBtn_, "evaAllNewLyRadBtn_");
			this.evaAllNewLyRadBtn_.Name = "evaAllNewLyRadBtn_";
			this.evaAllNewLyRadBtn_.TabStop = true;
			this.evaAllNewLyRadBtn_.UseVisualStyleBackColor = true;
			// 
			// evaNewXrefLyRadBtn_
			// 
			resources.ApplyResources(this.evaNewXrefLyRadBtn_, "evaNewXrefLyRadBtn_");
			this.evaNewXrefLyRadBtn_.Name = "evaNewXrefLyRadBtn_";
			this.evaNewXrefLyRadBtn_.TabStop = true;
			this.evaNewXrefLyRadBtn_.UseVisualStyleBackColor = true;
			// 
			// evaNewLyAddChkBtn_
			// 
			resources.ApplyResources(this.evaNewLyAddChkBtn_, "evaNewLyAddChkBtn_");
			this.evaNewLyAddChkBtn_.Name = "evaNewLyAddChkBtn_";
			this.evaNewLyAddChkBtn_.UseVisualStyleBackColor = true;
			this.evaNewLyAddChkBtn_.CheckedChanged += new System.EventHandler(this.evaNewLyAddChkBtn_CheckedChanged);
			// 
			// dlgSettingGroup_
			// 
			this.dlgSettingGroup_.Controls.Add(this.checkBoxLayerUsage_);
			this.dlgSettingGroup_.Controls.Add(this.vpOverrideBgColorLabel_);
			this.dlgSettingGroup_.Controls.Add(this.applyLyFlt2TBChkBtn_);
			resources.ApplyResources(this.dlgSettingGroup_, "dlgSettingGroup_");
			this.dlgSettingGroup_.Name = "dlgSettingGroup_";
			this.dlgSettingGroup_.TabStop = false;
			// 
			// checkBoxLayerUsage_
			// 
			resources.ApplyResources(this.checkBoxLayerUsage_, "checkBoxLayerUsage_");
			this.checkBoxLayerUsage_.Name = "checkBoxLayerUsage_";
			this.checkBoxLayerUsage_.UseVisualStyleBackColor = true;
			// 
			// vpOverrideBgColorLabel_
			// 
			resources.ApplyResources(this.vpOverrideBgColorLabel_, "vpOverrideBgColorLabel_");
			this.vpOverrideBgColorLabel_.Name = "vpOverrideBgColorLabel_";
			// 
			// applyLyFlt2TBChkBtn_
			// 
			resources.ApplyResources(this.applyLyFlt2TBChkBtn_, "applyLyFlt2TBChkBtn_");
			this.applyLyFlt2TBChkBtn_.Name = "applyLyFlt2TBChkBtn_";
			this.applyLyFlt2TBChkBtn_.UseVisualStyleBackColor = true;
			// 
			// okBtn_
			// 
			this.okBtn_.DialogResult = System.Windows.Forms.DialogResult.OK;
			resources.ApplyResources(this.okBtn_, "okBtn_");
			this.okBtn_.Name = "okBtn_";
			this.okBtn_.UseVisualStyleBackColor = true;
			this.okBtn_.Click += new System.EventHandler(this.okBtn_Click);
			// 
			// cancelBtn_
			// 
			this.cancelBtn_.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			resources.ApplyResources(this.cancelBtn_, "cancelBtn_");
			this.cancelBtn_.Name = "cancelBtn_";
			this.cancelBtn_.UseVisualStyleBackColor = true;
			// 
			// helpBtn_
			// 
			resources.ApplyResources(this.helpBtn_, "helpBtn_");
			this.helpBtn_.Name = "helpBtn_";
			this.helpBtn_.UseVisualStyleBackColor = true;
			this.helpBtn_.Click += new System.EventHandler(this.helpBtn_OnClick);
			// 
			// laySettingsGroup_
			// 
			this.laySettingsGroup_.Controls.Add(this.sliderHost_);
			this.laySettingsGroup_.Controls.Add(this.layOffPanel_);
			this.laySettingsGroup_.Controls.Add(this.inPSpaceVPUseLabel_);
			this.laySettingsGroup_.Controls.Add(this.vpOffFreRadBtn_);
			this.laySettingsGroup_.Controls.Add(this.vpLockRadBtn_);
			this.laySettingsGroup_.Controls.Add(this.noIsoSettingLabel_);
			resources.ApplyResources(this.laySettingsGroup_, "laySettingsGroup_");
			this.laySettingsGroup_.Name = "laySettingsGroup_";
			this.laySettingsGroup_.TabStop = false;
			// 
			// sliderHost_
			// 
			resources.ApplyResources(this.sliderHost_, "sliderHost_");
			this.sliderHost_.Name = "sliderHost_";
			this.sliderHost_.Child = null;
			// 
			// layOffPanel_
			// 
			this.layOffPanel_.Controls.Add(this.vpFreRadBtn_);
			this.layOffPanel_.Controls.Add(this.vpOffRadBtn_);
			resources.ApplyResources(this.layOffPanel_, "layOffPanel_");
			this.layOffPanel_.Name = "layOffPanel_";
			// 
			// vpFreRadBtn_
			// 
			resources.ApplyResources(this.vpFreRadBtn_, "vpFreRadBtn_");
			this.vpFreRadBtn_.Name = "vpFreRadBtn_";
			this.vpFreRadBtn_.TabStop = true;
			this.vpFreRadBtn_.UseVisualStyleBackColor = true;
			// 
			// vpOffRadBtn_
			// 
			resources.ApplyResources(this.vpOffRadBtn_, "vpOffRadBtn_");
			this.vpOffRadBtn_.Name = "vpOffRadBtn_";
			this.vpOffRadBtn_.TabStop = true;
			this.vpOffRadBtn_.UseVisualStyleBackColor = true;
			// 
			// inPSpaceVPUseLabel_
			// 
			resources.ApplyResources(this.inPSpaceVPUseLabel_, "inPSpaceVPUseLabel_");
			this.inPSpaceVPUseLabel_.Name = "inPSpaceVPUseLabel_";
			// 
			// vpOffFreRadBtn_
			// 
			resources.ApplyResources(this.vpOffFreRadBtn_, "vpOffFreRadBtn_");
			this.vpOffFreRadBtn_.Name = "vpOffFreRadBtn_";
			this.vpOffFreRadBtn_.TabStop = true;
			this.vpOffFreRadBtn_.UseVisualStyleBackColor = true;
			// 
			// vpLockRadBtn_
			// 
			resources.ApplyResources(this.vpLockRadBtn_, "vpLockRadBtn_");
			this.vpLockRadBtn_.Name = "vpLockRadBtn_";
			this.vpLockRadBtn_.TabStop = true;
			this.vpLockRadBtn_.UseVisualStyleBackColor = true;
			// 
			// noIsoSettingLabel_
			// 
			resources.ApplyResources(this.noIsoSettingLabel_, "noIsoSettingLabel_");
			this.noIsoSettingLabel_.Name = "noIsoSettingLabel_";
			// 
			// LayerSettingDialog
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.cancelBtn_;
			this.Controls.Add(this.laySettingsGroup_);
			this.Controls.Add(this.helpBtn_);
			this.Controls.Add(this.cancelBtn_);
			this.Controls.Add(this.okBtn_);
			this.Controls.Add(this.dlgSettingGroup_);
			this.Controls.Add(this.newLayNotifyGroup_);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayerSettingDialog";
			this.ShowInTaskbar = false;
			this.newLayNotifyGroup_.ResumeLayout(false);
			this.newLayNotifyGroup_.PerformLayout();
			this.dlgSettingGroup_.ResumeLayout(false);
			this.dlgSettingGroup_.PerformLayout();
			this.laySettingsGroup_.ResumeLayout(false);
			this.laySettingsGroup_.PerformLayout();
			this.layOffPanel_.ResumeLayout(false);
			this.layOffPanel_.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}

#pragma warning restore 1591
