/*
 * The command line's service. It runs the hint searchers on the text typed at the command line:
 * the command and system variable search first, then the drawing-content search, which reads the
 * auto-complete result of the same context; choosing a hint sends its command string, with the Enter
 * that runs it, to the active drawing. It also keeps the command line's profile data and makes the palette set that holds the
 * command line when it is docked in the main frame.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Util = Autodesk.AutoCAD.Ribbon.Util;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal static class CommandLineService
    {
        private static CommandSysvarSearcher mCommandSysvarSearcher = new CommandSysvarSearcher();
        private static DwgContentSearcher mDwgContentSearcher = new DwgContentSearcher();
        private static CommandLineProfileData mProfileData = new CommandLineProfileData();

        static CommandLineService()
        {
            // Hint items read the command when they are made, so it is set before any search.
            if (AcHintItem.CmdExecuteHintItem == null)
                AcHintItem.CmdExecuteHintItem = Util.CreateDelegateCommand(new Action<object>(ExecuteHintItem));
        }

        public static CommandLineProfileData ProfileData
        {
            get { return mProfileData; }
        }

        /// <summary>
        /// Searches for the hints of the typed text; fastSearch is set while the user is still
        /// typing. The context holds the result of each kind of search.
        /// </summary>
        public static HintSearchContext Search(string userInput, bool fastSearch)
        {
            HintSearchContext context = new HintSearchContext(userInput);
            context.ContextualSearch = true;
            context.FastSearch = fastSearch;
            mCommandSysvarSearcher.Search(context);
            mDwgContentSearcher.Search(context);
            return context;
        }

        /// <summary>
        /// Sends the command string of the chosen hint to the active drawing, ended by the Enter
        /// that the command line waits for; an empty string (for example a frozen layer) sends nothing.
        /// </summary>
        public static void ExecuteHintItem(object parameter)
        {
            HintItem item = parameter as HintItem;
            if (item == null)
                return;
            string command = item.GetCommandExecutableString();
            Document doc = Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.MdiActiveDocument;
            if (string.IsNullOrEmpty(command) || doc == null)
                return;
            doc.SendStringToExecute(command + "\n", true, false, true);
        }

        /// <summary>
        /// Makes the palette set that holds the command line; the command line goes into the
        /// border, which the palette set shows.
        /// </summary>
        public static PaletteSet GetCommandLinePaletteSet(out Border border)
        {
            border = new Border();
            PaletteSet paletteSet = new PaletteSet(ResxResource.GetString("CML_PaletteSet_Title"), mPaletteSetId);
            paletteSet.AddVisual("CommandLine", border, true);
            return paletteSet;
        }

        private static readonly Guid mPaletteSetId = new Guid("5E1A2C3B-7D4F-4E6A-9B8C-0D1E2F3A4B5C");
    }

    /// <summary>
    /// What the profile keeps of the command line: its size when docked, read from the current
    /// profile's CommandLine section (DockedWidth, DockedHeight); a plain size when it has none.
    /// </summary>
    internal class CommandLineProfileData
    {
        public CommandLineProfileData()
        {
            DockedSize = new Size(800, 100);
            IConfigurationSection section = Autodesk.AutoCAD.ApplicationServices.Application.UserConfigurationManager.OpenCurrentProfile().OpenSubsection("CommandLine");
            if (section != null)
                DockedSize = new Size(Convert.ToDouble(section.ReadProperty("DockedWidth", DockedSize.Width)), Convert.ToDouble(section.ReadProperty("DockedHeight", DockedSize.Height)));
        }

        public Size DockedSize { get; set; }
    }
}
