/*
 * Builds the content of an InfoCenter balloon whose hyperlink points at a partner-products page
 * picked from registry settings, and decides when that balloon appears. The constructor loads the
 * XAML layout and then calls SetHyperLink. SetHyperLink reads the machine-wide and per-user
 * product keys to choose a URL for m_theHyperLink. ShowInfoBalloon is the static entry point: it
 * uses a per-user ShowBalloonEnabled value to decide whether to hand a new balloon instance to the
 * InfoCenter palette manager.
 */
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    public partial class MyAutoCADBalloon : StackPanel
    {
        /// <summary>
        /// Fallback URL, used whenever a registry key needed to choose an industry-specific link is
        /// absent or InitialSetup is below 1.
        /// </summary>
        private const string C_DefaultLink = "http://partnerproducts.example";

        public MyAutoCADBalloon()
        {
            // InitializeComponent builds the XAML-declared elements, including m_theHyperLink, so
            // it has to run before SetHyperLink assigns that element's NavigateUri.
            InitializeComponent();

            SetHyperLink();
        }

        /// <summary>
        /// Falls back to C_DefaultLink at each stage: when either product root key is missing, when
        /// HKLM InitialSetup is below 1, when there is no HKCU MyAutoCAD subkey, or when there is
        /// no HKLM PartenerLinks subkey. Only when all of these are present does the user's
        /// Industry value select a named value from PartenerLinks.
        /// </summary>
        public void SetHyperLink()
        {
            String productRootKey = HostApplicationServices.Current.RegistryProductRootKey;

            using (Microsoft.Win32.RegistryKey localMachineKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(productRootKey))
            {
                using (Microsoft.Win32.RegistryKey currentUserRootKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productRootKey))

                {
                    String uriString = string.Empty;

                    if (null == localMachineKey || null == currentUserRootKey)
                    {
                        uriString = C_DefaultLink;
                    }
                    else
                    {
                        int stateFlag = 0;
                        // InitialSetup defaults to 0 when absent, so a machine without that value
                        // takes the default link.
                        stateFlag = (int)localMachineKey.GetValue("InitialSetup", (Object)0);

                        if (stateFlag < 1)
                        {
                            uriString = C_DefaultLink;
                        }
                        else
                        {
                            using (Microsoft.Win32.RegistryKey currentUserKey = currentUserRootKey.OpenSubKey("MyAutoCAD"))
                            {
                                if (null == currentUserKey)
                                {
                                    uriString = C_DefaultLink;
                                }
                                else
                                {
                                    using (Microsoft.Win32.RegistryKey partnerKey = localMachineKey.OpenSubKey("PartenerLinks"))
                                    {
                                        if (null == partnerKey)
                                        {
                                            uriString = C_DefaultLink;
                                        }
                                        else
                                        {
                                            // Industry defaults to an empty string when missing,
                                            // which falls through to the Default branch.
                                            String industryString = (String)currentUserKey.GetValue("Industry", (Object)string.Empty);

                                            // Each recognised industry name reads the
                                            // PartenerLinks value of the same name, using a
                                            // case-sensitive comparison. For example, "Civil"
                                            // reads PartenerLinks\Civil, while "civil" or "Marine"
                                            // reads PartenerLinks\Default.
                                            if (industryString == "Architectural")
                                            {
                                                uriString = (String)(partnerKey.GetValue("Architectural"));
                                            }
                                            else if (industryString == "Civil")
                                            {
                                                uriString = (String)(partnerKey.GetValue("Civil"));
                                            }
                                            else if (industryString == "Structural")
                                            {
                                                uriString = (String)(partnerKey.GetValue("Structural"));
                                            }
                                            else if (industryString == "MEP")
                                            {
                                                uriString = (String)(partnerKey.GetValue("MEP"));
                                            }
                                            else if (industryString == "Manufacturing")
                                            {
                                                uriString = (String)(partnerKey.GetValue("Manufacturing"));
                                            }
                                            else if (industryString == "Electrical")
                                            {
                                                uriString = (String)(partnerKey.GetValue("Electrical"));
                                            }
                                            else
                                            {
                                                uriString = (String)(partnerKey.GetValue("Default"));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // OnClickHyperLink later launches the OriginalString of the URI stored here.
                    m_theHyperLink.NavigateUri = new Uri(uriString);
                }
            }
        }

        /// <summary>
        /// Behaviour depends on ShowBalloonEnabled under the per-user MyAutoCAD key, which
        /// CreateSubKey makes if it is missing. A value of 0 or less, including an absent value, is
        /// set to 1 and nothing is shown, so the first call only arms the flag. A value of 1 shows
        /// the balloon, and a value of 2 or more is reset to 1 before showing.
        /// </summary>
        public static void ShowInfoBalloon()
        {
            String productRootKey = HostApplicationServices.Current.RegistryProductRootKey;

            using (Microsoft.Win32.RegistryKey productRootKeyInstanceRW = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(productRootKey, true))
            {
                using (Microsoft.Win32.RegistryKey currentUserKey = productRootKeyInstanceRW.CreateSubKey("MyAutoCAD", Microsoft.Win32.RegistryKeyPermissionCheck.ReadWriteSubTree))
                {
                    int stateFlag = 0;

                    stateFlag = (int)currentUserKey.GetValue("ShowBalloonEnabled", (Object)0);

                    if (stateFlag <= 0)
                    {
                        currentUserKey.SetValue("ShowBalloonEnabled", 1);
                        return;
                    }

                    String title = Autodesk.AutoCAD.Windows.ResxResource.GetString("MyAutoCAD_Balloon_Title");
                    String appName = Autodesk.AutoCAD.Windows.ResxResource.GetString("MyAutoCAD_Balloon_AppName");
                    String messageID = Autodesk.AutoCAD.Windows.ResxResource.GetString("MyAutoCAD_Balloon_MessageID");
                    int iRes;

                    // For example, a value of 2 is written back as 1, and any nonzero
                    // hideable-dialog result stored for messageID is reset to 0 before the balloon
                    // is shown.
                    if (stateFlag >= 2)
                    {
                        currentUserKey.SetValue("ShowBalloonEnabled", 1);
                        
                        iRes = Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.GetResult(messageID);
                        if (iRes != 0)
                        {
                            Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary.SetResult(messageID, 0);
                        }
                    }

                    Autodesk.Internal.InfoCenter.PaletteMgr palManager = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager;

                    // Returning here leaves the registry flag already updated, so a later call
                    // proceeds as if this one had shown the balloon.
                    if (null == palManager) return;

                    palManager.ShowBalloon(messageID, appName, title, new MyAutoCADBalloon());
                }
            }
        }
    }
}
