/*
 * The input search settings of the command line, one instance for the session: which searches run,
 * how the host's lists are shown, the delay before hints appear, and the order and enabling of the
 * drawing-content categories. INPUTSEARCHOPTIONS copies them into its dialog and back; add-ins add
 * their own content categories through ContentItem.AddExtendedItem.
 */
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class CommandLineSettings
    {
        private static CommandLineSettings mInstance;

        public static CommandLineSettings Instance
        {
            get
            {
                if (mInstance == null)
                    mInstance = new CommandLineSettings();
                return mInstance;
            }
        }

        private CommandLineSettings()
        {
            AutoComplete = true;
            AutoCorrect = true;
            RememberMisType = true;
            MisTypeTimes = 3;
            SearchContent = true;
            MidString = true;
            DisplaySysvar = true;
            SeparateSysvar = true;
            SortByUsage = true;
            DelayTime = 300;
            ShowTooltip = true;
            ContentOrderList = new List<ContentItem>();
            foreach (ContentItem item in ContentItem.BuiltInItems)
                ContentOrderList.Add(new ContentItem(item.Name, true, item.Type, item.StringKey));
        }

        public bool AutoComplete { get; set; }

        public bool AutoCorrect { get; set; }

        public bool SupportAutoCorrect
        {
            get { return true; }
        }

        public bool RememberMisType { get; set; }

        public short MisTypeTimes { get; set; }

        public bool SearchContent { get; set; }

        public bool MidString { get; set; }

        public bool DisplaySysvar { get; set; }

        public bool SeparateSysvar { get; set; }

        public bool SortByUsage { get; set; }

        public short DelayTime { get; set; }

        public bool ShowTooltip { get; set; }

        /// <summary>
        /// The content categories in search order; a disabled one is not searched.
        /// </summary>
        public List<ContentItem> ContentOrderList { get; set; }

        internal class ContentItem
        {
            private static List<ContentItem> mBuiltInItems;
            private static List<ContentItem> mExtendedItems = new List<ContentItem>();

            public ContentItem(string name, bool enabled, HintItemType type, string stringKey)
            {
                Name = name;
                Enabled = enabled;
                Type = type;
                StringKey = stringKey;
            }

            public string Name { get; set; }

            public bool Enabled { get; set; }

            public HintItemType Type { get; set; }

            public string StringKey { get; set; }

            /// <summary>
            /// The drawing-content categories of this assembly, in their default order; the name of
            /// each is the prefix its hints show.
            /// </summary>
            internal static List<ContentItem> BuiltInItems
            {
                get
                {
                    if (mBuiltInItems == null)
                    {
                        mBuiltInItems = new List<ContentItem>();
                        mBuiltInItems.Add(CreateBuiltIn(HintItemType.Block, "Block"));
                        mBuiltInItems.Add(CreateBuiltIn(HintItemType.Layer, "Layer"));
                        mBuiltInItems.Add(CreateBuiltIn(HintItemType.Hatch, "Hatch"));
                        mBuiltInItems.Add(CreateBuiltIn(HintItemType.TextStyle, "TextStyle"));
                        mBuiltInItems.Add(CreateBuiltIn(HintItemType.DimStyle, "DimStyle"));
                        mBuiltInItems.Add(CreateBuiltIn(HintItemType.VisualStyle, "VisualStyle"));
                    }
                    return mBuiltInItems;
                }
            }

            private static ContentItem CreateBuiltIn(HintItemType type, string key)
            {
                return new ContentItem(ResxResource.GetString("Cml_ContentSearch_NamePrefix_" + key), true, type, key);
            }

            /// <summary>
            /// Adds an add-in's category, enabled, at the end of the search order.
            /// </summary>
            public static void AddExtendedItem(string stringKey, string name)
            {
                ContentItem item = new ContentItem(name, true, HintItemType.Extended, stringKey);
                mExtendedItems.Add(item);
                CommandLineSettings.Instance.ContentOrderList.Add(new ContentItem(name, true, HintItemType.Extended, stringKey));
            }

            public static void RemoveExtendedItem(string stringKey)
            {
                mExtendedItems.RemoveAll(item => item.StringKey == stringKey);
                CommandLineSettings.Instance.ContentOrderList.RemoveAll(item => item.Type == HintItemType.Extended && item.StringKey == stringKey);
            }

            /// <summary>
            /// Makes the item of the category shown under the given name, as the options dialog
            /// gives it back; null for an unknown name.
            /// </summary>
            public static ContentItem CreateWithName(string name, bool enabled)
            {
                foreach (ContentItem item in BuiltInItems)
                    if (item.Name == name)
                        return new ContentItem(item.Name, enabled, item.Type, item.StringKey);
                foreach (ContentItem item in mExtendedItems)
                    if (item.Name == name)
                        return new ContentItem(item.Name, enabled, item.Type, item.StringKey);
                return null;
            }
        }
    }
}
