/*
 * Runs its child searchers in order on the same context and joins their hints in that order; the
 * first exact match found by a child is the exact match of the whole.
 */
using System.Collections.Generic;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class CompositeHintSearcher : HintSearcher
    {
        private List<HintSearcher> mSubSearchers = new List<HintSearcher>();

        public List<HintSearcher> SubSearchers
        {
            get { return mSubSearchers; }
        }

        public override HintSearchResult DoSearch()
        {
            List<HintItem> hints = new List<HintItem>();
            HintItem hundredPercentHint = null;
            foreach (HintSearcher searcher in SubSearchers)
            {
                HintSearchResult result = searcher.Search(Context);
                hints.AddRange(result.Hints);
                if (hundredPercentHint == null)
                    hundredPercentHint = result.HundredPercentMatch;
            }
            return new HintSearchResult(this, hints, hundredPercentHint);
        }
    }
}
