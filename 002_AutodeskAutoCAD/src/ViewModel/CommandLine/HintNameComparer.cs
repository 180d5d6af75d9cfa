/*
 * Classifies how typed input relates to a candidate name by comparing upper-cased copies, first
 * stripping leading apostrophes, underscores and double quotes from both when asked.
 */
using System;
using System.Linq;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class HintNameComparer
    {
        internal static HintMatchType Match(string wholeWord, string matchWord, bool removePrefix)
        {
            if (removePrefix)
            {
                matchWord = matchWord.TrimStart(new char[] { '\'', '_', '"' });
                wholeWord = wholeWord.TrimStart(new char[] { '\'', '_', '"' });
            }
            wholeWord = wholeWord.ToUpper();
            matchWord = matchWord.ToUpper();
            // Checks run from strongest to weakest, so equal strings report a full match rather
            // than a prefix; against "LAYER", input "la" gives PrefixMatch and "yer" gives
            // MidStringMatch.
            if (wholeWord == matchWord)
                return HintMatchType.HundredPercentMatch;
            else if (wholeWord.StartsWith(matchWord))
                return HintMatchType.PrefixMatch;
            else if (wholeWord.Contains(matchWord))
                return HintMatchType.MidStringMatch;
            else
                return HintMatchType.NoMatch;
        }
    }
}
