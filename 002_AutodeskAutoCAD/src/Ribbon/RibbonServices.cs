/*
 * Builds context-sensitive help data from the ribbon and switches ribbon controls off and back on
 * around two situations. A help request walks the visible tabs through their customization
 * sources, from panels down through rows, fold panels and split buttons. Each command becomes one
 * RibbonItem element that gives its ID and a tab : panel : drop-down : command path. Rendering and
 * the contextual text-editing tab each disable controls and record exactly what they changed in
 * static lists. The matching end call then restores only those, so a start call must be followed
 * by its end call before the next start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text;
using System.Xml;

using Autodesk.Windows;

using Cui = Autodesk.AutoCAD.Customization;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Services around the ribbon palette set.
    /// </summary>
    public static class RibbonServices
    {
        /// <summary>
        /// Set by CreateRibbonPaletteSet or the internal setter; every other member returns early
        /// or skips work while it is null.
        /// </summary>
        private static RibbonPaletteSet mRibbonPaletteSet;
        /// <summary>
        /// Localized label words appended after the tab, panel and drop-down names in help paths;
        /// loaded lazily on first write and reloaded while any needed one is empty.
        /// </summary>
        private static string msTab;
        private static string msPanel;
        private static string msDropDown;
        /// <summary>
        /// Panels, items and native windows whose enabled state was changed for rendering, kept so
        /// that ending the render restores exactly those and nothing else.
        /// </summary>
        private static List<RibbonPanel> mRenderEnablePanelList = null;
        private static List<RibbonItem> mRenderEnableItemList = null;
        private static List<IntPtr> mRenderEnableHwndList = null;
        /// <summary>
        /// Gates the public EnableItemForRender, so handle-based disabling only happens between a
        /// start and an end call of EnableRibbonForRender.
        /// </summary>
        private static bool mbRenderActive = false;
        /// <summary>
        /// Tabs whose panels were disabled while the text-editing tab was shown; re-enabled and
        /// cleared when that tab is hidden.
        /// </summary>
        private static Collection<RibbonTab> mDisabledTabs;
        private static readonly string MTextTabID = "ID_MText_Tab";

        /// <summary>
        /// Raised when the ribbon palette set has been created, before it is initialized.
        /// </summary>
        public static event EventHandler RibbonPaletteSetCreated;

        /// <summary>
        /// Access to the ribbon palette set.
        /// </summary>
        public static RibbonPaletteSet RibbonPaletteSet
        {
            get { return mRibbonPaletteSet; }
            internal set { mRibbonPaletteSet = value; }
        }

        /// <summary>
        /// Create the ribbon palette set if it does not exist yet.
        /// </summary>
        /// <returns>The ribbon palette set.</returns>
        public static RibbonPaletteSet CreateRibbonPaletteSet()
        {
            // The null guard makes creation, the event and the handler subscription happen once,
            // so repeated calls return the same instance without stacking handlers.
            if (mRibbonPaletteSet == null)
            {
                mRibbonPaletteSet = new RibbonPaletteSet();
                // Raised before Initialize, so handlers receive a palette set that has not been
                // initialized yet.
                if (RibbonPaletteSetCreated != null)
                    RibbonPaletteSetCreated(mRibbonPaletteSet, new EventArgs());

                mRibbonPaletteSet.Initialize();
                // Subscribed after the palette set exists, which lets the contextual tab handlers
                // use RibbonPaletteSet without a null check.
                RibbonPaletteSet.ContextualTabDisplayed += new EventHandler<ContextualTabEventArgs>(RibbonPaletteSet_ContextualTabDisplayed);
            }
            return mRibbonPaletteSet;
        }

        /// <summary>
        /// Collect the commands of the visible ribbon tabs as dynamic help data.
        /// </summary>
        /// <returns>The XML fragment, or null if the ribbon is not shown.</returns>
        public static string GetRibbonDynamicHelpData()
        {
            // Help data only covers a ribbon that is on screen; callers get null rather than an
            // empty string in that case.
            if (RibbonPaletteSet == null || !RibbonPaletteSet.Visible)
                return null;

            StringBuilder builder = new StringBuilder(100000);
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.OmitXmlDeclaration = false;
            // Fragment conformance allows many top-level RibbonItem elements with no single root
            // element.
            settings.ConformanceLevel = ConformanceLevel.Fragment;
            settings.Indent = true;
            XmlWriter writer = XmlWriter.Create(builder, settings);
            // Any exception ends the walk silently; the writer is still closed below, so the
            // result holds every element written before the failure.
            try
            {
                foreach (RibbonTab tab in RibbonPaletteSet.RibbonControl.Tabs)
                {
                    if (tab == null || !tab.IsVisible)
                        continue;

                    string contentId, tabId;
                    // A tab ID is split into the content ID used to find its ribbon content and
                    // the tab ID within that content; tabs without matching content or source are
                    // skipped.
                    Cui.RibbonUtil.SplitId(tab.Id, out contentId, out tabId);

                    Autodesk.AutoCAD.Internal.Windows.RibbonContent content;
                    RibbonPaletteSet.RibbonContents.TryGetValue(contentId, out content);
                    if (content == null)
                        continue;

                    Cui.RibbonTabSource tabSource = content.GetTabElement(tabId);
                    if (tabSource == null)
                        continue;

                    foreach (Cui.RibbonPanelSourceReference panelReference in tabSource.Items)
                    {
                        if (panelReference == null)
                            continue;

                        Cui.RibbonPanelSource panelSource = content.GetRibbonPanelElement(panelReference.PanelId);
                        if (panelSource == null)
                            continue;

                        // Items after a panel break belong to the panel's slide-out area, so every
                        // later item in the same panel is written with the extra expander segment.
                        // The flag is reset for each panel.
                        bool slideOut = false;
                        foreach (Cui.RibbonItem item in panelSource.Items)
                        {
                            if (item is Cui.RibbonPanelBreak)
                                slideOut = true;
                            else
                                WriteRibbonItem(ref writer, item, tab.Title, panelSource.Text, slideOut);
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            // Closing flushes buffered output into the builder, so ToString must come after it.
            writer.Close();
            return builder.ToString();
        }

        /// <summary>
        /// Recurses through the container types (rows, fold panels, row panels) and writes only
        /// command buttons and split buttons; any other item type produces no output.
        /// </summary>
        private static void WriteRibbonItem(ref XmlWriter writer, Cui.RibbonItem rItem, string rTabTitle, string rPanelSourceTitle, bool bSlideOutPanel)
        {
            if (writer == null || rItem == null)
                return;

            if (rItem is Cui.RibbonRow)
            {
                Cui.RibbonRow row = rItem as Cui.RibbonRow;
                if (row.Items.Count <= 0)
                    return;

                foreach (Cui.RibbonItem child in row.Items)
                {
                    if (child != null)
                        WriteRibbonItem(ref writer, child, rTabTitle, rPanelSourceTitle, bSlideOutPanel);
                }
            }
            else if (rItem is Cui.RibbonFoldPanel)
            {
                Cui.RibbonFoldPanel foldPanel = rItem as Cui.RibbonFoldPanel;
                if (foldPanel.Items.Count <= 0)
                    return;

                foreach (Cui.RibbonItem child in foldPanel.Items)
                {
                    if (rItem != null)
                        WriteRibbonItem(ref writer, child, rTabTitle, rPanelSourceTitle, bSlideOutPanel);
                }
            }
            else if (rItem is Cui.RibbonRowPanel)
            {
                Cui.RibbonRowPanel rowPanel = rItem as Cui.RibbonRowPanel;
                if (rowPanel.Items.Count <= 0)
                    return;

                foreach (Cui.RibbonItem child in rowPanel.Items)
                {
                    if (child != null)
                        WriteRibbonItem(ref writer, child, rTabTitle, rPanelSourceTitle, bSlideOutPanel);
                }
            }
            else if (rItem is Cui.RibbonCommandButton)
            {
                Cui.RibbonCommandButton button = rItem as Cui.RibbonCommandButton;
                string command = button.Text;
                // A small button without text shows no label, so the help name falls back to its
                // tooltip title, then to its macro name, and otherwise stays as Text.
                if (button.ButtonStyle == Cui.RibbonButtonStyle.SmallWithoutText)
                {
                    if (!string.IsNullOrEmpty(button.TooltipTitle))
                    {
                        command = button.TooltipTitle;
                    }
                    else
                    {
                        Cui.MenuMacro menuMacro = button.GetMenuMacro();
                        if (menuMacro != null && menuMacro.macro != null && !string.IsNullOrEmpty(menuMacro.macro.Name))
                            command = menuMacro.macro.Name;
                    }
                }
                WriteRibbonItem(ref writer, rTabTitle, rPanelSourceTitle, command, button.MacroID, bSlideOutPanel);
            }
            else if (rItem is Cui.RibbonSplitButton)
            {
                WriteRibbonSplitButton(ref writer, rItem as Cui.RibbonSplitButton, rTabTitle, rPanelSourceTitle, bSlideOutPanel);
            }
        }

        /// <summary>
        /// Writes one element per command button inside a split button; other child types are
        /// skipped, and any exception stops the remaining children without failing the whole walk.
        /// </summary>
        private static void WriteRibbonSplitButton(ref XmlWriter writer, Cui.RibbonSplitButton rDropDownButton, string rTabTitle, string rPanelSourceTitle, bool rRowIsInSlideOutPanel)
        {
            try
            {
                if (rDropDownButton == null)
                    return;

                // The drop-down label comes from the split button's own text, else from its first
                // item's text. When both are empty, children are written as plain panel commands
                // with no drop-down segment.
                string dropDown = string.Empty;
                if (!string.IsNullOrEmpty(rDropDownButton.Text))
                    dropDown = rDropDownButton.Text;
                else if (rDropDownButton.Items.Count > 0 && !string.IsNullOrEmpty(rDropDownButton.Items[0].Text))
                    dropDown = rDropDownButton.Items[0].Text;

                foreach (Cui.RibbonItem item in rDropDownButton.Items)
                {
                    if (item == null || !(item is Cui.RibbonCommandButton))
                        continue;

                    Cui.RibbonCommandButton button = item as Cui.RibbonCommandButton;
                    string command = button.Text;
                    if (button.ButtonStyle == Cui.RibbonButtonStyle.SmallWithoutText)
                    {
                        if (!string.IsNullOrEmpty(button.TooltipTitle))
                        {
                            command = button.TooltipTitle;
                        }
                        else
                        {
                            Cui.MenuMacro menuMacro = button.GetMenuMacro();
                            if (menuMacro != null && menuMacro.macro != null && !string.IsNullOrEmpty(menuMacro.macro.Name))
                                command = menuMacro.macro.Name;
                        }
                    }

                    if (string.IsNullOrEmpty(dropDown))
                        WriteRibbonItem(ref writer, rTabTitle, rPanelSourceTitle, command, button.MacroID, rRowIsInSlideOutPanel);
                    else
                        WriteRibbonSplitButtonChild(ref writer, rTabTitle, rPanelSourceTitle, dropDown, command, button.MacroID, rRowIsInSlideOutPanel);
                }
            }
            catch (Exception)
            {
            }
        }

        private static void WriteRibbonSplitButtonChild(ref XmlWriter writer, string tab, string panel, string dropDown, string command, string commandId, bool isInSlideout)
        {
            // All three labels are loaded together here, while the plain item writer only checks
            // and loads the tab and panel labels.
            if (string.IsNullOrEmpty(msTab) || string.IsNullOrEmpty(msPanel) || string.IsNullOrEmpty(msDropDown))
            {
                msTab = Windows.ResxResource.GetString("RibbonService_DynamicHelp_Tab");
                msPanel = Windows.ResxResource.GetString("RibbonService_DynamicHelp_Panel");
                msDropDown = Windows.ResxResource.GetString("RibbonService_DynamicHelp_DropDown");
            }

            writer.WriteStartElement("RibbonItem");
            // IDs are upper-cased so help lookups ignore case; a missing macro ID yields an empty
            // attribute rather than no attribute.
            writer.WriteAttributeString("ID", commandId != null ? commandId.ToUpper() : "");
            // Strips an existing drop-down suffix together with the one character before it, such
            // as a separating space, so the suffix is not doubled. With a 10-character text ending
            // in a 4-character suffix, the call removes characters 5 through 9.
            if (dropDown.EndsWith(msDropDown, true, CultureInfo.CurrentUICulture))
            {
                int start = Math.Max(0, dropDown.Length - 1 - msDropDown.Length);
                dropDown = dropDown.Remove(start, dropDown.Length - start);
            }

            dropDown = dropDown + " " + msDropDown;
            // Slide-out entries get an extra expander segment. For tab Home, panel Draw, drop-down
            // Arc and command Start the path reads Home, tab label, colon, Draw, panel label,
            // colon, expander, colon, Arc with the drop-down label, colon, Start.
            if (isInSlideout)
                writer.WriteString(string.Format("{0} {1} : {2} {3} : {4} : {5} : {6}", tab, msTab, panel, msPanel, "expander", dropDown, command));
            else
                writer.WriteString(string.Format("{0} {1} : {2} {3} : {4} : {5}", tab, msTab, panel, msPanel, dropDown, command));

            writer.WriteEndElement();
        }

        /// <summary>
        /// Same element as the split-button child writer but without the drop-down segment. For tab
        /// Home, panel Draw and command Line the text is Home, tab label, colon, Draw, panel label,
        /// colon, Line.
        /// </summary>
        private static void WriteRibbonItem(ref XmlWriter writer, string tab, string panel, string command, string commandId, bool isInSlideout)
        {
            if (string.IsNullOrEmpty(msTab) || string.IsNullOrEmpty(msPanel))
            {
                msTab = Windows.ResxResource.GetString("RibbonService_DynamicHelp_Tab");
                msPanel = Windows.ResxResource.GetString("RibbonService_DynamicHelp_Panel");
            }

            writer.WriteStartElement("RibbonItem");
            writer.WriteAttributeString("ID", commandId != null ? commandId.ToUpper() : "");
            if (isInSlideout)
                writer.WriteString(string.Format("{0} {1} : {2} {3} : {4} : {5}", tab, msTab, panel, msPanel, "expander", command));
            else
                writer.WriteString(string.Format("{0} {1} : {2} {3} : {4}", tab, msTab, panel, msPanel, command));

            writer.WriteEndElement();
        }

        /// <summary>
        /// Disable the ribbon while rendering, keeping the render progress enabled,
        /// or restore it afterwards.
        /// </summary>
        /// <param name="bRendering">True when rendering starts, false when it ends.</param>
        public static void EnableRibbonForRender(bool bRendering)
        {
            if (RibbonPaletteSet == null || RibbonPaletteSet.RibbonControl == null)
                return;

            RibbonTabCollection tabs = RibbonPaletteSet.RibbonControl.Tabs;
            if (tabs == null)
                return;

            // Stored before the walk so the public handle overload starts acting from this point
            // and stops after the end call.
            mbRenderActive = bRendering;
            if (mbRenderActive)
            {
                if (mRenderEnablePanelList == null)
                    mRenderEnablePanelList = new List<RibbonPanel>();
                if (mRenderEnableItemList == null)
                    mRenderEnableItemList = new List<RibbonItem>();
                if (mRenderEnableHwndList == null)
                    mRenderEnableHwndList = new List<IntPtr>();

                // Hidden tabs are left alone, so panels on tabs that are not visible at start stay
                // enabled during the render.
                foreach (RibbonTab tab in tabs)
                {
                    if (!tab.IsVisible)
                        continue;

                    foreach (RibbonPanel panel in tab.Panels)
                    {
                        // Panels that are already disabled are not recorded, so ending the render
                        // does not enable them.
                        if (!panel.IsEnabled)
                            continue;

                        bool hasRenderProgress = false;
                        foreach (RibbonItem item in panel.Source.Items)
                        {
                            if (string.Compare(item.Id, "ID_RenderProgress", true) == 0)
                            {
                                hasRenderProgress = true;
                                break;
                            }
                        }

                        // A panel holding the render progress control stays enabled; each of its
                        // items is set individually, with progress enabled and all others
                        // disabled. Only items whose state actually changes are recorded.
                        if (hasRenderProgress)
                        {
                            foreach (RibbonItem item in panel.Source.Items)
                                EnableItemForRender(item, string.Compare(item.Id, "ID_RenderProgress", true) == 0);
                            continue;
                        }

                        panel.IsEnabled = false;
                        mRenderEnablePanelList.Add(panel);
                    }
                }
            }
            else
            {
                if (mRenderEnablePanelList != null)
                {
                    foreach (RibbonPanel panel in mRenderEnablePanelList)
                        panel.IsEnabled = true;
                    mRenderEnablePanelList.Clear();
                }
                if (mRenderEnableItemList != null)
                {
                    // Each recorded item had its state flipped exactly once when rendering began,
                    // so flipping it again returns it to its earlier state.
                    foreach (RibbonItem item in mRenderEnableItemList)
                        item.IsEnabled = !item.IsEnabled;
                    mRenderEnableItemList.Clear();
                }
                if (mRenderEnableHwndList != null)
                {
                    foreach (IntPtr hWnd in mRenderEnableHwndList)
                        Win32.EnableWindow(hWnd, new IntPtr(1));
                    mRenderEnableHwndList.Clear();
                }
            }
        }

        /// <summary>
        /// Sets an item to the wanted state and records it only when that changes something, which
        /// is what makes the flip-back restore in EnableRibbonForRender correct.
        /// </summary>
        private static void EnableItemForRender(RibbonItem item, bool itemEnabled)
        {
            if (mRenderEnableItemList == null)
                return;

            if (item.IsEnabled != itemEnabled)
            {
                item.IsEnabled = itemEnabled;
                mRenderEnableItemList.Add(item);
            }
        }

        /// <summary>
        /// Disable an item and its window while rendering, unless it is the render progress.
        /// </summary>
        /// <param name="item">The ribbon item.</param>
        /// <param name="hWnd">The window handle of the item.</param>
        public static void EnableItemForRender(RibbonItem item, IntPtr hWnd)
        {
            // Outside a render this does nothing, so items reported before start or after end keep
            // their state.
            if (!mbRenderActive)
                return;

            bool isRenderProgress = string.Compare(item.Id, "ID_RenderProgress", true) == 0;
            EnableItemForRender(item, isRenderProgress);
            if (mRenderEnableHwndList == null)
                return;
            // A zero handle means there is no native window, so only the ribbon item state is
            // changed.
            if (hWnd == IntPtr.Zero)
                return;

            // The progress control's window is never disabled, which keeps it usable while the
            // render runs.
            if (!isRenderProgress)
            {
                Win32.EnableWindow(hWnd, IntPtr.Zero);
                mRenderEnableHwndList.Add(hWnd);
            }
        }

        /// <summary>
        /// Contextual tabs being shown lock the rest of the ribbon and tabs being hidden release
        /// it; only the text-editing tab triggers either, through InitializeTabs.
        /// </summary>
        private static void RibbonPaletteSet_ContextualTabDisplayed(object sender, ContextualTabEventArgs e)
        {
            foreach (RibbonTab tab in e.DisplayedTabs)
                InitializeTabs(tab, true);

            foreach (RibbonTab tab in e.HiddenTabs)
                InitializeTabs(tab, false);
        }

        private static void InitializeTabs(RibbonTab tab, bool bShow)
        {
            if (CompareTabNames(tab.Id, MTextTabID))
                ShowMTextRibbonTab(tab, bShow);
        }

        /// <summary>
        /// Compares IDs after dropping everything up to and including the first dot,
        /// case-insensitively. For example, ACAD.ID_MText_Tab matches id_mtext_tab. A dot at
        /// position zero is not stripped.
        /// </summary>
        private static bool CompareTabNames(string first, string second)
        {
            int index = first.IndexOf('.');
            if (index > 0)
                first = first.Substring(index + 1);

            index = second.IndexOf('.');
            if (index > 0)
                second = second.Substring(index + 1);

            return string.Compare(first, second, true) == 0;
        }

        private static void ShowMTextRibbonTab(RibbonTab mTextTab, bool bShow)
        {
            if (mTextTab == null)
                return;

            if (mDisabledTabs == null)
                mDisabledTabs = new Collection<RibbonTab>();

            // Showing disables the panels of every other tab whose panels are currently enabled
            // and records those tabs. Tabs already disabled are not recorded, so hiding leaves
            // them disabled.
            if (bShow)
            {
                RibbonTabCollection tabs = RibbonPaletteSet.RibbonControl.Tabs;
                if (tabs != null)
                {
                    foreach (RibbonTab tab in tabs)
                    {
                        if (!CompareTabNames(tab.Id, MTextTabID) && tab.IsPanelEnabled)
                        {
                            tab.IsPanelEnabled = false;
                            mDisabledTabs.Add(tab);
                        }
                    }
                }
            }
            else
            {
                // Re-enables only the recorded tabs, then clears the list so a later show starts
                // afresh.
                foreach (RibbonTab tab in mDisabledTabs)
                    tab.IsPanelEnabled = true;
                mDisabledTabs.Clear();
            }
        }
    }
}
