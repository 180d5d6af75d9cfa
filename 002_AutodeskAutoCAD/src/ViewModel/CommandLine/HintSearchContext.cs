/*
 * What one search of the typed text shares between its searchers: the input, how the search runs,
 * and the result each kind of searcher leaves for the ones after it.
 */
namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class HintSearchContext
    {
        public HintSearchContext(string userInput)
        {
            this.UserInput = userInput;
            this.RelativeCommandName = string.Empty;
        }

        public string UserInput { get; set; }

        /// <summary>
        /// When set, each searcher first checks whether it takes part (HintSearcher.ContextCheck).
        /// </summary>
        public bool ContextualSearch { get; set; }

        /// <summary>
        /// Set while the user is still typing: only quick answers are wanted.
        /// </summary>
        public bool FastSearch { get; set; }

        public HintSearchResult AutoCompleteSearchResult { get; set; }

        public HintSearchResult AutoCorrectSearchResult { get; set; }

        public HintSearchResult InternalCommandSearchResult { get; set; }

        public HintSearchResult DwgContentSearchResult { get; set; }

        public CommandSysvarHintItem FirstStartWithItemInAutoComplete { get; set; }

        public bool AutoCorrectHasClearWinner { get; set; }

        public string RelativeCommandName { get; set; }
    }
}
