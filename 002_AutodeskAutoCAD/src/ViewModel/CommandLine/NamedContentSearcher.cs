/*
 * Matches typed input against named drawing content and content supplied by add-ins. Each searcher
 * yields name and value pairs, keeps the names that match the input, and returns hints sorted by
 * name. When nothing matches, it still lists everything if the input equals the searcher's common
 * word or if the related command found by auto-complete is one of its commands. The UI-binding
 * searchers filter out names they do not offer, and a registry keeps add-in searchers by key so
 * the content searcher can pick them up in settings order.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Autodesk.AutoCAD.Ribbon;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcDb = Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal abstract class NamedContentSearcher : HintSearcher
    {
        #region Name Value Pair
        protected abstract IEnumerable<NameValuePair> GetNameValueCollection();        
        #endregion

        public HintItemType HintItemType { get; set; }
        private string CommonMatchString { get; set; }
        protected StringCollection RelativeCommands { get; set; }
        public NamedContentSearcher(HintItemType hintItemType, string commonMatchString, StringCollection relativeCmds)
        {
            this.HintItemType = hintItemType;
            CommonMatchString = commonMatchString;
            RelativeCommands = relativeCmds;
        }
        
        #region HintSearcher Compiler

        public override HintSearchResult DoSearch()
        {
            // Keyed by name, so output is sorted by the list's default string comparer and a
            // repeated name keeps only the last hint.
            SortedList<string, HintItem> hints = new SortedList<string, HintItem>();
            HintItem hundredPercentHint = null;
            IEnumerable<NameValuePair> list = GetNameValueCollection();
            foreach (NameValuePair bo in list)
            {
                HintMatchType mt = Match(bo.Name, Context.UserInput);
                if (mt != HintMatchType.NoMatch)
                {
                    HintItem hint = CreateHintItem(bo);
                    if (hint != null)
                        hints[bo.Name] = hint;
                    // Only the first exact match with a created hint counts; a null hint leaves
                    // the slot open for a later one.
                    if (mt == HintMatchType.HundredPercentMatch && hundredPercentHint == null)
                        hundredPercentHint = hint;
                }
            }
            return new HintSearchResult(this, hints.Values, hundredPercentHint);
        }
        /// <summary>
        /// Prefixes are not stripped here, so names compare as written. A name that fails to match
        /// still becomes a CommonMatch when, for example, the input is "block" for the block
        /// searcher, or auto-complete pointed at INSERT, which is in its command list; either way
        /// every block is listed.
        /// </summary>
        private HintMatchType Match(string contentName, string sUserInput)
        {
            HintMatchType mt = HintNameComparer.Match(contentName, sUserInput, false);
            if (mt == HintMatchType.NoMatch)
            {
                if (string.Compare(sUserInput, CommonMatchString, System.StringComparison.OrdinalIgnoreCase) == 0)
                    return HintMatchType.CommonMatch;
                if (RelativeCommands != null && !string.IsNullOrEmpty(Context.RelativeCommandName) &&
                    RelativeCommands.Contains(Context.RelativeCommandName))
                    return HintMatchType.CommonMatch;
            }
            return mt;
        }
        protected virtual HintItem CreateHintItem(NameValuePair item)
        {
            return HintItemFactory.CreateHintItem(this.HintItemType, item.Value);
        }
        #endregion
    }

    internal class BOLSearcher : NamedContentSearcher
    {
        protected string DataItemCollectionName { get; set; }

        public BOLSearcher(HintItemType hintItemType, string commonMatchString, 
            StringCollection relativeCmds, string dataItemCollectionName)
            : base(hintItemType, commonMatchString, relativeCmds)
        {
            DataItemCollectionName = dataItemCollectionName;
        }

        protected IEnumerable<NameValuePair> GetNameValueCollectionRaw()
        {
            // Reads the named collection from the application's UI bindings; a null collection
            // yields nothing.
            Windows.Data.DataItemCollection dataItems = AcApp.UIBindings.Collections[DataItemCollectionName];
            if (dataItems != null)
                foreach (Windows.Data.INamedValue item in dataItems)
                    yield return new NameValuePair(item.Name, item.Value);
        }

        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            // Names containing a pipe are dropped; the filter is lazy and runs on each
            // enumeration.
            return GetNameValueCollectionRaw().Where(item => !item.Name.Contains("|"));
        }
    }

    internal class BlockSearcher : BOLSearcher
    {
        public BlockSearcher() : base(HintItemType.Block, "Block", Util.CreateStringCollection("INSERT", "BLOCK", "-INSERT", "-BLOCK"), "BLOCK") { }
        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            // Names of referenced drawings are gathered eagerly when this method is called,
            // skipping the working database's own node and blank names; blocks named like one of
            // them are then excluded, ignoring case.
            List<string> xrefDwgs = new List<string>();
            AcDb.Database database = AcDb.HostApplicationServices.WorkingDatabase;
            if (database != null)
            {
                AcDb.XrefGraph xrefGraph = database.GetHostDwgXrefGraph(false);
                if (xrefGraph != null)
                {
                    for (int i = 0; i < xrefGraph.NumNodes; i++)
                    {
                        AcDb.XrefGraphNode xrefDwgNode = xrefGraph.GetXrefNode(i);
                        if (xrefDwgNode != null && xrefDwgNode.Database != database && !string.IsNullOrWhiteSpace(xrefDwgNode.Name))
                            xrefDwgs.Add(xrefDwgNode.Name.ToLower());
                    }
                }
            }
            return base.GetNameValueCollection().Where(item => 
                !xrefDwgs.Contains(item.Name, System.StringComparer.InvariantCultureIgnoreCase));
        }
    }

    internal class LayerSearcher : BOLSearcher
    {
        public LayerSearcher() : base(HintItemType.Layer, 
            "Layer", Util.CreateStringCollection("LAYER", "-LAYER"), "Layer") { }
        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            // Defpoints is excluded regardless of case.
            return base.GetNameValueCollection().Where(item => string.Compare(item.Name, "Defpoints", true) != 0);
        }
    }

    internal class VisualStyleSearcher : BOLSearcher
    {
        public VisualStyleSearcher() : base(HintItemType.VisualStyle, 
            "VisualStyle", Util.CreateStringCollection("VISUALSTYLES", "-VISUALSTYLES"), "ACAD_VISUALSTYLE") { }
        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            // Visual styles whose names begin with an asterisk are not offered.
            return base.GetNameValueCollection().Where(item => !item.Name.StartsWith("*"));
        }
    }
    
    internal class DimStyleSearcher : BOLSearcher
    {
        public DimStyleSearcher() : base(HintItemType.DimStyle,
            "DimStyle", Util.CreateStringCollection("DIMSTYLE", "-DIMSTYLE"), "DIMSTYLE") { }
        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            // Names flagged by Util.IsChildDimStyle are left out.
            return base.GetNameValueCollection().Where(item => !Util.IsChildDimStyle(item.Name));
        }
    }

    internal class HatchPatternSearcher : NamedContentSearcher
    {
        public HatchPatternSearcher() : base(HintItemType.Hatch, "Hatch", Util.CreateStringCollection("HATCH", "-HATCH")) { }
        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            // Pattern names serve as both the match name and the hint value, with no UI-binding
            // collection involved.
            foreach (string patName in Windows.Data.HatchPatterns.Instance.AllPatterns)
                yield return new NameValuePair(patName, patName);
        }
    }

    internal class ExtendNamedContentSearcher : NamedContentSearcher
    {
        private ICmdLineSearcher mExtendedSearcher { get; set; }

        /// <summary>
        /// Wraps an add-in searcher under HintItemType.Extended; with no related commands, only its
        /// common match string can list all its names.
        /// </summary>
        public ExtendNamedContentSearcher(ICmdLineSearcher searcher)
            : base(HintItemType.Extended, searcher.GetCommonMatchString(), null)
        {
            mExtendedSearcher = searcher;
        }

        protected override IEnumerable<NameValuePair> GetNameValueCollection()
        {
            return mExtendedSearcher.GetNameValueCollection();
        }

        protected override HintItem CreateHintItem(NameValuePair item)
        {
            // The add-in builds the hint, which is then wrapped for the command line.
            HintItem hi = new ExtendedHintItem(mExtendedSearcher.CreateHintItem(item.Name, item.Value));
            return hi;
        }
    }

    internal class VerticalContentSearcherService
    {
        /// <summary>
        /// Created lazily on first access and shared from then on.
        /// </summary>
        private static VerticalContentSearcherService _instance;

        public static VerticalContentSearcherService Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new VerticalContentSearcherService();
                }
                return _instance;
            }
        }

        protected Dictionary<string, HintSearcher> mSearchers = new Dictionary<string, HintSearcher>();

        public void AddVerticalSearcher(ICmdLineSearcher searcher)
        {            
            // Dictionary.Add throws ArgumentException if a searcher with the same key is already
            // registered, while Remove ignores unknown keys.
            mSearchers.Add(searcher.GetSearcherKey(), new ExtendNamedContentSearcher(searcher));
        }

        public void RemoveVerticalSearcher(ICmdLineSearcher searcher)
        {
            mSearchers.Remove(searcher.GetSearcherKey());
        }

        /// <summary>
        /// Returns the registered searcher for an enabled item's string key, else null; the same
        /// instance is reused, so each search overwrites its Context.
        /// </summary>
        public HintSearcher ContextCheck(CommandLineSettings.ContentItem item)
        {
            HintSearcher searcher;
            if (mSearchers.Count > 0 && item.Enabled && mSearchers.TryGetValue(item.StringKey, out searcher))
                return searcher;
            return null;
        }
    }
}
