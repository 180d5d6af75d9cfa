/*
 * Extension methods that read alias strings from the Tag of a ribbon tab or panel source, and that
 * fetch a ribbon item's tooltip. The public alias methods null-check their target and pass its Tag
 * to the private GetAlias(object). That method expects a Dictionary<string, object> holding a
 * Collection<string> under the AliasKey entry and returns null for any other shape.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    public static class ExtensionMethod
    {
        /// <summary>
        /// Returns false instead of throwing for a null tab, a missing Tag, a null or empty alias,
        /// or a Tag with no alias collection. Matching uses Collection.Contains, so it is exact and
        /// case-sensitive.
        /// </summary>
        public static bool HasAlias(this RibbonTab tab, string alias)
        {
            if (tab == null || tab.Tag == null || string.IsNullOrEmpty(alias))
            {
                return false;
            }

            var aliasCollection = GetAlias(tab.Tag);
            if (aliasCollection == null)
            {
                return false;
            }

            return aliasCollection.Contains(alias);
        }

        public static Collection<string> GetAlias(this RibbonTab tab)
        {
            if (tab == null || tab.Tag == null)
            {
                return null;
            }

            return GetAlias(tab.Tag);
        }

        public static Collection<string> GetAlias(this RibbonPanel panel)
        {
            if (panel == null || panel.Source == null || panel.Source.Tag == null)
            {
                return null;
            }

            return GetAlias(panel.Source.Tag);
        }

        public static object GetToolTip(this RibbonItem item)
        {
            if (item == null)
            {
                return null;
            }

            ResolveContent.SetToolTip(item);
            return item.ToolTip;
        }

        /// <summary>
        /// TryGetValue leaves aliasObject null when the key is absent, and the as-cast also yields
        /// null for a value of any other type.
        /// </summary>
        private static Collection<string> GetAlias(object tag)
        {
            Dictionary<string, object> tagHash = tag as Dictionary<string, object>;
            if (tagHash == null)
            {
                return null;
            }

            object aliasObject;
            tagHash.TryGetValue(AliasKey, out aliasObject);
            return aliasObject as Collection<string>;
        }

        internal static string AliasKey = "Alias";
    }
}
