using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.ViewModel.CommandLine;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Microsoft.Win32;
using Xunit;
using InfoCenterCommands = Autodesk.AutoCAD.AcInfoCenterConn.AcInfoCenterConn;

namespace Tests.AcWindows
{
    // The plain jobs of 002 not covered elsewhere: the commands that hand an address to the OS (the
    // stand-in opener stubs/Opener/opened shows it; the registry values sit in Mono's registry), the other
    // sync commands, the contextual tab rules compiled at run time and the surface rules they call, the
    // name matching of the command line and of the menu search, and the value checkers of the ribbon
    // bindings. (The content search makes hints that carry WPF
    // images: Mono cannot load them, so it is followed through the code only.)
    [Collection("AcWindows")]
    public class PlainJobsTests
    {
        const string ProductKey = @"Software\Tests\AcWindowsProduct";

        static string RepoRoot => Path.Combine(Path.GetDirectoryName(new Uri(typeof(PlainJobsTests).Assembly.CodeBase).LocalPath), "..", "..");

        // Puts the stand-in opener on PATH for the given addresses, runs the action and gives the
        // addresses the OS was asked to open, sorted (each opens in a process of its own).
        static List<string> Opened(string[] addresses, Action action)
        {
            string dir = Path.Combine(Path.GetTempPath(), "opener-" + Guid.NewGuid().ToString("N"));
            string log = Path.Combine(dir, "opened.log");
            string path = Environment.GetEnvironmentVariable("PATH");
            var links = new ProcessStartInfo("/bin/sh", "\"" + Path.Combine(RepoRoot, "stubs", "Opener", "links.sh") + "\" " + string.Join(" ", addresses.Select(a => "'" + a + "'"))) { UseShellExecute = false };
            links.EnvironmentVariables["OPENER_DIR"] = dir;
            Process.Start(links).WaitForExit();
            Environment.SetEnvironmentVariable("PATH", dir + ":" + path);
            Environment.SetEnvironmentVariable("OPENER_LOG", log);
            try
            {
                action();
                for (int i = 0; i < 100 && (!File.Exists(log) || File.ReadAllLines(log).Length < addresses.Length); i++)
                    Thread.Sleep(50);
                Thread.Sleep(100);
                return File.Exists(log) ? File.ReadAllLines(log).OrderBy(a => a).ToList() : new List<string>();
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
                Environment.SetEnvironmentVariable("OPENER_LOG", null);
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void InfoCenterCommandsOpenTheAddressesOfTheRegistry()
        {
            HostApplicationServices.Current.MachineRegistryProductRootKey = ProductKey;
            try
            {
                using (RegistryKey product = Registry.LocalMachine.CreateSubKey(ProductKey))
                using (RegistryKey infoCenter = product.CreateSubKey(@"CadManagerControl\Infocenter"))
                {
                    product.SetValue("HelpDownloadURL", "https://help.example.com/offline");
                    product.SetValue("LanguagePacksDownloadURL", "https://download.example.com/languagepacks");
                    infoCenter.SetValue("ProductOnFacebookURL", "https://social.example.com/facebook/product");
                    infoCenter.SetValue("ProductOnTwitterURL", "https://social.example.com/twitter/product");
                    infoCenter.SetValue("SubscriptionURL", "");
                }
                string feedback = ResxResource.GetString("FEEDBACK_URL");

                // No subscription address and no language packs for the product: nothing opens for them.
                Utils.LangPackSupported = false;
                Assert.Equal(new[] { "https://help.example.com/offline", feedback, "https://social.example.com/facebook/product", "https://social.example.com/twitter/product" }.OrderBy(a => a),
                    Opened(new[] { "https://help.example.com/offline", feedback, "https://social.example.com/facebook/product", "https://social.example.com/twitter/product" }, () =>
                    {
                        InfoCenterCommands.DownloadOfflineHelp();
                        InfoCenterCommands.SendFeedback();
                        InfoCenterCommands.DownloadLanguagePacks();
                        InfoCenterCommands.OpenSubscription();
                        InfoCenterCommands.OpenFacebookWithProduct();
                        InfoCenterCommands.OpenTwitterWithProduct();
                    }));

                Utils.LangPackSupported = true;
                Assert.Equal(new[] { "https://download.example.com/languagepacks" },
                    Opened(new[] { "https://download.example.com/languagepacks" }, InfoCenterCommands.DownloadLanguagePacks));
            }
            finally
            {
                Utils.LangPackSupported = false;
                Registry.LocalMachine.DeleteSubKeyTree(ProductKey, false);
            }
        }

        [Fact]
        public void OpenUrlOpensTheTypedAddressSignedWhenSignedIn()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument ?? Application.DocumentManager.Add("acad.dwt");
            try
            {
                // Signed in: the query string is encoded and the address signed.
                Application.SetSystemVariable("ONLINEUSERNAME", "user");
                WSUtils.SignPrefix = "https://sign.example.com/s?u=";
                doc.Editor.TypedStrings.Enqueue("https://www.example.com/find?q=a&b=c");
                Assert.Equal(new[] { "https://sign.example.com/s?u=https://www.example.com/find%3fq%3da%26b%3dc" },
                    Opened(new[] { "https://sign.example.com/s?u=https://www.example.com/find%3fq%3da%26b%3dc" }, Autodesk.AutoCAD.ExchangeServices.Commands.OpenUrl));

                // Signing gives nothing: the typed address as it was; a cancelled prompt opens nothing.
                WSUtils.SignPrefix = null;
                doc.Editor.TypedStrings.Enqueue("https://www.example.com/find?q=a");
                Assert.Equal(new[] { "https://www.example.com/find?q=a" },
                    Opened(new[] { "https://www.example.com/find?q=a" }, () =>
                    {
                        Autodesk.AutoCAD.ExchangeServices.Commands.OpenUrl();
                        Autodesk.AutoCAD.ExchangeServices.Commands.OpenUrl();
                    }));
            }
            finally
            {
                Application.SetSystemVariable("ONLINEUSERNAME", "");
                WSUtils.SignPrefix = null;
                doc.Editor.TypedStrings.Clear();
            }
        }

        [Fact]
        public void ProductProfileIsReadFromTheProductKey()
        {
            const string key = @"Software\Tests\Host\R19.1\PROD-D013:409";
            HostApplicationServices services = HostApplicationServices.Current;
            string machineKey = services.MachineRegistryProductRootKey, userKey = services.UserRegistryProductRootKey;
            // The user key differs, so that a profile read from it would show.
            services.MachineRegistryProductRootKey = key;
            services.UserRegistryProductRootKey = @"Software\Tests\Host\R19.1\PROD-B001:407";
            services.Program = "prog";
            try
            {
                using (RegistryKey product = Registry.LocalMachine.CreateSubKey(key))
                {
                    product.SetValue("Release", "19.1");
                    product.SetValue("SerialNumber", "000-00000000");
                }
                // The product line and release come from the host's UPI data, not the key; the service reads it once.
                Application.InfoCenter.UPIXMLData = "<upivalue><upi name=\"productline\" id=\"ACD\"><upi name=\"release\" id=\"2013\"/></upi></upivalue>";
                var connector = new Autodesk.AutoCAD.AcInfoCenterConn.CommCntrAcCon();

                var profile = connector.GetProductProfile();
                Assert.Equal("409", profile.Locale);
                Assert.EndsWith(":prog:D013:R19.1", profile.ProductNameVersion);
                Assert.Equal("000-00000000", profile.SerialNumber);

                // The profile key comes from the user key: version 1 keeps no profile per user profile; 13 does.
                Application.SetSystemVariable("CPROFILE", "<<Unnamed Profile>>");
                Assert.Equal("", connector.CurrentProfileKey);
                services.UserRegistryProductRootKey = key;
                Assert.Equal(key + @"\Profiles\<<Unnamed Profile>>", connector.CurrentProfileKey);
            }
            finally
            {
                services.MachineRegistryProductRootKey = machineKey;
                services.UserRegistryProductRootKey = userKey;
                Registry.LocalMachine.DeleteSubKeyTree(@"Software\Tests\Host", false);
            }
        }

        [Fact]
        public void OtherSyncCommandsNeedSyncAndASignIn()
        {
            DataSyncManager manager = DataSyncManager.GetManager();
            manager.Calls.Clear();
            Utils.Dialogs.Clear();
            int logins = WSUtils.Logins;
            try
            {
                // Signed out and the sign-in fails: nothing opens.
                manager.LoggedInState = false;
                Commands.ViewOnlineAccount();
                Commands.SyncOptions();
                Commands.SyncSettings();
                Assert.Equal(logins + 3, WSUtils.Logins);
                Assert.Empty(manager.Calls);
                Assert.Empty(Utils.Dialogs);

                manager.LoggedInState = true;
                Commands.ViewOnlineAccount();
                Commands.SyncOptions();
                Commands.SyncSettings();
                Assert.Equal(new[] { "ViewOnlineAccount" }, manager.Calls);
                Assert.Equal(new[] { "Options:10", "Settings" }, Utils.Dialogs);

                // Customization sync off in the product: none of them does anything.
                Utils.CustSyncEnabled = false;
                Commands.ViewOnlineAccount();
                Commands.SyncOptions();
                Commands.SyncSettings();
                Assert.Single(manager.Calls);
                Assert.Equal(2, Utils.Dialogs.Count);
            }
            finally
            {
                Utils.CustSyncEnabled = true;
                manager.LoggedInState = false;
                Utils.Dialogs.Clear();
            }
        }

        [Fact]
        public void OutOfSyncIsToldAfterTheSecondSyncError()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument ?? Application.DocumentManager.Add("acad.dwt");
            DataSyncManager manager = DataSyncManager.GetManager();
            if (Autodesk.Windows.ComponentManager.InfoCenterPaletteManager == null)
                Autodesk.Windows.ComponentManager.InfoCenterPaletteManager = new Autodesk.Internal.InfoCenter.PaletteMgr();
            var balloons = Autodesk.Windows.ComponentManager.InfoCenterPaletteManager.ShownBalloons;
            balloons.Clear();
            Application.SetSystemVariable(Autodesk.AutoCAD.Windows.Sync.SyncService.SYSVAR_ONLINESETTINGSSYNC, (short)1);
            var notification = new Autodesk.AutoCAD.Windows.Sync.SyncBalloonNotification();
            try
            {
                manager.RaiseSyncStatus(SyncStatus.SyncError);
                Assert.Empty(balloons);
                manager.RaiseSyncStatus(SyncStatus.SyncError);
                Assert.Equal(new[] { "CustSyncOutOfSyncErrorBalloon" }, balloons);
                Assert.True(Autodesk.AutoCAD.Windows.Sync.SyncService.IsOutOfSync);

                manager.RaiseSyncStatus(SyncStatus.SyncSuccess);
                Assert.False(Autodesk.AutoCAD.Windows.Sync.SyncService.IsOutOfSync);
            }
            finally
            {
                Application.SetSystemVariable(Autodesk.AutoCAD.Windows.Sync.SyncService.SYSVAR_ONLINESETTINGSSYNC, (short)0);
                balloons.Clear();
            }
        }

        [Fact]
        public void ContextualTabRulesAreCompiledAndEvaluated()
        {
            // Load reads the rule files with the WPF XamlReader, which Mono lacks: the rules go to Compile
            // here, and the assembly it writes is loaded as Load does.
            string dir = Path.Combine(Path.GetTempPath(), "rules-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            MethodInfo compile = typeof(TabEvaluatorFactory).GetMethod("Compile", BindingFlags.NonPublic | BindingFlags.Static);
            Selection selection = Application.UIBindings.Collections.Selection;
            try
            {
                // Two rule files: the later one (by Ordering) replaces the rule of the same Uid.
                var early = new TabSelectorRules { Ordering = 2 };
                var late = new TabSelectorRules { Ordering = 1 };
                var hatch = new Rule { Uid = "HatchRule", DisplayName = "Hatch", Content = "Selection.ContainsOnly(new string[] { \"Hatch\" })", Activate = true };
                var old = new Rule { Uid = "HatchRule", Content = "false" };
                early.Rules.Add(hatch);
                late.Rules.Add(old);
                string path = Path.Combine(dir, "ContextualTabSelectorRules.dll");
                compile.Invoke(null, new object[] { new List<TabSelectorRules> { early, late }, path });

                var evaluator = (ITabEvaluator)Assembly.Load(File.ReadAllBytes(path)).CreateInstance("Autodesk.AutoCAD.Ribbon.TabEvaluator");
                Rule rule = evaluator.Rules.Single();
                Assert.Equal("Hatch", rule.DisplayName);
                Assert.True(rule.Activate);
                // The tabs of a rule come from the customization's tab selectors (RibbonPaletteSet.AddRulesTab).
                rule.Tabs.Add("MAIN.ID_TabHatch");
                selection.TypeNames.Add("Hatch");
                Assert.Equal(new[] { "MAIN.ID_TabHatch" }, evaluator.Evaluate(Rule.TriggerCondition.Selection));
                selection.TypeNames.Add("Line");
                Assert.Empty(evaluator.Evaluate(Rule.TriggerCondition.Selection));

                // A rule that does not compile is reported.
                var bad = new TabSelectorRules();
                bad.Rules.Add(new Rule { Uid = "Bad", Content = "NoSuchThing" });
                var e = Assert.Throws<TargetInvocationException>(() => compile.Invoke(null, new object[] { new List<TabSelectorRules> { bad }, Path.Combine(dir, "Bad.dll") }));
                Assert.StartsWith("Error Compiling Expression", e.InnerException.Message);
            }
            finally
            {
                selection.TypeNames.Clear();
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void TypedNamesMatchWholePrefixOrMiddle()
        {
            Assert.Equal(HintMatchType.HundredPercentMatch, HintNameComparer.Match("LINE", "_line", true));
            Assert.Equal(HintMatchType.NoMatch, HintNameComparer.Match("LINE", "_line", false));
            Assert.Equal(HintMatchType.PrefixMatch, HintNameComparer.Match("'LAYER", "la", true));
            Assert.Equal(HintMatchType.MidStringMatch, HintNameComparer.Match("LAYER", "yer", false));
            Assert.Equal(HintMatchType.NoMatch, HintNameComparer.Match("LAYER", "lax", true));
        }

        class Source : IValue
        {
            public object Value { get; set; }
        }

        [Fact]
        public void CheckersCompareTheValueAsText()
        {
            var source = new Source { Value = 5 };
            Assert.Same(source, new VerifyChecker(source, false)["5"]);
            Assert.Null(new VerifyChecker(source, true)["5"]);
            Assert.True(new EqualityChecker(new Source { Value = "Solid" }, false)["SOLID"]);
            Assert.True(new EqualityChecker(new Source(), false)["Null"]);
            Assert.True(new EqualityChecker(new Source { Value = "x" }, true)["y"]);
        }

        [Fact]
        public void SurfaceRulesHideTheGenericRuleAfterASpecificOne()
        {
            Selection selection = Application.UIBindings.Collections.Selection;
            selection.TypeNames.Add("Surface");
            selection.CommonProperties["CreationActionBodyType"] = new CommonProperty(3);
            try
            {
                SurfaceRules rules = SurfaceRules.Instance;
                Assert.False(rules.OffsetSurfaceSelected(selection));
                Assert.True(rules.GenericSurfaceSelected(selection));
                Assert.True(rules.PatchSurfaceSelected(selection));
                Assert.False(rules.GenericSurfaceSelected(selection));
                Assert.False(rules.ExtrudedSurfaceSelected(selection));
                Assert.True(rules.GenericSurfaceSelected(selection));
            }
            finally
            {
                selection.TypeNames.Clear();
                selection.CommonProperties.Clear();
            }
        }

        [Fact]
        public void ABlockOfTwoSurfacesIsNotABlockWithOneSolidOrSurface()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument ?? Application.DocumentManager.Add("acad.dwt");
            Database db = doc.Database;
            ObjectId blockRef;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var blocks = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForWrite);
                var block = new BlockTableRecord { Name = "TwoSurfaces" };
                ObjectId blockId = blocks.Add(block);
                block.AppendEntity(new Surface());
                block.AppendEntity(new Surface());
                var model = (BlockTableRecord)tr.GetObject(blocks[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                blockRef = model.AppendEntity(new BlockReference { BlockTableRecord = blockId });
                tr.Commit();
            }
            using (Transaction tr = db.TransactionManager.StartTransaction())
                Assert.False(SurfaceRules.Instance.BlockWithSolidOrSurfaceSelected(new DataItem(tr.GetObject(blockRef, OpenMode.ForRead))));
        }

        [Fact]
        public void NewHatchesGoOnHplayerOrTheCurrentLayer()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument ?? Application.DocumentManager.Add("acad.dwt");
            Database db = HostApplicationServices.WorkingDatabase;
            Application.SetSystemVariable("HPLAYER", "Hatching");
            Assert.Equal(db.Clayer, HatchUtil.GetHPLayer());

            ObjectId hatching;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForWrite);
                hatching = layers.Has("Hatching") ? layers["Hatching"] : layers.Add(new LayerTableRecord { Name = "Hatching" });
                tr.Commit();
            }
            Assert.Equal(hatching, HatchUtil.GetHPLayer());
            // No hatch selected: no hatch to take a layer from.
            Assert.True(HatchUtil.GetHatchLayer().IsNull);
        }

        [Fact]
        public void SearchKeywordsMatchAtAWordStartUnlessWildcarded()
        {
            Assert.True(Autodesk.AutoCAD.Internal.Windows.SearchUtil.SearchKeywordExists("Multiline Text", "text"));
            Assert.False(Autodesk.AutoCAD.Internal.Windows.SearchUtil.SearchKeywordExists("Multiline Text", "line"));
            Assert.True(Autodesk.AutoCAD.Internal.Windows.SearchUtil.SearchKeywordExists("Multiline Text", "*line"));
            Assert.True(Autodesk.AutoCAD.Internal.Windows.SearchUtil.SearchKeywordExists("Line", "li"));
            Assert.False(Autodesk.AutoCAD.Internal.Windows.SearchUtil.SearchKeywordExists("", "li"));
        }
    }
}
