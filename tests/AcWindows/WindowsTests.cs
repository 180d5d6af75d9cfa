using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Windows;
using Xunit;

namespace Tests.AcWindows
{
    // The plain parts of 002's Windows and Internal/Windows folders: the help topic of a macro, the string
    // table, the command-event fan-out and the rollover colour's text form. The quick views, the menus, the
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
            Application.SetSystemVariable("TILEMODE", (short)0);
            Assert.Equal("pline", HelpInformation.GetTopicFromMacro("$M=$(if,$(getvar,TILEMODE),^C^C_line,^C^C_pline)"));
            Assert.Equal(string.Empty, HelpInformation.GetTopicFromMacro("$(getvar,TILEMODE)"));
        }

        // ResxResource itself cannot start under Mono (its ResourceManager reads the assembly's attributes,
        // among them the WPF ThemeInfo), so the table is read under the manifest name ResxResource loads.
        [Fact]
        public void StringTableHoldsEveryKeyTheAssemblyReads()
        {
            var table = new Dictionary<string, object>();
            using (Stream stream = typeof(HelpInformation).Assembly.GetManifestResourceStream("Autodesk.AutoCAD.Windows.Resources.StringResource.resources"))
            using (var reader = new System.Resources.ResourceReader(stream))
                foreach (System.Collections.DictionaryEntry entry in reader)
                    table[(string)entry.Key] = entry.Value;

            string src = Path.Combine(Path.GetDirectoryName(new Uri(typeof(WindowsTests).Assembly.CodeBase).LocalPath), "..", "..", "002_AutodeskAutoCAD", "src");
            var keys = new HashSet<string>();
            foreach (string file in Directory.GetFiles(src, "*.cs", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"ResxResource\s*\.\s*Get(String|Object)\s*\(\s*@?""([^""]*)""\s*\)"))
                    keys.Add(m.Groups[2].Value);
            foreach (string file in Directory.GetFiles(src, "*.xaml", SearchOption.AllDirectories))
                foreach (Match m in Regex.Matches(File.ReadAllText(file), @"ResxResource\.GroupName\}\s*,\s*Path=(\w+)"))
                {
                    keys.Add(m.Groups[1].Value);
                    Assert.NotNull(typeof(ResxResource).GetProperty(m.Groups[1].Value));
                }

            Assert.True(keys.Count > 200);
            Assert.Empty(keys.Where(k => !table.ContainsKey(k)));
            Assert.Contains("X", string.Format((string)table["Exit"], "X"));
            Assert.Contains("{0}", (string)table["SearchGroupRibbon"]);
            Assert.IsType<byte[]>(table["DykTemplate"]);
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
