/*
 * Turns command-line completion lists into command hints and records each result in the shared
 * search context for later searchers. The base class wraps every item and flags an exact match.
 * Auto-complete also records the item that the content search uses as its related command, the
 * exact-match variant trims the list to that one hint, and auto-correct can cut results down
 * during fast searches.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal abstract class CommandLineItemSearcher : HintSearcher
    {
        protected abstract IEnumerable<CommandLineItem> GetCommandLineItemCollection();
        public override HintSearchResult DoSearch()
        {
            HintItem hundredPercentHint = null;
            List<HintItem> hints = new List<HintItem>();
            int i = 0;
            foreach (var item in GetCommandLineItemCollection())
            {
                var hi = new CommandSysvarHintItem(item);
                hints.Add(hi);
                if (i++ == 0)
                {
                    // Leading quote and underscore prefixes are ignored, so input "_LINE" counts
                    // as an exact match for LINE.
                    if (HintNameComparer.Match(item.Value, Context.UserInput, true) == HintMatchType.HundredPercentMatch)
                        hundredPercentHint = hi;
                }
            }

            return new HintSearchResult(this, hints, hundredPercentHint);
        }
    }

    internal class AutoCompleteSearcher : CommandLineItemSearcher
    {
        public override HintSearchResult DoSearch()
        {
            HintSearchResult result = Context.AutoCompleteSearchResult = base.DoSearch();
            Context.FirstStartWithItemInAutoComplete = FirstStartWithItem(result);
            return result;
        }
        protected override IEnumerable<CommandLineItem> GetCommandLineItemCollection()
        {
            // Items are produced lazily, and the list is disposed when the enumeration ends or is
            // abandoned.
            using (AutoCompleteList acList = new AutoCompleteList(Context.UserInput, CommandCompletionType.AutoComplete))
                for (int i = 0; i < acList.Length; i++)
                    yield return acList[i];
        }
        /// <summary>
        /// Picks the hint that best represents what the user started typing: the exact match if
        /// there is one; otherwise, when SeparateSysvar is on, the first prefix-matching
        /// subcommand, else the first prefix match seen before the first mid-string match. Items
        /// after a mid-string match are never examined, and with SeparateSysvar off only an exact
        /// match is returned.
        /// </summary>
        private CommandSysvarHintItem FirstStartWithItem(HintSearchResult result)
        {
            if (!result.HasResult)
                return null;

            CommandSysvarHintItem hintItem = null;
            hintItem = (result.HundredPercentMatch as CommandSysvarHintItem);
            if (hintItem != null)
                return hintItem;

            if (CommandLineSettings.Instance.SeparateSysvar)
            {
                foreach (HintItem item in result.Hints)
                {
                    HintMatchType mt = HintNameComparer.Match(item.Value, Context.UserInput, true);
                    if (mt == HintMatchType.PrefixMatch)
                    {
                        if (item.Type == HintCategoryType.SubCommand)
                            return item as CommandSysvarHintItem;
                        else if (hintItem == null)
                            hintItem = item as CommandSysvarHintItem;
                    }
                    else if (mt == HintMatchType.MidStringMatch)
                        break;
                }
                return hintItem;
            }
            return null;
        }
    }

    internal class HundredPercentMatchAutoCompleteSearcher : AutoCompleteSearcher
    {
        public override HintSearchResult DoSearch()
        {
            HintSearchResult result = base.DoSearch();
            if (result.HasResult)
            {
                // FirstStartWithItemInAutoComplete was already taken from the full list in the
                // base call, so trimming here does not change the related command.
                result.Hints.Clear();
                if (result.HundredPercentMatch != null)
                    result.Hints.Add(result.HundredPercentMatch);
            }
            return result;
        }
        protected override IEnumerable<CommandLineItem> GetCommandLineItemCollection()
        {
            using (AutoCompleteList acList = new AutoCompleteList(Context.UserInput, CommandCompletionType.AutoComplete))
                for (int i = 0; i < acList.Length; i++)
                    yield return acList[i];
        }
    }

    internal class AutoCorrectSearcher : CommandLineItemSearcher
    {
        public override HintSearchResult DoSearch()
        {
            HintSearchResult result = base.DoSearch();
            
            // AutoCorrectHasClearWinner is valid here because base.DoSearch has fully enumerated
            // the list, and the iterator sets it as it runs.
            if (Context.FastSearch)
            {
                if (!Context.AutoCorrectHasClearWinner)
                {
                    result = HintSearchResult.CreateEmptySearchResult(this);
                }
                else
                {
                    // Removes from the end down to index 1, keeping only the top-ranked
                    // correction.
                    for (int i = result.Hints.Count - 1; i > 0; i--)
                        result.Hints.RemoveAt(i);
                }
            }

            return Context.AutoCorrectSearchResult = result;
        }
        protected override IEnumerable<CommandLineItem> GetCommandLineItemCollection()
        {
            AutoCorrectType searchType = AutoCorrectType.Commands;

            using (AutoCorrectList acList = new AutoCorrectList(Context.UserInput, searchType))
            {
                Context.AutoCorrectHasClearWinner = acList.HasClearWinner;
                for (int i = 0; i < acList.Length; i++)
                    yield return acList[i];
            }
        }
    }

    internal class InternalCommandSearcher : CommandLineItemSearcher
    {
        public override HintSearchResult DoSearch()
        {
            return Context.InternalCommandSearchResult = base.DoSearch();
        }

        protected override IEnumerable<CommandLineItem> GetCommandLineItemCollection()
        {
            // Same flow as auto-correct, but over the internal-command list and with no
            // fast-search trimming.
            using (AutoCorrectList acList = new AutoCorrectList(Context.UserInput, AutoCorrectType.InternalCommands))
            {
                for (int i = 0; i < acList.Length; i++)
                    yield return acList[i];
            }
        }
    }
}
