/*
 * Runs one kind of hint search against a shared context, and combines the drawing-content
 * searchers into one. Search records the context, lets a subclass veto contextual searches, then
 * calls DoSearch. The content searcher rebuilds its children from the content order settings and
 * reads the auto-complete result already stored in the context, so that search must run first on
 * the same context for command-based content matching to work.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal abstract class HintSearcher : IHintSearcher
    {
        #region IHintSearcher

        public abstract HintSearchResult DoSearch();
        public HintSearchContext Context { get; protected set; }

        #endregion

        #region Search

        /// <summary>
        /// Context is assigned before ContextCheck runs because overrides read it; a null context
        /// returns an empty result and leaves the previous Context in place.
        /// </summary>
        public HintSearchResult Search(HintSearchContext context)
        {
            if (context != null)
            {
                this.Context = context;
                if (this.Context.ContextualSearch && !ContextCheck())
                    return HintSearchResult.CreateEmptySearchResult(this);
                return DoSearch();
            }
            else
            {
                return HintSearchResult.CreateEmptySearchResult(this);
            }
        }
        protected virtual bool ContextCheck()
        {
            return true;
        }
        #endregion

    }

    internal class DwgContentSearcher : CompositeHintSearcher
    {
        /// <summary>
        /// Built-in named searchers by item type, filled once in the constructor so that reordering
        /// by settings reuses the same instances.
        /// </summary>
        Dictionary<HintItemType, HintSearcher> mSearcherTypeMap = new Dictionary<HintItemType, HintSearcher>();
        
        public DwgContentSearcher()
        {
            SubSearchers.Add(new BlockSearcher());
            SubSearchers.Add(new LayerSearcher());
            SubSearchers.Add(new HatchPatternSearcher());
            SubSearchers.Add(new BOLSearcher(HintItemType.TextStyle, 
                "TextStyle", Util.CreateStringCollection("STYLE", "-STYLE"), "TEXTSTYLE"));
            SubSearchers.Add(new DimStyleSearcher());
            SubSearchers.Add(new VisualStyleSearcher());
            foreach (HintSearcher i in SubSearchers)
            {
                NamedContentSearcher nameSearcher = i as NamedContentSearcher;
                if (null != nameSearcher)
                {
                    mSearcherTypeMap.Add(nameSearcher.HintItemType, nameSearcher);
                }
            }
        }
        protected override bool ContextCheck()
        {
            if (!CommandLineSettings.Instance.SearchContent)
                return false;
            if (Context.FastSearch)
                return false;
            List<CommandLineSettings.ContentItem> cil = CommandLineSettings.Instance.ContentOrderList;
            if (cil != null)
            {
                // Children are rebuilt on every contextual search in settings order; disabled
                // entries are skipped, and types with no built-in searcher are looked up among
                // add-in searchers. A null order list keeps the previous children.
                SubSearchers.Clear();
                HintSearcher searcher;
                foreach (CommandLineSettings.ContentItem ci in cil)
                {
                    if (ci.Enabled)
                    {
                        if (mSearcherTypeMap.TryGetValue(ci.Type, out searcher))
                        {
                            SubSearchers.Add(searcher);
                        }
                        else
                        {
                            searcher = VerticalContentSearcherService.Instance.ContextCheck(ci);
                            if (null != searcher)  SubSearchers.Add(searcher);
                        }
                    }
                }
            }
            return true;
        }
        public override HintSearchResult DoSearch()
        {
            // find the relative command of an autocompleted result
            Context.RelativeCommandName = string.Empty;    
            // The related command comes from the exact or first prefix match found by the
            // auto-complete search, else from the first auto-complete hint; content searchers list
            // all their names when that command is one of theirs.
            HintSearchResult acResult = Context.AutoCompleteSearchResult;
            if (acResult != null)
            {
                CommandSysvarHintItem relativeHintItem = Context.FirstStartWithItemInAutoComplete;

                if (relativeHintItem == null)
                    relativeHintItem = CommandSysvarSearcher.GetFirstHintItem(acResult);

                if (relativeHintItem != null && !string.IsNullOrEmpty(relativeHintItem.UnderlyingCommand))
                {
                    Context.RelativeCommandName = relativeHintItem.UnderlyingCommand.ToUpper();
                }
            }
            // do search content depending on the relative command
            return Context.DwgContentSearchResult = base.DoSearch();
        }
    }
}
