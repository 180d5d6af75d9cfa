/*
 * Supplies the WPF content of a post-migration info-center balloon and the check that decides
 * whether to show it. ShowInfoBalloon reads AutoMigrate and the Customization MigrationPath value
 * under the user product root key, and only when both allow it passes a new instance to the
 * info-center palette manager. Clicking the balloon's hyperlink locates the help file through the
 * host's file search and opens a topic by ID.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.InfoCenter;
using Microsoft.Win32;
namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    /// <summary>
    /// Interaction logic for CUIRibbonMigrationBalloon.xaml
    /// </summary>
    public partial class CUIRibbonMigrationBalloon : StackPanel
    {
        public CUIRibbonMigrationBalloon()
        {
            // Loads the XAML, which wires the hyperlink's Click to OnClickHyperLink.
            InitializeComponent();
        }

        private void OnClickHyperLink(Object sender, RoutedEventArgs e)
        {
            string helpFile;
            // FindFile resolves the help file name from the resources through the host's search
            // paths; the topic ID is also a resource string.
            helpFile = helpFile = HostApplicationServices.Current.FindFile(Autodesk.AutoCAD.Windows.ResxResource.GetString("MigrateRibbon_Balloon_HelpFile"), null, 0);
            string helpId = Autodesk.AutoCAD.Windows.ResxResource.GetString("MigrateRibbon_Balloon_HelpId");
            System.Windows.Forms.Help.ShowHelp(null, helpFile, System.Windows.Forms.HelpNavigator.TopicId, helpId);
        }

        public static void ShowInfoBalloon()
        {
            // Check the AutoMigrate setting and whether the migration state is set to PostMigration. If both
            // allow it, show a balloon in infocenter awareness system about the changes to CUIx files. The user can
            // access help by clicking on a hyperlink in the balloon.

            // Show the balloon only when AutoMigrate is present and not a non-zero number.
            string dbKey = HostApplicationServices.Current.UserRegistryProductRootKey;
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(dbKey, true))
            {
                 object val = key.GetValue("AutoMigrate");
                 // A null value, or an int other than 0, ends here; a value of another type, such
                 // as a string, lets the check continue.
                 if (val == null || (val is int && (int)val != 0))
                     return;

                // Check if migration state has been set to PostMigration. Else, don't show balloon.
                bool isPostMigration = false;
                // A missing Customization key leaves isPostMigration false, so no balloon is
                // shown.
                using (Microsoft.Win32.RegistryKey key2 = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(dbKey + "\\Customization", true))
                {
                    if (key2 != null)
                    {
                        string migrationPathValue = key2.GetValue("MigrationPath") as string;
                        // The comparison ignores case, so "r17.2" matches as well as "R17.2".
                        isPostMigration = (migrationPathValue != null) && (string.Compare(migrationPathValue, "R17.2", true) == 0);
                    }
                }

                if (!isPostMigration)
                    return;

                string title = Autodesk.AutoCAD.Windows.ResxResource.GetString("MigrateRibbon_Balloon_Title");
                string appname = Autodesk.AutoCAD.Windows.ResxResource.GetString("MigrateRibbon_Balloon_AppName");
                string balloonID = Autodesk.AutoCAD.Windows.ResxResource.GetString("MigrateRibbon_Balloon_MessageID");

                Autodesk.Internal.InfoCenter.PaletteMgr mInfoCenter = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager;
                // Without an info-center palette manager nothing is shown and no error is raised.
                if (mInfoCenter == null)
                    return;

                // Uses the overload taking a UI element as body, so the balloon shows the
                // hyperlink defined in the XAML.
                mInfoCenter.ShowBalloon(balloonID,
                    appname,
                    title,
                    new CUIRibbonMigrationBalloon());
            }
        }
    }
}
