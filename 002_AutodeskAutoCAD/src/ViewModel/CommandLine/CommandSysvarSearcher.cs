/*
 * Searches the host's completion lists for commands and system variables: auto-complete, then
 * auto-correct, then the internal commands, each on the same context and each only when the
 * command-line settings enable it. The helper GetFirstHintItem gives the first command or system
 * variable hint of a result.
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class CommandSysvarSearcher : CompositeHintSearcher
    {
        private AutoCompleteSearcher mAutoCompleteSearcher = new AutoCompleteSearcher();
        private AutoCorrectSearcher mAutoCorrectSearcher = new AutoCorrectSearcher();
        private InternalCommandSearcher mInternalCommandSearcher = new InternalCommandSearcher();

        public CommandSysvarSearcher()
        {
            SubSearchers.Add(mAutoCompleteSearcher);
            SubSearchers.Add(mAutoCorrectSearcher);
            SubSearchers.Add(mInternalCommandSearcher);
        }

        protected override bool ContextCheck()
        {
            SubSearchers.Clear();
            if (CommandLineSettings.Instance.AutoComplete)
                SubSearchers.Add(mAutoCompleteSearcher);
            if (CommandLineSettings.Instance.AutoCorrect)
                SubSearchers.Add(mAutoCorrectSearcher);
            SubSearchers.Add(mInternalCommandSearcher);
            return true;
        }

        public static CommandSysvarHintItem GetFirstHintItem(HintSearchResult result)
        {
            if (result == null)
                return null;
            foreach (HintItem item in result.Hints)
            {
                CommandSysvarHintItem hintItem = item as CommandSysvarHintItem;
                if (hintItem != null)
                    return hintItem;
            }
            return null;
        }
    }
}
