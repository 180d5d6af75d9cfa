/*
 * Matches free-text search input against ribbon items, menu macros and named controls, and sorts
 * each hit into best, normal or related result lists. The input is split into keyword records, and
 * each keyword is turned into a regular expression that matches only at word starts.
 * SearchRibbonItem walks the ribbon tree recursively and stops at each step once feedback reports
 * a cancel. For every candidate, a cloned SearchRecords is filled by the SearchTextFrom methods,
 * whose IsFound flags build up across several text fields. The resulting MatchType then picks the
 * list and group name for a SearchResult built from the item.
 */
using System;
using System.Text.RegularExpressions;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using System.Linq;
using System.Security;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.Win32;
using System.Windows.Media;

using System.Collections.Generic;

using AdWin = Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices.PreferencesFiles;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Stateless helpers; every member is static and works only on the records and lists passed in,
    /// so results depend on call order only through the IsFound flags those records carry.
    /// </summary>
    internal class SearchUtil
    {
        /// <summary>
        /// Splits the text into runs of non-whitespace, one KeywordRecord each, and keeps the whole
        /// text too for exact-title checks. For example, "  draw  line" gives "draw" and "line";
        /// repeated or leading spaces give no empty keywords. The text must not be null, because
        /// its Length is read.
        /// </summary>
        public static SearchRecords ConvertSearchStringToRecords(string searchText)
        {
            List<KeywordRecord> listKeyword = new List<KeywordRecord>();
            int startIndex = 0;
            int charCount = 0;
            // startIndex marks the start of the current word and charCount its length so far; the
            // loop index is always startIndex + charCount.
            while (startIndex + charCount < searchText.Length)
            {
                if (char.IsWhiteSpace(searchText[startIndex + charCount]))
                {
                    if (charCount != 0)
                    {
                        KeywordRecord record = new KeywordRecord(searchText.Substring(startIndex, charCount));                        
                        listKeyword.Add(record);

                        // Moves startIndex onto the whitespace that ended the word; the else
                        // branch below then steps past it on the next pass.
                        startIndex = startIndex + charCount;
                        charCount = 0;
                    }
                    else
                        startIndex ++;
                }
                else
                {
                    charCount ++;
                }
            }

            // Flushes the last word, which has no trailing whitespace to end it.
            if (charCount != 0)
            {
                KeywordRecord record = new KeywordRecord(searchText.Substring(startIndex, charCount));
                listKeyword.Add(record);
            }

            return new SearchRecords(searchText, listKeyword);
        }

        /// <summary>
        /// Drops keywords made only of '?' and '*', since those would match any text.
        /// </summary>
        internal static void RemoveAllInvalidSearchKeys(List<KeywordRecord> searchRecords)
        {
            for (int i = 0; i < searchRecords.Count; i ++)
            {
                if (IsOnlyContainSpecialSearchSymbol(searchRecords[i].Keyword))
                {
                    searchRecords.RemoveAt(i);
                    // Steps back after RemoveAt so the element that shifted into slot i is also
                    // checked.
                    i --;
                }
            }
        }

        /// <summary>
        /// True when nothing is left after trimming wildcards from both ends, for example "*?*"; an
        /// empty key also counts as true.
        /// </summary>
        internal static bool IsOnlyContainSpecialSearchSymbol(string searchKey)
        {
            searchKey = searchKey.Trim(new char[] { '?', '*' });
            return (searchKey.Length == 0);
        }

        /// <summary>
        /// Joins breadcrumb parts with " &gt; ", for example "Home" and "Draw" give "Home &gt;
        /// Draw". A null or empty base returns the text alone, and a null text becomes "".
        /// </summary>
        public static string FormatSearchResultPath(string basePath, string text)
        {
            string temp = !string.IsNullOrEmpty(text) ? text : "";

            if (string.IsNullOrEmpty(basePath))
                return temp;
            else
                return basePath + " > " + temp;
        }

        /// <summary>
        /// Turns a wildcard pattern into an unanchored regex: '?' becomes '.', '*' becomes ".*",
        /// and literal runs are escaped. For example, "li?e" becomes "li?e*" and then "li.e.*".
        /// </summary>
        public static string TranslateToRegularExpression(string text)
        {
            int startIndex = 0;
            string temp = "";

            // A trailing '*' is always ensured, because literal characters are only written out
            // when a wildcard follows them; without it the last literal run would be lost.
            if ( text != null && text.EndsWith("*")==false)
                text += "*";

            // Each wildcard flushes the escaped literal text between startIndex and i and then
            // appends its regex form.
            for(int i = 0; i < text.Length; i ++)
            {
                if (text[i] == '?' || text[i] == '*')
                {
                    string ss =  text.Substring(startIndex, i - startIndex);
                    temp += Regex.Escape(ss);
                    if (text[i] == '?')
                        temp += '.';
                    else
                        temp += ".*";

                    startIndex = i + 1;
                }
            }
            return temp;
        }

        /// <summary>
        /// Tests one keyword against the text with case ignored; leading wildcards on the keyword
        /// control where a match may start. With no leading '*', a match must begin the text or
        /// follow a non-letter, non-digit character, so "line" is found in "Draw Line" at 5 but not
        /// at index 4 of "Polyline".
        /// </summary>
        public static bool SearchKeywordExists(string text, string searchText)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            // Splits off the leading run of '?' and '*'; specialWildcardText keeps that prefix,
            // for example "??" from "??line".
            string keyword = searchText.TrimStart(new char[] { '?', '*' });
            string specialWildcardText = searchText.Substring(0, searchText.Length - keyword.Length);

            keyword = TranslateToRegularExpression(keyword);

            // Any '*' in the prefix allows a match at any position in the text.
            bool fuzzySearch = specialWildcardText.Contains('*');
            int fuzzyLength = 0;

            // With no '*' in the prefix it holds only '?', so fuzzyLength counts the characters
            // that must come before the match. For example, "??line" gives 2.
            if (fuzzySearch == false)
            {
                specialWildcardText = specialWildcardText.Trim(new char[] { '*' });
                fuzzyLength = specialWildcardText.Length;
            }

            // The regex comes from the keyword without its prefix, so the '?' prefix is checked
            // below by position and not by the pattern.
            Match match = Regex.Match(text, keyword, RegexOptions.IgnoreCase);

            for(; match.Success; match = match.NextMatch())
            {
                // The match is accepted when enough characters precede it for the '?' prefix and
                // either any position is allowed, it sits exactly after the prefix at the start,
                // or the character before the prefix is not alphanumeric. For example, "?line" in
                // "Xline" matches at 1 == fuzzyLength.
                if (match.Index >= fuzzyLength && (fuzzySearch || match.Index == fuzzyLength
                    || !char.IsLetterOrDigit(text, match.Index - fuzzyLength - 1)))
                    break;
            }

            return match.Success;
        }

        /// <summary>
        /// Tests every keyword, with no early exit, and sets IsFound on each hit so flags add up
        /// across successive text fields. Null or empty text finds nothing and leaves the flags as
        /// they were.
        /// </summary>
        public static bool ContainAnyKeywordInText(string text, List<KeywordRecord> records)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            bool foundAnyMatch = false;
            // The records are changed in place, which is why the search entry points run this on a
            // SearchRecords.Clone rather than on the caller's records.
            foreach ( KeywordRecord record in records )
            {
                if (SearchKeywordExists(text, record.Keyword))
                {
                    record.IsFound = true;
                    foundAnyMatch = true;
                }
            }
            return foundAnyMatch;
        }

        /// <summary>
        /// True only when every keyword has been flagged by some earlier scan; an empty list gives
        /// true.
        /// </summary>
        public static bool AllKeywordFound(List<KeywordRecord> records)
        {
            foreach (KeywordRecord record in records)
            {
                if (record.IsFound == false)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the MatchType of searchRecords for a ribbon item in order of strength and returns
        /// at the first that applies. An exact title or command gives BestMatch; all keywords found
        /// in title or command give NormalMatch. Otherwise all keywords found across any field give
        /// RelativeMatch, with the fields that hit in RelativeMatchType.
        /// </summary>
        public static void SearchTextFromItem(AdWin.RibbonItem item, SearchRecords searchRecords)
        {
            string itemTitle = RemoveEscape(item.Text);
            string macroCommand = ExtractCLICommand(item as AdWin.RibbonCommandItem);
            
            // An exact, case-insensitive equality with the whole search text, spaces included, not
            // with single keywords.
            if (string.Compare(itemTitle, searchRecords.SearchText, true) == 0
                  || string.Compare(macroCommand, searchRecords.SearchText, true) == 0)
            {
                searchRecords.MatchType = MatchType.BestMatch;
                return;
            }

            // The || stops after the title if it matches, so the command is then not scanned here;
            // flags set now stay set for the related-match check further down.
            if (ContainAnyKeywordInText(itemTitle, searchRecords.Keys) || ContainAnyKeywordInText(macroCommand, searchRecords.Keys))
            {
                if (AllKeywordFound(searchRecords.Keys))
                {
                    searchRecords.MatchType = MatchType.NormalMatch;
                    return;
                }
            }

            // Search the ribbon item's description, although its not currently shown in 
            // the results UI.
            //
            ContainAnyKeywordInText(item.Description, searchRecords.Keys);

            // All three tests below run one after another with no short-circuit, so each field
            // adds its flags and its bit.
            RelativeMatchType matchTypes = RelativeMatchType.None;

            if (ContainAnyKeywordInCommand(item as AdWin.RibbonCommandItem, searchRecords.Keys))
                matchTypes |= RelativeMatchType.InCommand;

            if (ContainAnyKeywordInTag(item as AdWin.RibbonCommandItem, searchRecords.Keys))
                matchTypes |= RelativeMatchType.InTag;

            if (ContainAnyKeywordInTooltip(item, searchRecords.Keys))
                matchTypes |= RelativeMatchType.InTooltip;

            if (AllKeywordFound(searchRecords.Keys))
            {
                searchRecords.MatchType = MatchType.RelativeMatch;
                // Application menu items get a related match without any field bits.
                searchRecords.RelativeMatchType = (item is AdWin.ApplicationMenuItem) ?
                    RelativeMatchType.None :
                    matchTypes;
            }
        }

        /// <summary>
        /// Title-only form of the item search for named controls: only BestMatch or NormalMatch can
        /// result, and MatchType is left as it was when neither applies.
        /// </summary>
        public static void SearchTextFromTitle(string itemTitle, SearchRecords searchRecords)
        {
            itemTitle = RemoveEscape(itemTitle);
            if (string.Compare(itemTitle, searchRecords.SearchText, true) == 0)
            {
                searchRecords.MatchType = MatchType.BestMatch;
                return;
            }

            if (ContainAnyKeywordInText(itemTitle, searchRecords.Keys) && AllKeywordFound(searchRecords.Keys))
                searchRecords.MatchType = MatchType.NormalMatch;
        }

        /// <summary>
        /// Name and command are scanned only to flag keywords; only tag and tooltip hits add
        /// RelativeMatchType bits. The only MatchType this sets is RelativeMatch.
        /// </summary>
        public static void SearchTextFromMacro(RibbonMenuMacro macro, SearchRecords searchRecords)
        {
            RelativeMatchType matchTypes = RelativeMatchType.None;
            ContainAnyKeywordInText(macro.Name, searchRecords.Keys);
            ContainAnyKeywordInText(macro.CLICommand, searchRecords.Keys);
            // The null check skips the tag scan; ContainAnyKeywordInText would also return false
            // for null.
            if (macro.UserTag != null && ContainAnyKeywordInText(macro.UserTag, searchRecords.Keys))
                matchTypes |= RelativeMatchType.InTag;

            if ((macro.ToolTipData != null) && ContainAnyKeywordInToolTipData(macro.ToolTipData, searchRecords.Keys))
                matchTypes |= RelativeMatchType.InTooltip;

            if (AllKeywordFound(searchRecords.Keys))
            {
                searchRecords.MatchType = MatchType.RelativeMatch;
                searchRecords.RelativeMatchType = matchTypes;
            }
        }

        /// <summary>
        /// Title is checked first, and when it hits, BasicContent is not scanned, so keywords found
        /// only there stay unflagged.
        /// </summary>
        public static bool ContainAnyKeywordInToolTipData(CommandToolTipData data, List<KeywordRecord> searchRecords)
        {
            if (ContainAnyKeywordInText(data.Title, searchRecords))
                return true;
            return ContainAnyKeywordInText(data.BasicContent, searchRecords);
        }

        /// <summary>
        /// Looks for keywords in command text. It first checks a string CommandParameter, then, for
        /// RibbonCommandButton only, the macro Command when Tag holds a RibbonMenuMacro, and
        /// otherwise the Command of a RibbonToolTip.
        /// </summary>
        static bool ContainAnyKeywordInCommand(AdWin.RibbonCommandItem cmdItem, List<KeywordRecord> searchRecords)
        {
            if (cmdItem == null)
                return false;

            // The as cast yields null for a non-string parameter, which ContainAnyKeywordInText
            // treats as no match.
            if (ContainAnyKeywordInText(cmdItem.CommandParameter as string, searchRecords))
                return true;

            AutoCAD.Ribbon.RibbonCommandButton item = cmdItem as AutoCAD.Ribbon.RibbonCommandButton;
            if (item == null)
                return false;

            // AcCui: search "CommandName" node contents for command items loaded from CUIx files  
            RibbonMenuMacro macro = item.Tag as RibbonMenuMacro;
            if (macro != null)
                return ContainAnyKeywordInText(macro.Command, searchRecords);

            // AcWindows: search ToolTip contents for command items created in code.
            // (macros, App Menu items, etc)
            if ((item.ToolTip == null) || !(item.ToolTip is AdWin.RibbonToolTip))
                return false;
            AdWin.RibbonToolTip tip = item.ToolTip as AdWin.RibbonToolTip;
            return ContainAnyKeywordInText(tip.Command, searchRecords);
        }

        /// <summary>
        /// Tag text comes from the macro UserTag when the item is macro-backed, and otherwise from
        /// string CustomContent on a RibbonToolTip.
        /// </summary>
        static bool ContainAnyKeywordInTag(AdWin.RibbonCommandItem item, List<KeywordRecord> searchRecords)
        {
            if (item == null)
                return false;

            RibbonMenuMacro macro = item.Tag as RibbonMenuMacro;
            if (macro != null)
                return ContainAnyKeywordInText(macro.UserTag, searchRecords);

            AdWin.RibbonToolTip tip = item.ToolTip as AdWin.RibbonToolTip;
            if (tip == null) return false;

            return ContainAnyKeywordInText(tip.CustomContent as string, searchRecords);
        }

        /// <summary>
        /// Tooltip text is tried in order: a plain string tooltip, then the macro ToolTipData of a
        /// tagged command item, then the title and content of a RibbonToolTip.
        /// </summary>
        static bool ContainAnyKeywordInTooltip(AdWin.RibbonItem item, List<KeywordRecord> searchRecords)
        {
            if (item.ToolTip == null)
              return false;

            // A string tooltip returns at once, so the later sources are never tried for such
            // items.
            if (item.ToolTip is string)                     // ApplicationMenuItems
                return ContainAnyKeywordInText(item.ToolTip as string, searchRecords);

            // Macro ToolTipData
            if ((item.Tag != null) && (item is AdWin.RibbonCommandItem))
            {
                AdWin.RibbonCommandItem cmdItem = item as AdWin.RibbonCommandItem;
                // A miss here falls through to the RibbonToolTip check rather than returning
                // false.
                if (ContainAnyKeywordInToolTipData(ToolTipUtil.GetToolTipData(cmdItem), searchRecords))
                    return true;
            }

            // old style ToolTip
            AdWin.RibbonToolTip tip = item.ToolTip as AdWin.RibbonToolTip;
            if (tip == null)
              return false;

            return ContainAnyKeywordInText(tip.Title, searchRecords) || ContainAnyKeywordInText(tip.Content as string, searchRecords);
        }

        /// <summary>
        /// Recursive dispatch on item type. Containers pass their children to SearchItems, command
        /// items and menu items go to SearchCommandItem, and value controls are matched by title
        /// only. Types not listed are skipped. Branch order matters: RibbonMenuItem is a
        /// RibbonCommandItem, so its branch must come before the command-item branch or its
        /// children would never be searched.
        /// </summary>
        public static void SearchRibbonItem(AdWin.RibbonItem item, SearchRecords searchRecords, Autodesk.Internal.Windows.ISearchResults feedback,
            List<SearchResult> bestMatches, List<SearchResult> normalMatches, List<SearchResult> relativeMatches, string itemPath, string groupName)
        {
            if (feedback.IsSearchCanceled)
                return;
            
            // A list button is not a result itself; it only adds a breadcrumb segment, from Name,
            // else Text, for its children.
            if (item is AdWin.RibbonListButton)
            {
                AdWin.RibbonListButton listButton = item as AdWin.RibbonListButton;
                string listItemText = string.Empty;
                if (!string.IsNullOrEmpty(listButton.Name))
                    listItemText = listButton.Name;
                else if (!string.IsNullOrEmpty(listButton.Text))
                    listItemText = listButton.Text;

                string newItemPath;

                // A label that already ends with the localized "SearchFlyout" text is used as is;
                // any other label is wrapped in the "SearchDropDownFlyout" format.
                if (listItemText.EndsWith(Autodesk.AutoCAD.Windows.ResxResource.GetString("SearchFlyout"), StringComparison.CurrentCultureIgnoreCase))
                    newItemPath = listItemText;
                else
                    newItemPath = string.Format(Autodesk.AutoCAD.Windows.ResxResource.GetString("SearchDropDownFlyout"), listItemText);

                string listItemPath = FormatSearchResultPath(itemPath, newItemPath);
                SearchItems(listButton.Items, searchRecords, feedback, bestMatches, normalMatches, relativeMatches, listItemPath, groupName);
            }
            else if (item is AdWin.RibbonMenuItem)
            {
                AdWin.RibbonMenuItem menuItem = item as AdWin.RibbonMenuItem;

                // Application Menu Items with no Children are actual commands, the search
                // item itself should be added to the search results.
                //
                AdWin.ApplicationMenuItem appMenuItem = menuItem as AdWin.ApplicationMenuItem;
                // A menu item is a result itself unless it is an application menu item with
                // children that is not split; in that case it only acts as a folder.
                if ((appMenuItem == null) || !appMenuItem.HasItems || appMenuItem.IsSplit)
                    SearchCommandItem(menuItem, searchRecords, bestMatches, normalMatches, relativeMatches, itemPath, groupName);

                // Append the Application Menu Item to the item path of its contained items.
                //
                string menuItemName = !string.IsNullOrEmpty(menuItem.Name) ? menuItem.Name : menuItem.Text;
                // Children are searched with this item added to the path whether or not the item
                // itself was searched.
                string newItemPath = FormatSearchResultPath(itemPath, menuItemName);
                SearchItems(menuItem.Items, searchRecords, feedback, bestMatches, normalMatches, relativeMatches, newItemPath, groupName);
            }
            else if (item is AdWin.RibbonFoldPanel)
            {
                SearchItems((item as AdWin.RibbonFoldPanel).Items, searchRecords, feedback, bestMatches, normalMatches, relativeMatches, itemPath, groupName);
            }
            else if (item is AdWin.RibbonRowPanel)
            {
                SearchItems((item as AdWin.RibbonRowPanel).Items, searchRecords, feedback, bestMatches, normalMatches, relativeMatches, itemPath, groupName);
            }
            else if (item is AdWin.RibbonCommandItem)
            {
                SearchCommandItem(item as AdWin.RibbonCommandItem, searchRecords, bestMatches, normalMatches, relativeMatches, itemPath, groupName);
            }
            else if (item is AdWin.RibbonSpinner || item is AdWin.RibbonCombo || item is AdWin.RibbonGallery || item is AdWin.RibbonSlider)
            {
                // The item itself is passed as the tag, so results can refer back to the live
                // control.
                SearchNamedItem(item.Text, searchRecords, bestMatches, normalMatches, itemPath, groupName, item.Image, item);
            }
        }

        /// <summary>
        /// Checks for cancel before each child, so a cancel stops the walk partway through a
        /// collection.
        /// </summary>
        private static void SearchItems(AdWin.RibbonItemCollection items, SearchRecords searchRecords, Autodesk.Internal.Windows.ISearchResults feedback,
            List<SearchResult> bestMatches, List<SearchResult> normalMatches, List<SearchResult> relativeMatches, string itemPath, string groupName)
        {
            foreach (AdWin.RibbonItem item in items)
            {
                if (feedback.IsSearchCanceled)
                    break;

                SearchRibbonItem(item, searchRecords, feedback, bestMatches, normalMatches, relativeMatches, itemPath, groupName);
            }
        }

        /// <summary>
        /// Runs the match on a clone and adds at most one result. Best and related results get a
        /// localized group name and have the caller's groupName added to the front of their path;
        /// normal results use groupName as their group and keep the shorter path.
        /// </summary>
        static void SearchCommandItem(AdWin.RibbonCommandItem cmdItem, SearchRecords searchRecords, 
            List<SearchResult> bestMatches, List<SearchResult> normalMatches, List<SearchResult> relativeMatches, string itemPath, string groupName)
        {
            // Cloning keeps one item's IsFound flags and MatchType from leaking into the next
            // item's test.
            SearchRecords clonedRecords = searchRecords.Clone();
            SearchTextFromItem(cmdItem, clonedRecords);

            if (clonedRecords.MatchType == MatchType.None)
                return;
            
            SearchResult record = CreateSearchResult(cmdItem, itemPath, clonedRecords.RelativeMatchType);

            switch (clonedRecords.MatchType)
            {
                // For example, path "Home > Draw > Line" with groupName "Tools" becomes "Tools >
                // Home > Draw > Line".
                case MatchType.BestMatch:
                    record.GroupName = Autodesk.AutoCAD.Windows.ResxResource.GetString("MbBestMatchSearchResult");
                    record.Path = FormatSearchResultPath(groupName, record.Path);
                    bestMatches.Add(record);
                    break;
                case MatchType.RelativeMatch:
                    record.GroupName = Autodesk.AutoCAD.Windows.ResxResource.GetString("MbRelatedSearchResult");
                    record.Path = FormatSearchResultPath(groupName, record.Path);
                    relativeMatches.Add(record);
                    break;
                case MatchType.NormalMatch:
                    record.GroupName = groupName;
                    normalMatches.Add(record);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Macros can only produce related matches, so only the related list is needed.
        /// </summary>
        public static void SearchMacro(RibbonMenuMacro macro, SearchRecords searchRecords, Autodesk.Internal.Windows.ISearchResults feedback, List<SearchResult> relativeMatches)
        {
            if (feedback.IsSearchCanceled)
                return;

            SearchRecords clonedRecords = searchRecords.Clone();
            SearchTextFromMacro(macro, clonedRecords);

            if (clonedRecords.MatchType == MatchType.None)
                return;

            SearchResult record = CreateSearchResultForMacro(macro, clonedRecords.RelativeMatchType);
            record.GroupName = Autodesk.AutoCAD.Windows.ResxResource.GetString("MbRelatedSearchResult");
            relativeMatches.Add(record);
        }

        /// <summary>
        /// Same flow as SearchCommandItem but with title-only matching, so there is no related
        /// case. A RibbonPanel tag produces a panel-style result.
        /// </summary>
        public static void SearchNamedItem(string itemTitle, SearchRecords searchRecords, List<SearchResult> bestMatches,
            List<SearchResult> normalMatches, string itemPath, string groupName, ImageSource image, object tag)
        {
            SearchRecords clonedRecords = searchRecords.Clone();
            SearchTextFromTitle(itemTitle, clonedRecords);

            if (clonedRecords.MatchType == MatchType.None)
                return;

            SearchResult record = null;
            if (tag is AdWin.RibbonPanel)
                record = CreateSearchResultForPanel(itemTitle, itemPath, clonedRecords.MatchType, tag);
            else
                record = CreateNamedSearchResult(itemTitle, itemPath, image, tag);

            switch (clonedRecords.MatchType)
            {
                case MatchType.BestMatch:
                    record.GroupName = Autodesk.AutoCAD.Windows.ResxResource.GetString("MbBestMatchSearchResult");
                    record.Path = FormatSearchResultPath(groupName, record.Path);
                    bestMatches.Add(record);
                    break;
                case MatchType.NormalMatch:
                    record.GroupName = groupName;
                    normalMatches.Add(record);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Builds a result by copying the command item, then clears line breaks from text and path.
        /// The path ends with Name, else Text.
        /// </summary>
        private static SearchResult CreateSearchResult(AdWin.RibbonCommandItem cmdItem, string itemPath, RelativeMatchType relativeMatchType)
        {
            SearchResult temp = new SearchResult();
            // Text and Path are cleaned after the copy, so whatever CopyFrom sets is overwritten
            // here.
            temp.CopyFrom(cmdItem);
            temp.Text = RemoveEscape(temp.Text);
            temp.Path = FormatSearchResultPath(itemPath, !string.IsNullOrEmpty(temp.Name) ? temp.Name : temp.Text);
            temp.Path = RemoveEscape(temp.Path);
            // Keeps the source item as Tag, so code that uses the result can reach the original
            // command.
            temp.Tag = cmdItem;
            temp.IsVisible = true;
            temp.RelativeMatchType = relativeMatchType;

            return temp;
        }

        //This helper routine will create a basic RibbonMenuItem for any searched item that is not a 
        //RibbonCommandItem.  A good example is a RibbonComboBox.  By creating a RibbonMenuItem as a 
        //result item we can take advantage of a lot of the properties set on the searched item by simply
        //copying them to the search result.  In the case of a combobox, this means that the new search result
        //will be enabled and show the text in the numeric box allowing the user to change the value directly
        //from the search results.
        private static SearchResult CreateNamedSearchResult(string itemTitle, string itemPath, System.Windows.Media.ImageSource image, object tag)
        {
            SearchResult temp = new SearchResult();
            temp.Text = itemTitle;
            temp.Text = RemoveEscape(temp.Text);
            temp.Tag = tag;
            temp.Image = image;
            temp.IsVisible = true;
            // Named results start disabled; the panel and macro builders below set IsEnabled back
            // to true.
            temp.IsEnabled = false;
            temp.Path = FormatSearchResultPath(itemPath, temp.Text);
            temp.Path = RemoveEscape(temp.Path);

            return temp;
        }

        /// <summary>
        /// A panel result carries the panel as CommandParameter. A normal match shows
        /// "SearchPanelFound" text with an empty path; a best match uses "SearchPanel" and keeps
        /// the path.
        /// </summary>
        private static SearchResult CreateSearchResultForPanel(string itemTitle, string itemPath, MatchType matchType, object tag)
        {
            SearchResult temp = CreateNamedSearchResult(itemTitle, itemPath, null, tag);
            temp.IsEnabled = true;
            temp.CommandParameter = tag;
            
            if (matchType == MatchType.NormalMatch)
            {
                temp.Text = string.Format(Autodesk.AutoCAD.Windows.ResxResource.GetString("SearchPanelFound"), temp.Text);
                temp.Path = "";
            }
            else
            {
                temp.Text = string.Format(Autodesk.AutoCAD.Windows.ResxResource.GetString("SearchPanel"), temp.Text);
            }

            return temp;
        }

        /// <summary>
        /// The path shows the macro's command through the localized "SearchCommandLoaded" format
        /// instead of a breadcrumb, because a macro has no ribbon location.
        /// </summary>
        private static SearchResult CreateSearchResultForMacro(RibbonMenuMacro macro, RelativeMatchType matchType)
        {
            string path = string.Format(Autodesk.AutoCAD.Windows.ResxResource.GetString("SearchCommandLoaded"), macro.CLICommand);
            SearchResult temp = CreateNamedSearchResult(macro.Name, "", null, null);
            // Wraps the macro in a command item so the result's Tag exposes it through the Macro
            // property.
            temp.Tag = new MacroResultItem(macro);
            temp.Path = path;
            temp.IsEnabled = true;
            temp.RelativeMatchType = matchType;

            if (macro.ToolTipData != null)
            {
               temp.ToolTip = ToolTipUtil.CreateUriKey(macro.ToolTipData);
 
               if (!String.IsNullOrEmpty(macro.ToolTipData.HelpSource))
                  temp.HelpSource = new Uri(macro.ToolTipData.HelpSource, UriKind.RelativeOrAbsolute);
 
               if (!String.IsNullOrEmpty(macro.ToolTipData.HelpTopic))
                  temp.HelpTopic = macro.ToolTipData.HelpTopic;
            }

            return temp;
        }

        /// <summary>
        /// Replaces each CR and each LF with one space, so "A\r\nB" becomes "A  B" with two spaces;
        /// null is returned as is.
        /// </summary>
        internal static string RemoveEscape(string text)
        {
            if (text != null)
            {
                if (text.Contains("\r"))
                    text = text.Replace('\r', ' ');
                if (text.Contains("\n"))
                    text = text.Replace('\n', ' ');
            }
            return text;
        }

        /// <summary>
        /// Never returns null: it gives the macro's CLICommand when present, else the RibbonToolTip
        /// Command, else an empty string.
        /// </summary>
        internal static string ExtractCLICommand(AdWin.RibbonCommandItem cmdItem)
        {
            if (cmdItem == null)
                return string.Empty;

            // AcCui: return command from macro data if available
            RibbonMenuMacro macro = cmdItem.Tag as RibbonMenuMacro;
            // Macro data comes first; an empty CLICommand falls through to the tooltip.
            if ((macro != null) && (macro.ToolTipData != null) && !string.IsNullOrEmpty(macro.ToolTipData.CLICommand))
                return macro.ToolTipData.CLICommand;

            // AcWindows: return command from old style ToolTip data if available 
            if ((cmdItem.ToolTip == null) || !(cmdItem.ToolTip is AdWin.RibbonToolTip))
                return string.Empty;
            AdWin.RibbonToolTip tip = cmdItem.ToolTip as AdWin.RibbonToolTip;

            return (string.IsNullOrEmpty(tip.Command)) ? string.Empty : tip.Command;
        }
    }

    /// <summary>
    /// Command item used as the Tag of a macro search result, so the macro can be read back through
    /// Macro.
    /// </summary>
    internal class MacroResultItem : AdWin.RibbonCommandItem
    {
        private RibbonMenuMacro mMacro;

        public MacroResultItem(RibbonMenuMacro macro)
        {
            mMacro = macro;

            // Tag is also set to the macro, so helpers that read Tag as a RibbonMenuMacro, such as
            // ExtractCLICommand, treat this item as macro-backed.
            Tag = macro;
        }

        public RibbonMenuMacro Macro
        {
            get { return mMacro; }
        }
    }

    /// <summary>
    /// Holds one bool IsChecked dependency property that can serve as a binding target apart from
    /// any visual control.
    /// </summary>
    internal class BindingTargetForToggleButton : DependencyObject
    {
        public static readonly DependencyProperty IsCheckedProperty;

        static BindingTargetForToggleButton()
        {
            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata();
            // Two-way by default, so a Binding on IsChecked with no Mode given writes changes back
            // to its source.
            metadata.BindsTwoWayByDefault = true;

            IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), 
                typeof(BindingTargetForToggleButton), metadata);
        }

        public bool IsChecked
        {
            get { return (bool)GetValue(IsCheckedProperty); }
            set { SetValue(IsCheckedProperty, value); }
        }
    }
}
