/*
 * Backs the hidden-messages settings window. On construction it reads two registry flags and
 * mirrors them into the shared TaskDialog hideable-settings dictionary, so the settings control
 * can list those two messages alongside ordinary hidden task dialogs. The unexpected-close flag is
 * an integer under the current user's MC3 key, where 0 adds it as hidden. The hardware flag sits
 * under the product's user root key, where 1 adds it as hidden. On OK the control saves first; any
 * entry whose result is then 0 is written back to the registry as shown again and dropped from the
 * dictionary.
 */
namespace Autodesk.AutoCAD.Ribbon
{
    using System;
    using System.ComponentModel;
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using Autodesk.Windows;
    using System.Resources;
    using Autodesk.AutoCAD.Runtime;
    using Autodesk.Internal.Windows;
    using Microsoft.Win32;
    using Autodesk.AutoCAD.ApplicationServices;
    using Autodesk.AutoCAD.DatabaseServices;
    using Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog;
    /// <summary>
    /// Interaction logic for HideableDialogSettingsDialog.xaml
    /// </summary>

    public partial class HideableDialogSettingsDialog : Window
    {
        /// <summary>
        /// Fixed id for the unexpected-close entry; the constructor and OnOK both use it to add,
        /// query and remove that entry in the dictionary.
        /// </summary>
        const string mCipUeId = "CIP.UnexpectedClose";
        private string mCipDlgName = HideableNonTaskDialogStrings.GetString("CIP_UnexpectedClose_Title");
        private string mCipCategory = HideableNonTaskDialogStrings.GetString("CIP_Category");

        const string mCipRegistryPath = "Software\\Autodesk\\MC3";
        const string mCipRegistryKey = "DisplayUnexpectedCloseDialog";
        const string mHWOffRegistryKey = "DisableHWOffDialogs";

        public HideableDialogSettingsDialog()
        {
            InitializeComponent();
            // Sets the control's default application to the host product; the unexpected-close
            // entry below also takes this as its Application.
            if (mHideableDialogSettingsControl != null && HostApplicationServices.Current != null)
            {
                mHideableDialogSettingsControl.DefaultApplication = HostApplicationServices.Current.Product;
            }

            // Unexpected close alert settings
            RegistryKey CUKey = Microsoft.Win32.Registry.CurrentUser;

            // create the ketychain
            RegistryKey keyChain = CUKey.CreateSubKey(mCipRegistryPath);

            int hideCip;
            object checkValue = keyChain.GetValue(mCipRegistryKey);
            // A missing value, or one that does not parse as an integer such as "abc", is reset to
            // 1, and no dictionary change is made for it on this pass.
            if (checkValue == null || !Int32.TryParse(checkValue.ToString(), out hideCip))
            {
                keyChain.SetValue(mCipRegistryKey, 1);
            }
            else
            {
                // 0 means the alert is turned off, so the entry is added if absent and its result
                // is set to 1. Any other integer, such as 1 or 5, removes the entry so it is not
                // listed as hidden.
                if (hideCip == 0)
                {
                    // add CIP setting to TaskDialog results dictionary
                    if (!TaskDialog.HideableDialogSettingsDictionary.ContainsKey(mCipUeId))
                    {
                        HideableDialogSettings hSetting = new HideableDialogSettings();
                        hSetting.Id = mCipUeId;
                        hSetting.Title = mCipDlgName;
                        hSetting.Category = mCipCategory;
                        hSetting.Application = mHideableDialogSettingsControl.DefaultApplication;
                        TaskDialog.HideableDialogSettingsDictionary.Add(hSetting);
                    }
                    TaskDialog.HideableDialogSettingsDictionary.SetResult(mCipUeId, 1);
                }
                else
                {
                    //The clean Up
                    TaskDialog.HideableDialogSettingsDictionary.Remove(mCipUeId);
                }
            }
            keyChain.Close();

            // Hardware acceleration warning
            string productRootKey = HostApplicationServices.Current.UserRegistryProductRootKey;
            RegistryKey productRootKeySettings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productRootKey);

            checkValue = productRootKeySettings.GetValue(mHWOffRegistryKey);
            bool isHWOffRegistered = false;
            // Only a stored value of exactly 1 counts as hidden; an absent value leaves the flag
            // false.
            if (checkValue != null && (int)checkValue == 1)
            {
                isHWOffRegistered = true;
            }

            // The hardware entry's id and texts come from the hardware dialog view model, so the
            // constructor and OnOK work with the same id.
            HideableDialogSettings hHWOffSetting = HardwareDialogViewModel.GetHideableDialogSettings();
            if (isHWOffRegistered)
            {
                if (!TaskDialog.HideableDialogSettingsDictionary.ContainsKey(hHWOffSetting.Id))
                {
                    TaskDialog.HideableDialogSettingsDictionary.Add(hHWOffSetting);
                }
                TaskDialog.HideableDialogSettingsDictionary.SetResult(hHWOffSetting.Id, 1);
            }
            else
            {
                //The clean Up
                TaskDialog.HideableDialogSettingsDictionary.Remove(hHWOffSetting.Id);
            }
            productRootKeySettings.Close();
        }

        // Cancel doesn't need to do anything
        void OnCancel(Object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Save runs first, so the dictionary results reflect the user's edits before they are read
        /// back below. A result of 0 for either entry means the user no longer wants it hidden.
        /// </summary>
        void OnOK(Object sender, RoutedEventArgs e)
        {
            mHideableDialogSettingsControl.Save();
            DialogResult = true;
            Close();

            if (TaskDialog.HideableDialogSettingsDictionary.GetResult(mCipUeId) == 0)
            {
                RegistryKey CUKey = Microsoft.Win32.Registry.CurrentUser;
                RegistryKey keyChain = CUKey.CreateSubKey(mCipRegistryPath);
                // 1 is the value the constructor treats as not hidden, so the entry will not be
                // re-added the next time the window opens.
                keyChain.SetValue(mCipRegistryKey, 1);

                // remove CIP setting from TaskDialogs results dictionary
                TaskDialog.HideableDialogSettingsDictionary.Remove(mCipUeId);

                keyChain.Close();
            }


            HideableDialogSettings hHWOffSetting = HardwareDialogViewModel.GetHideableDialogSettings();
            if (TaskDialog.HideableDialogSettingsDictionary.GetResult(hHWOffSetting.Id) == 0)
            {
                string productRootKey = HostApplicationServices.Current.UserRegistryProductRootKey;
                RegistryKey productRootKeySettings = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productRootKey, true);

                // The value is deleted only when it is present, so an absent value causes no
                // error; once it is gone, the constructor reads the flag as false.
                if (productRootKeySettings.GetValue(mHWOffRegistryKey) != null)
                {
                    productRootKeySettings.DeleteValue(mHWOffRegistryKey);
                }
                // remove hardware setting from TaskDialogs results dictionary
                TaskDialog.HideableDialogSettingsDictionary.Remove(hHWOffSetting.Id);
                productRootKeySettings.Close();
            }
        }

        void OnHelp(Object sender, System.Windows.RoutedEventArgs e)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InvokeHelp(null, "HiddenMessagesSettingsDialogbox");
        }

        public static class HideableNonTaskDialogStrings
        {
            private static System.Resources.ResourceManager resourceManager =
                new System.Resources.ResourceManager("Autodesk.AutoCAD.Windows.TaskDialog.HideableNonTaskDialogStrings",
                    typeof(HideableDialogSettingsDialog.HideableNonTaskDialogStrings).Assembly);
            public static string GetString(string strID)
            {
                // Any exception from the lookup yields an empty string, while a name that is
                // simply absent from the resources comes back as null from ResourceManager.
                try
                {
                    return resourceManager.GetString(strID);
                }
                catch (System.Exception)
                {
                    return String.Empty;
                }
            }

            public static object GetObject(string strID)
            {
                try
                {
                    return resourceManager.GetObject(strID);
                }
                catch (System.Exception)
                {
                    return null;
                }
            }
        }
    }
}
