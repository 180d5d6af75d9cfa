/*
 * The hints one searcher found, in its order, and the one that equals the input if any. The hints
 * are copied into a list of the result's own, so a caller may trim them.
 */
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class HintSearchResult
    {
        public HintSearchResult(HintSearcher searcher, IEnumerable<HintItem> hints, HintItem hundredPercentMatch)
        {
            this.Searcher = searcher;
            this.Hints = (hints != null) ? new List<HintItem>(hints) : new List<HintItem>();
            this.HundredPercentMatch = hundredPercentMatch;
        }

        public static HintSearchResult CreateEmptySearchResult(HintSearcher searcher)
        {
            return new HintSearchResult(searcher, null, null);
        }

        public HintSearcher Searcher { get; private set; }

        public IList<HintItem> Hints { get; private set; }

        public HintItem HundredPercentMatch { get; set; }

        public bool HasResult
        {
            get { return this.Hints.Count > 0; }
        }
    }
}
