using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Windows;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.Ribbon;

using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Threading;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// The search content segment for search engine.
    /// The content includes data from quick access toolbar, application menu and ribbon.
    /// </summary>
    class SearchContent : ISearchable
    {
        #region Constructor
        public SearchContent(QuickAccessToolBarSource qatSource, MenuContent menuContent, RibbonTabCollection tabs, List<Dictionary<string, RibbonMenuMacro>> macros)
        {
            mQatSource = qatSource;
            mMenuContent = menuContent;
            mTabs = tabs;
            mMacros = macros;
            mMainDispatcher = Dispatcher.CurrentDispatcher;
        }

        #endregion

        #region ISearchable Members
        /// <summary>
        /// Search for the sub content in the content which match the search string. 
        /// If find a match, call SearchResults.Add to add a match to the results container
        /// </summary>
        /// <param name="searchText">Search string</param>
        /// <param name="feedback">ISearchResults interface to add the matches</param>
        public void Search(string searchText, ISearchResults feedback)
        {
            SearchRecords searchRecords = SearchUtil.ConvertSearchStringToRecords (searchText);

            // Only for better performance, it's not necessary.
            SearchUtil.RemoveAllInvalidSearchKeys (searchRecords.Keys);

            // The search string is empty after removing the invalid keys, so there are no matched items.
            if (searchRecords.Keys.Count == 0)
                return;

            List<SearchResult> bestMatches = new List<SearchResult>();
            List<SearchResult> normalMatches = new List<SearchResult>();
            List<SearchResult> relativeMatches = new List<SearchResult>();

            if (mQatSource != null)
                SearchInQAT(searchRecords, feedback, bestMatches, normalMatches, relativeMatches);

            if (mMenuContent != null)
                SearchInAppMenu(searchRecords, feedback, bestMatches, normalMatches, relativeMatches);

            if (mTabs != null)
            {
                mMainDispatcher.Invoke(DispatcherPriority.Normal, new loadTabContentsDelegate(LoadTabContentsForSearch));
                SearchInRibbon(searchRecords, feedback, bestMatches, normalMatches, relativeMatches);
            }

            if (mMacros != null)
                SearchInMacros(searchRecords, feedback, relativeMatches);

            // Post-process to set image icon for each searched result.
            mMainDispatcher.Invoke(DispatcherPriority.Normal, new postProcessResultsDelegate(PostProcessSearchResults), bestMatches);
            mMainDispatcher.Invoke(DispatcherPriority.Normal, new postProcessResultsDelegate(PostProcessSearchResults), normalMatches);
            mMainDispatcher.Invoke(DispatcherPriority.Normal, new postProcessResultsDelegate(PostProcessSearchResults), relativeMatches);
            
            foreach (SearchResult match in bestMatches)
                feedback.Add (match);
            foreach (SearchResult match in normalMatches)
                feedback.Add(match);
            foreach (SearchResult match in relativeMatches)
                feedback.Add(match);
        }
        #endregion
        #region Member variables
        private QuickAccessToolBarSource mQatSource;
        private MenuContent mMenuContent;
        private RibbonTabCollection mTabs;
        private Dictionary<string, RibbonTab> mVisibleTabs = new Dictionary<string, RibbonTab>();
        //  Contains the macro structure. It's a list of tab names. Each tab element is a hash table with key as the macro token and
        //  the macro item.
        private List<Dictionary<string, RibbonMenuMacro>> mMacros;
        private Dispatcher mMainDispatcher;
        #endregion
        #region Private Methods
        /// <summary>
        /// Search in the items of quick access toolbar.
        /// </summary>
        /// <param name="searchRecords">Search text</param>
        /// <param name="feedback">The search result</param>
        /// <param name="bestMatches">Search result list for the best match</param>
        /// <param name="normalMatches">Search result list for the normal match</param>
        /// <param name="relativeMatches">Search result list for the relative match</param>
        private void SearchInQAT(SearchRecords searchRecords, ISearchResults feedback, 
            List<SearchResult> bestMatches, List<SearchResult> normalMatches, List<SearchResult> relativeMatches)
        {
            string sGroupName = ResxResource.GetString ("SearchGroupQAT");
            string sGroupValue = "";    

            foreach (RibbonItem item in mQatSource.Items)
            {                
                if (feedback.IsSearchCanceled)
                    break;

                SearchUtil.SearchRibbonItem (item, searchRecords, 
                    feedback, bestMatches, normalMatches, relativeMatches, sGroupValue, sGroupName);
            }
        }

        /// <summary>
        /// Search in the items of application menu.
        /// </summary>
        /// <param name="searchRecords">Search text</param>
        /// <param name="feedback">The search result</param>
        /// <param name="bestMatches">Search result list for the best match</param>
        /// <param name="normalMatches">Search result list for the normal match</param>
        /// <param name="relativeMatches">Search result list for the relative match</param>
        private void SearchInAppMenu(SearchRecords searchRecords, ISearchResults feedback,
            List<SearchResult> bestMatches, List<SearchResult> normalMatches, List<SearchResult> relativeMatches)
        {
            string sGroupName = ResxResource.GetString("SearchGroupAppMenu");
            string sGroupValue = "";

            foreach (RibbonItem item in mMenuContent.Items)
            {
                if (feedback.IsSearchCanceled)
                    break;

                SearchUtil.SearchRibbonItem (item, searchRecords, 
                    feedback, bestMatches, normalMatches, relativeMatches, sGroupValue, sGroupName);
            }
        }

        /// <summary>
        /// Search in the panels and items in ribbon.
        /// </summary>
        /// <param name="searchRecords">Search text</param>
        /// <param name="feedback">The search result</param>
        /// <param name="bestMatches">Search result list for the best match</param>
        /// <param name="normalMatches">Search result list for the normal match</param>
        /// <param name="relativeMatches">Search result list for the relative match</param>
        private void SearchInRibbon(SearchRecords searchRecords, ISearchResults feedback,
            List<SearchResult> bestMatches, List<SearchResult> normalMatches, List<SearchResult> relativeMatches)
        {            
            foreach (RibbonTab ribbonTab in mVisibleTabs.Values)
            {
                if (feedback.IsSearchCanceled)
                    break;

                string tabGroupName = string.Format(ResxResource.GetString("SearchGroupRibbon"), ribbonTab.Title);

                foreach (RibbonPanel ribbonPanel in ribbonTab.Panels)
                {
                    if (feedback.IsSearchCanceled)
                        break;

                    // Search the panel first.
                    SearchUtil.SearchNamedItem (ribbonPanel.Source.Title, searchRecords, 
                        bestMatches, normalMatches, "", tabGroupName, null, ribbonPanel);

                    // Then search each item.
                    string panelGroupValue = ribbonPanel.Source.Title;

                    foreach (RibbonItem item in ribbonPanel.Source.Items)
                    {
                        if (feedback.IsSearchCanceled)
                            break;

                        SearchUtil.SearchRibbonItem (item, searchRecords, 
                            feedback, bestMatches, normalMatches, relativeMatches, panelGroupValue, tabGroupName);
                    }
                }
            }
        }
        
        /// <summary>
        /// Search all macro items. 
        /// </summary>
        /// <param name="searchRecords">Search text</param>
        /// <param name="relativeMatches">Search result list for the relative match (only macro items are added in this list)</param>
        private void SearchInMacros(SearchRecords searchRecords, ISearchResults feedback, List<SearchResult> relativeMatches)
        {
            foreach (Dictionary<string, RibbonMenuMacro> macroItemsInTab in mMacros)
            {
                foreach (RibbonMenuMacro macroItem in macroItemsInTab.Values)
                {
                    SearchUtil.SearchMacro (macroItem, searchRecords, feedback, relativeMatches);
                }
            }
        }      

        /// <summary>
        /// Load the tab content except the contextual tabs not visible currently. 
        /// The tab content is loaded according to the setting whether to show contextual tabs.
        /// </summary>
        private void LoadTabContentsForSearch ()
        {
            mVisibleTabs.Clear ();

            if (ComponentManager.Ribbon != null && ComponentManager.Ribbon.IsVisible == false)
                return;

            StringCollection contextualTabIdsForInvisbleTab = new StringCollection ();
            // Populate the Id list of the contextual tabs that are currently visible.
            if (ComponentManager.Ribbon != null)
            {
                foreach (RibbonTab tab in ComponentManager.Ribbon.Tabs)
                {
                    if (tab.IsContextualTab == true && tab.IsVisible)
                        contextualTabIdsForInvisbleTab.Add (tab.Id);
                }
            }

            RibbonServices.RibbonPaletteSet.LoadTabContents (false);

            foreach (RibbonTab tab in mTabs)
            {
                if (tab.IsContextualTab == false || contextualTabIdsForInvisbleTab.Contains (tab.Id))
                    mVisibleTabs.Add (tab.Id, tab);
            }
        }

        delegate void loadTabContentsDelegate ();

        private void PostProcessSearchResults(List<SearchResult> results)
        {
            foreach (SearchResult result in results)
            {
                if (result.Image == null)
                {
                    if (result.Tag is RibbonCommandItem)
                    {
                        RibbonCommandItem commandItem = result.Tag as RibbonCommandItem;

                        RibbonMenuMacro macro = commandItem.Tag as RibbonMenuMacro;
                        if (macro != null)
                        {
                            result.Image = macro.SmallImage;
                            result.LargeImage = macro.LargeImage;
                        }
                    }

                    if (result.Image == null)
                    {
                        if (result.Tag is RibbonPanel)
                            result.Image = Module.Resources["SearchResultPanel"] as ImageSource;
                        else if (!(result.Tag is MacroResultItem))
                            result.Image = Module.Resources["SearchResultPanelItem"] as ImageSource;
                    }
                }

                if (result.Tag is MacroResultItem)
                {
                    MacroResultItem mResultItem = result.Tag as MacroResultItem;
                    result.Image = mResultItem.Macro.SmallImage;
                    result.LargeImage = mResultItem.Macro.LargeImage;
                }

                RibbonSplitButton splitButton = result.Tag as RibbonSplitButton;
                if (splitButton != null)
                {
                    if (splitButton.Current == null)
                    {
                        // If no current set, choose the first visible item.
                        foreach (RibbonItem item in splitButton.Items)
                        {
                            if (item.IsVisible && item.IsEnabled && !(item is RibbonSeparator))
                            {
                                splitButton.Current = item;
                                break;
                            }
                        }
                    }

                    result.Tag = splitButton.Current;
                }

                RibbonToggleButton toggleButton = result.Tag as RibbonToggleButton;
                if (toggleButton != null)
                {
                    BindingTargetForToggleButton target = new BindingTargetForToggleButton();
                    BindingOperations.SetBinding(target, BindingTargetForToggleButton.IsCheckedProperty, toggleButton.IsCheckedBinding);
                    result.IsCheckedBindingTarget = target;
                }
            }
        }

        delegate void postProcessResultsDelegate(List<SearchResult> results);

        #endregion        
    }

    #region KeywordRecord
    class KeywordRecord
    {
        private string mKeyword;
        private bool mbFound = false;      // Indicates whether the keyword is found in the scope of MatchType and RelativeMatchType.

        public string Keyword
        {
            get { return mKeyword; }
        }

        public bool IsFound
        {
            get { return mbFound; }
            set { mbFound = value; }
        }

        public KeywordRecord (string keyword)
        {
            mKeyword = keyword;
        }
    }
    #endregion

    #region SearchRecords
    class SearchRecords
    {
        private string mSearchText;
        private List<KeywordRecord> mKeys;
        private RelativeMatchType mRelativeMatchType;
        private MatchType mMatchType = MatchType.None;

        public SearchRecords (string sSearchText, List<KeywordRecord> searchRecords)
        {
            mSearchText = sSearchText;
            mKeys = new List<KeywordRecord>();
            foreach (KeywordRecord key in searchRecords)
                mKeys.Add (new KeywordRecord (key.Keyword));
        }

        public SearchRecords Clone()
        {
            return new SearchRecords (SearchText, Keys);
        }

        public string SearchText
        {
            get { return mSearchText; }
        }

        public List<KeywordRecord> Keys
        {
            get
            {
                if (mKeys == null)
                    mKeys = new List<KeywordRecord>();
                return mKeys;
            }
        }

        public RelativeMatchType RelativeMatchType
        {
            get { return mRelativeMatchType; }
            set { mRelativeMatchType = value; }
        }

        public MatchType MatchType
        {
            get { return mMatchType; }
            set { mMatchType = value; }
        }
    }
    #endregion

    #region SearchResult
    class SearchResult : Autodesk.Internal.Windows.SearchResult
    {
        RelativeMatchType mRelativeMatchType;
        
        internal RelativeMatchType RelativeMatchType
        {
            set { mRelativeMatchType = value; }
        }

        public bool FoundInCommand
        {
            get { return (mRelativeMatchType & RelativeMatchType.InCommand) == RelativeMatchType.InCommand; }
        }
        public bool FoundInTag
        {
            get { return (mRelativeMatchType & RelativeMatchType.InTag) == RelativeMatchType.InTag; }
        }
        public bool FoundInTooltip
        {
            get { return (mRelativeMatchType & RelativeMatchType.InTooltip) == RelativeMatchType.InTooltip; }
        }

        private BindingTargetForToggleButton mIsCheckedBindingTarget;

        /// <summary>
        /// It's only meaningful for a toggle button.
        /// </summary>
        public BindingTargetForToggleButton IsCheckedBindingTarget
        {
            get { return mIsCheckedBindingTarget; }
            set { mIsCheckedBindingTarget = value; }
        }
    }
    #endregion    
}
