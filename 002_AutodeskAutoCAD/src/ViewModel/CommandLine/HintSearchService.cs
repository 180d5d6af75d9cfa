/*
 * Runs the hint searchers on the text typed at the command line: the command and system variable
 * search first, then the drawing-content search, which reads the auto-complete result of the same
 * context. Choosing a hint sends its command string to the active drawing.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class HintSearchService
    {
        private CommandSysvarSearcher mCommandSysvarSearcher = new CommandSysvarSearcher();
        private DwgContentSearcher mDwgContentSearcher = new DwgContentSearcher();

        static HintSearchService()
        {
            // Hint items read the command when they are made, so it is set before any search.
            if (AcHintItem.CmdExecuteHintItem == null)
                AcHintItem.CmdExecuteHintItem = Util.CreateDelegateCommand(new System.Action<object>(ExecuteHintItem));
        }

        /// <summary>
        /// Searches for the hints of the typed text; fastSearch is set while the user is still
        /// typing. The context holds the result of each kind of search.
        /// </summary>
        public HintSearchContext Search(string userInput, bool fastSearch)
        {
            HintSearchContext context = new HintSearchContext(userInput);
            context.ContextualSearch = true;
            context.FastSearch = fastSearch;
            mCommandSysvarSearcher.Search(context);
            mDwgContentSearcher.Search(context);
            return context;
        }

        /// <summary>
        /// Sends the command string of the chosen hint to the active drawing; an empty string
        /// (for example a frozen layer) sends nothing.
        /// </summary>
        public static void ExecuteHintItem(object parameter)
        {
            HintItem item = parameter as HintItem;
            if (item == null)
                return;
            string command = item.GetCommandExecutableString();
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (string.IsNullOrEmpty(command) || doc == null)
                return;
            doc.SendStringToExecute(command, true, false, true);
        }
    }
}
