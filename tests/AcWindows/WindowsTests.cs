using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Sync;
using Autodesk.Windows;
using Xunit;

namespace Tests.AcWindows
{
    // The plain parts of 002's Windows and Internal/Windows folders: the help topic of a macro, the string
    // table, the online sync command, the command-event fan-out and the rollover colour's text form. The quick views, the menus, the
    // toolbar and the sync menu are WPF and followed through the code only.
    [Collection("AcWindows")]
    public class WindowsTests
    {
        class Target : ICommandEventTarget
        {
            public readonly List<string> Events = new List<string>();
            public void CommandWillStart(Document doc, string commandName) { Events.Add("start " + doc.Name + " " + commandName); }
            public void CommandEnded(Document doc, string commandName) { Events.Add("end " + doc.Name + " " + commandName); }
            public void CommandCancelled(Document doc, string commandName) { Events.Add("cancel " + doc.Name + " " + commandName); }
            public void CommandFailed(Document doc, string commandName) { Events.Add("fail " + doc.Name + " " + commandName); }
        }

        [Fact]
        public void HelpTopicIsTheFirstWordOfTheMacro()
        {
            Assert.Equal("qnew", HelpInformation.GetTopicFromMacro("_qnew"));
            Assert.Equal("line", HelpInformation.GetTopicFromMacro("^C^C_line"));
            Assert.Equal("-layer", HelpInformation.GetTopicFromMacro("^C^C-layer"));
            Assert.Null(HelpInformation.GetTopicFromMacro(string.Empty));

            // A "$" macro is evaluated first; only a "$M=" result names a topic.
            Application.SetSystemVariable("TILEMODE", (short)1);
            Assert.Equal("line", HelpInformation.GetTopicFromMacro("$M=$(if,$(getvar,TILEMODE),^C^C_line,^C^C_pline)"));
            Assert.Equal(string.Empty, HelpInformation.GetTopicFromMacro("$(getvar,TILEMODE)"));
        }

        [Fact]
        public void StringTableHoldsEveryKeyTheAssemblyReads()
        {
            string src = Path.Combine(Path.GetDirectoryName(new Uri(typeof(WindowsTests).Assembly.CodeBase).LocalPath), "..", "..", "002_AutodeskAutoCAD", "src");
            var keys = new HashSet<string>();
            foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"ResxResource\s*\.\s*GetString\s*\(\s*@?""([^""]*)""\s*\)"))
                    keys.Add(m.Groups[1].Value);
            foreach (string file in Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"ResxResource\.GroupName\}\s*,\s*Path=(\w+)"))
                {
                    keys.Add(m.Groups[1].Value);
                    Assert.Equal(ResxResource.GetString(m.Groups[1].Value), typeof(ResxResource).GetProperty(m.Groups[1].Value).GetValue(ResxResource.GroupName));
                }

            Assert.True(keys.Count > 200);
            Assert.Empty(keys.Where(k => string.IsNullOrEmpty(ResxResource.GetString(k))));
            Assert.Contains("X", string.Format(ResxResource.GetString("Exit"), "X"));
            Assert.Contains("{0}", ResxResource.GetString("SearchGroupRibbon"));
            Assert.IsType<byte[]>(ResxResource.GetObject("DykTemplate"));
            Assert.IsType<byte[]>(ResxResource.GetObject("DykTemplateNoImage"));
        }

        [Fact]
        public void SyncCommandFollowsTheUsersChoice()
        {
            DataSyncManager manager = DataSyncManager.GetManager();
            var asked = new List<string>();
            manager.LoggedInState = true;
            manager.Calls.Clear();
            try
            {
                // Sync on: the disable dialog; "disable" (1002) turns it off.
                TaskDialog.Answer = dialog => { asked.Add(dialog.Id); return (int)SyncService.CustomizationSyncChoice.DisableSync; };
                Application.SetSystemVariable(SyncService.SYSVAR_ONLINESETTINGSSYNC, (short)1);
                SyncService.SyncMySettings();
                Assert.Equal(new[] { AcadTaskDialogs.AutoCADDisableCustomizationSync }, asked);
                Assert.Equal(new[] { "DisableSync" }, manager.Calls);
                Assert.Equal((short)0, SyncService.OnlineSettingsSync);

                // Sync off with local settings that changed: "enable" (1001) turns it on and shows the conflict.
                manager.Calls.Clear();
                asked.Clear();
                manager.DataInSyncFolder = true;
                manager.DataUpdated = true;
                TaskDialog.Answer = dialog => { asked.Add(dialog.Id); return (int)SyncService.CustomizationSyncChoice.EnableSync; };
                SyncService.SyncMySettings();
                Assert.Equal(new[] { AcadTaskDialogs.AutoCADEnableCustomizationSync }, asked);
                Assert.Equal(new[] { "EnableSync" }, manager.Calls);
                Assert.Contains("ConflictingSettings", Utils.Dialogs);

                // A new computer: nothing local, settings in the cloud; yes enables sync and syncs at once.
                Application.SetSystemVariable(SyncService.SYSVAR_ONLINESETTINGSSYNC, (short)0);
                manager.Calls.Clear();
                manager.DataInSyncFolder = false;
                manager.DataInCloud = true;
                Utils.NewComputerAnswer = true;
                SyncService.SyncMySettings();
                Assert.Equal(new[] { "EnableSync", "SyncSettingsFirstTime" }, manager.Calls);
            }
            finally
            {
                TaskDialog.Answer = null;
                manager.LoggedInState = false;
                manager.DataInSyncFolder = manager.DataInCloud = manager.DataUpdated = false;
                Utils.NewComputerAnswer = false;
            }
        }

        [Fact]
        public void CommandEventsReachTheTargetsOfTheCurrentDrawingOnly()
        {
            if (Application.DocumentManager.MdiActiveDocument == null)
                Application.DocumentManager.Add("acad.dwt");
            Document first = Application.DocumentManager.MdiActiveDocument;
            var target = new Target();

            CommandEventReactor.Instance.Add(target);
            first.RaiseCommandWillStart("LINE");
            first.RaiseCommandEnded("LINE");

            Document second = Application.DocumentManager.Add("acad.dwt");
            Application.DocumentManager.RaiseDocumentBecameCurrent(second);
            second.RaiseCommandFailed("MOVE");

            CommandEventReactor.Instance.Remove(target);
            first.RaiseCommandCancelled("LINE");

            Assert.Equal(new[] { "start " + first.Name + " LINE", "end " + first.Name + " LINE", "fail " + second.Name + " MOVE" }, target.Events);
        }

        [Fact]
        public void RolloverColorKeepsItsColourAndNameAsText()
        {
            var converter = new RolloverColorConverter();
            var color = new RolloverColor(Autodesk.AutoCAD.Colors.Color.FromRgb(255, 128, 0)) { ColorName = "Orange, light" };

            string text = (string)converter.ConvertTo(null, null, color, typeof(string));
            var back = (RolloverColor)converter.ConvertFrom(null, null, text);

            Assert.Equal("255,128,0,Orange, light", text);
            Assert.Equal(System.Drawing.Color.FromArgb(255, 128, 0).ToArgb(), back.SymbolColor.ColorValue.ToArgb());
            Assert.Equal("Orange, light", back.ColorName);
            Assert.Throws<FormatException>(() => converter.ConvertFrom(null, null, "12"));
        }
    }
}
