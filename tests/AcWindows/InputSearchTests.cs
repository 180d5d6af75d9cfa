using System;
using System.IO;
using System.Linq;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ViewModel.CommandLine;
using Autodesk.AutoCAD.Windows.Data;
using Xunit;

namespace Tests.AcWindows
{
    // The command-line input search: the host lists come from the stand-in (its commands, among them LINE,
    // and system variables); the searchers, the settings and the choice of a hint are the project's own. (Content hints carry WPF images and are followed
    // through the code only.)
    [Collection("AcWindows")]
    public class InputSearchTests
    {
        static CommandLineItem Command(string name) => new CommandLineItem(name, CommandLineItemType.Command, null);

        static InputSearchTests()
        {
            AutoCompleteList.Commands.Add(new CommandLineItem("LA", CommandLineItemType.Alias, "LAYER"));
            AutoCompleteList.Commands.Add(Command("OSNAPLIST"));
            AutoCorrectList.Results["lnie"] = new[] { Command("LINE"), Command("LINETYPE") };
            HatchPatterns.Instance.AllPatterns.AddRange(new[] { "ANSI31", "ANSI32" });
        }

        [Fact]
        public void TypedTextGivesCommandHintsAndTheRelatedCommand()
        {
            var context = CommandLineService.Search("li", false);

            var hints = context.AutoCompleteSearchResult.Hints.Select(h => h.Value).ToList();
            Assert.Equal("LINE", hints[0]);
            Assert.Contains("OSNAPLIST", hints);
            Assert.Equal("LINE", context.FirstStartWithItemInAutoComplete.Value);
            Assert.Equal(HintCategoryType.Command, context.FirstStartWithItemInAutoComplete.Type);
            // No layer or pattern holds "li": the content search ran and found nothing.
            Assert.False(context.DwgContentSearchResult.HasResult);
            Assert.Equal("LINE", context.RelativeCommandName);

            // An alias stands for its command, which the content search takes as the related command.
            var alias = CommandLineService.Search("la", false);
            Assert.Equal("LAYER", alias.RelativeCommandName);
        }

        [Fact]
        public void ChoosingAHintSendsItsCommandStringAndEnter()
        {
            var doc = Application.DocumentManager.MdiActiveDocument ?? Application.DocumentManager.Add("acad.dwt");
            doc.PendingInput.Clear();
            var line = CommandLineService.Search("li", false).AutoCompleteSearchResult.Hints[0];

            line.Command.Execute(line);

            Assert.Equal("LINE\n", doc.PendingInput.Dequeue());
        }

        [Fact]
        public void HostAppHandsAWordThatIsNoCommandToTheInputSearch()
        {
            TextWriter console = Console.Out;
            var written = new StringWriter();
            Console.SetOut(written);
            try
            {
                HostApp.Program.Load(typeof(CommandLineService).Assembly.Location);
                HostApp.Program.Run("li");
                HostApp.Program.Run("NOPE");
            }
            finally
            {
                Console.SetOut(console);
            }

            // The host's LINE, and a command of the plug-in just loaded that holds the text further on.
            string[] lines = written.ToString().Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Contains("Hint \"LINE\" sends LINE", lines);
            Assert.Contains("Hint \"ONLINESYNC\" sends ONLINESYNC", lines);
            Assert.Equal("Unknown command \"NOPE\".", lines.Last());
        }

        [Fact]
        public void SettingsAndFastSearchDecideWhichSearchesRun()
        {
            var settings = CommandLineSettings.Instance;
            try
            {
                // A mistype without a clear winner gives nothing while typing; content is not searched then.
                var fast = CommandLineService.Search("lnie", true);
                Assert.False(fast.AutoCorrectSearchResult.HasResult);
                Assert.Null(fast.DwgContentSearchResult);
                AutoCorrectList.ClearWinners.Add("lnie");
                Assert.Equal(new[] { "LINE" }, CommandLineService.Search("lnie", true).AutoCorrectSearchResult.Hints.Select(h => h.Value));

                settings.AutoComplete = false;
                settings.SearchContent = false;
                var off = CommandLineService.Search("li", false);
                Assert.Null(off.AutoCompleteSearchResult);
                Assert.Null(off.DwgContentSearchResult);
            }
            finally
            {
                AutoCorrectList.ClearWinners.Remove("lnie");
                settings.AutoComplete = true;
                settings.SearchContent = true;
            }
        }

        [Fact]
        public void ContentOrderComesBackFromTheOptionsDialogByName()
        {
            // The options dialog keeps only names; an add-in's category must keep its key on the way back.
            CommandLineSettings.ContentItem.AddExtendedItem("K", "Palette blocks");
            try
            {
                var back = CommandLineSettings.Instance.ContentOrderList.Select(i => CommandLineSettings.ContentItem.CreateWithName(i.Name, i.Name != "Layer")).ToList();
                Assert.Equal(7, back.Count);
                Assert.Equal(HintItemType.Layer, back[1].Type);
                Assert.False(back[1].Enabled);
                Assert.Equal("K", back[6].StringKey);
                Assert.Equal(HintItemType.Extended, back[6].Type);
            }
            finally
            {
                CommandLineSettings.ContentItem.RemoveExtendedItem("K");
            }
            Assert.Equal(6, CommandLineSettings.Instance.ContentOrderList.Count);
        }
    }
}
