/*
 * An AutoCAD extension that creates the InfoCenter manager only when a per-user registry flag
 * turns it on and AutoCAD is not running as an in-place server, then disposes it when the
 * extension terminates. The manager is held in a static field shared by LoadInfoCenter and
 * Terminate. Initialize creates nothing, so the manager exists only after LoadInfoCenter has been
 * called. The remaining AutoCAD commands each take a URL, from the machine's product registry key
 * or, for feedback, from a resource string, and pass it to Process.Start, which opens it with the
 * system's default handler.
 */
using System.Text;

using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows;

using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.InfoCenter;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Microsoft.Win32;
using Autodesk.Windows;
using Autodesk.AutoCAD.Diagnostics;

using System.Diagnostics;
using System.Web;


namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Manages the connection between the Autocad UI and AI
    /// </summary>
    public class AcInfoCenterConn : IExtensionApplication
    {
        /// <summary>
        /// Stays null until LoadInfoCenter passes its checks; Terminate disposes it but does not
        /// clear the field.
        /// </summary>
        static InfoCenterManager mICM = null;

        public void Terminate()
        {
            // The manager is not created when InfoCenter is off or AutoCAD is an in-place server,
            // so it may still be null here.
            if (mICM != null)
            {
                mICM.Dispose();
            }
        }

        /// <summary>
        /// Does no work; the manager is created through LoadInfoCenter instead.
        /// </summary>
        public void Initialize()
        {
        }

        /// <summary>
        /// AICT mode is on => InfocenterOn is TRUE registry entry.
        /// </summary>
        internal static bool NeedInfoCenterOn()
        {
            // The initial true is always overwritten below: a missing key, or a value that is not
            // a nonzero integer, gives false.
            bool bNeedInfoCenterOn = true;
            var userProductRootKey = HostApplicationServices.Current.UserRegistryProductRootKey;
            // Opens HKCU under the user product root plus "\InfoCenter", read-only; the using
            // block disposes the key.
            using (var infoCenterKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(userProductRootKey + "\\InfoCenter", false))
            {
                if (infoCenterKey == null)
                    bNeedInfoCenterOn = false;
                else
                {
                    var value = infoCenterKey.GetValue("InfoCenterOn");

                    // Example: a DWORD of 1 gives true, while a DWORD of 0, a string "1" or an
                    // absent value gives false. The is-int test also keeps the cast from throwing.
                    if (value != null &&
                        value is int &&
                        (((int)value) != 0))
                        bNeedInfoCenterOn = true;
                    else
                        bNeedInfoCenterOn = false;
                }
            }

            return bNeedInfoCenterOn;
        }

        /// <summary>
        /// Create InfoCentertr managed class
        /// </summary>
        public static void LoadInfoCenter()
        {
            // Returning here leaves mICM null, so Terminate then has nothing to dispose.
            if (!NeedInfoCenterOn() || Autodesk.AutoCAD.ApplicationServices.Core.Application.IsInPlaceServer)
            {
                return;
            }
            // While the field is non-null, repeated calls do not create a second manager.
            if (mICM == null)
            {
                // The start and end performance events bracket only the constructor, so the
                // measured span covers manager creation alone.
                PERF_PROVIDER_AUTOCAD.EventWriteStartLoadInfoCenterEvent();
                mICM = new InfoCenterManager();
                PERF_PROVIDER_AUTOCAD.EventWriteEndLoadInfoCenterEvent();
            }
        }
        /// <summary>
        /// Regsiter callback for the download help
        /// </summary>
        [CommandMethod("ai_download_offlinehelp")]
        public static void DownloadOfflineHelp()
        {
            // Reads from HKLM under the machine product root, not the per-user key that
            // NeedInfoCenterOn uses.
            string machineOptionsProductKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey mcOptions = Registry.LocalMachine.OpenSubKey(machineOptionsProductKey, false))
            {
                var success = mcOptions.GetValue("HelpDownloadURL");
                // The registry value is converted to text with ToString and passed unchanged to
                // Process.Start.
                string url = success.ToString();
                Process.Start(url);
            }
        }

        /// <summary>
        /// Regsiter callback for the feedback
        /// </summary>
        [CommandMethod("ai_send_feedback")]
        public static void SendFeedback()
        {
            // Unlike the other commands, this address comes from the resource strings and not from
            // the registry.
            string feedbackURL = ResxResource.GetString("FEEDBACK_URL");            
            Process.Start(feedbackURL);
        }

        /// <summary>
        /// Regsiter callback for the langauge packs
        /// </summary>
        [CommandMethod("ai_download_language_packs")]
        public static void DownloadLanguagePacks()
        {
            // When language packs are not supported the command does nothing; the registry is read
            // only after this check.
            if (Utils.IsLangPackSupported())
            {
                string machineOptionsProductKey = HostApplicationServices.Current.MachineRegistryProductRootKey;

                using (RegistryKey mcOptions = Registry.LocalMachine.OpenSubKey(machineOptionsProductKey, false))
                {
                    var success = mcOptions.GetValue("LanguagePacksDownloadURL");
                    string url = success.ToString();
                    Process.Start(url);
                }
            }
        }

        /// <summary>
        /// Regsiter callback for the open subscription
        /// </summary>
        [CommandMethod("ai_open_subscription")]
        public static void OpenSubscription()
        {
            string machineOptionsProductKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey mcOptions = Registry.LocalMachine.OpenSubKey(machineOptionsProductKey))
            {
                // Reads SubscriptionURL from the CadManagerControl\Infocenter subkey with an
                // empty-string default; the check below skips launching when the result is null or
                // empty.
                string url = (string)RibbonUtil.ReadProperty(mcOptions, "CadManagerControl\\Infocenter", "SubscriptionURL", "");
                if (url != null && url.Length > 0)
                {
                    Process.Start(url);
                }
            }

        }

        /// <summary>
        /// Regsiter callback for the open facebook product page
        /// </summary>
        [CommandMethod("ai_open_facebook_with_product")]
        public static void OpenFacebookWithProduct()
        {
            string machineOptionsProductKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey mcOptions = Registry.LocalMachine.OpenSubKey(machineOptionsProductKey))
            {
                // Same lookup pattern, here for ProductOnFacebookURL.
                string url = (string)RibbonUtil.ReadProperty(mcOptions, "CadManagerControl\\Infocenter", "ProductOnFacebookURL", "");
                if (url != null && url.Length > 0)
                {
                    Process.Start(url);
                }
            }
        }


        /// <summary>
        /// Regsiter callback for the open TWITTER product page
        /// </summary>
        [CommandMethod("ai_open_twitter_with_product")]
        public static void OpenTwitterWithProduct()
        {
            string machineOptionsProductKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using (RegistryKey mcOptions = Registry.LocalMachine.OpenSubKey(machineOptionsProductKey))
            {
                // Same lookup pattern, here for ProductOnTwitterURL.
                string url = (string)RibbonUtil.ReadProperty(mcOptions, "CadManagerControl\\Infocenter", "ProductOnTwitterURL", "");
                if (url != null && url.Length > 0)
                {
                    Process.Start(url);
                }
            }
        }

    }
}
