/*
 * Turns ribbon elements from customization data into live ribbon items and fills in their tooltips
 * and images. Resolve for a RibbonPanelSource builds a new panel source, walks its rows and panel
 * breaks, and sends each child through the dispatching Resolve. That dispatcher picks a
 * type-specific overload. Most overloads fetch a control from RibbonContent.GetRibbonControl by Id
 * and copy text, style and key tip onto it, while fold and row panels are built new and recurse.
 * Macros are found through FindMenuMacro and applied by SetRibbonCommandButton, which stores the
 * macro in Tag. The ToolTipOpened and ItemInitialized handlers read that Tag later to fill
 * tooltips and images.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;
using CustContent = Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal.Customization;
using RibbonUtil = Autodesk.AutoCAD.Ribbon.RibbonUtil;
using Autodesk.AutoCAD.Internal.Forms;

using Application = Autodesk.AutoCAD.ApplicationServices.Application;
using RibbonItem = Autodesk.Windows.RibbonItem;
using RibbonCommandButton = Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
using RibbonDataBoundDropDown = Autodesk.AutoCAD.Ribbon.RibbonDataBoundDropDown;
using RibbonFoldPanel = Autodesk.Windows.RibbonFoldPanel;
using RibbonRowPanel = Autodesk.Windows.RibbonRowPanel;
using RibbonSplitButton = Autodesk.Windows.RibbonSplitButton;
using RibbonSeparator = Autodesk.Windows.RibbonSeparator;
using RibbonButton = Autodesk.Windows.RibbonButton;
using RibbonToggleButton = Autodesk.Windows.RibbonToggleButton;
using RibbonPanelSource = Autodesk.AutoCAD.Customization.RibbonPanelSource;
using RibbonPanelBreak = Autodesk.Windows.RibbonPanelBreak;
using RibbonPanelSource3 = Autodesk.Windows.RibbonPanelSource;
using Autodesk.AutoCAD.Internal;



namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Holds no fields of its own; every member is static, and the overload that runs is chosen by
    /// the runtime type test in the dispatcher or by the static type of the argument.
    /// </summary>
    internal static class ResolveContent
    {
        /// <summary>
        /// Entry point for any single customization element; returns null when the element is null,
        /// of an unhandled type, or its overload could not find a matching library control.
        /// </summary>
        internal static RibbonItem Resolve(CustContent.RibbonItem element, ResolveReferencesData resolveRefData)
        {
            if (element == null)
                return null;

            RibbonItem item = null;
            // The order of these tests matters: a gallery control is tested before RibbonControl,
            // which its own overload casts it to, and RibbonControlBase comes last as the general
            // fallback. Moving a base-type test above a derived one would send the element to the
            // less specific overload.
            if (element is CustContent.RibbonCommandButton)
                item = Resolve(element as CustContent.RibbonCommandButton, resolveRefData);
            else if (element is CustContent.RibbonToggleButton)
                item = Resolve(element as CustContent.RibbonToggleButton, resolveRefData);
            else if (element is CustContent.RibbonGalleryControl)
                item = Resolve(element as CustContent.RibbonGalleryControl, resolveRefData);
            else if (element is CustContent.RibbonControl)
                item = Resolve(element as CustContent.RibbonControl, resolveRefData);
            else if (element is CustContent.RibbonButton)
                item = Resolve(element as CustContent.RibbonButton, resolveRefData);
            else if (element is CustContent.RibbonFoldPanel)
                item = Resolve(element as CustContent.RibbonFoldPanel, resolveRefData);
            else if (element is CustContent.RibbonRowPanel)
                item = Resolve(element as CustContent.RibbonRowPanel, resolveRefData);
            else if (element is CustContent.RibbonDataBoundDropDown)
                item = Resolve(element as CustContent.RibbonDataBoundDropDown, resolveRefData);
            else if (element is CustContent.RibbonSplitButton)
                item = Resolve(element as CustContent.RibbonSplitButton, resolveRefData);
            else if (element is CustContent.RibbonSeparator)
                item = Resolve(element as CustContent.RibbonSeparator, resolveRefData);
            else if (element is CustContent.RibbonControlBase)
                item = Resolve(element as CustContent.RibbonControlBase, resolveRefData);

            // In preview mode the source element replaces whatever Tag the overload set, such as
            // the RibbonMenuMacro stored by SetRibbonCommandButton, so
            // ComponentManager_ItemInitialized then finds no macro there and assigns no images.
            if (item != null && resolveRefData.Preview)
                item.Tag = element;

            // The ElementID is used only as a fallback when the overload left the Id empty;
            // overloads that copy element.Id or a macro ElementID keep theirs.
            if ((item != null) && (string.IsNullOrEmpty(item.Id)))
                item.Id = element.ElementID;

            return item; 
        }

        /// <summary>
        /// Wrapper for CUIx Loads to resolve attatched MenuMacros 
        /// This requires the legacy logic of the Menu Macro loading since the Id association 
        /// is no longer accurate in CUIx file format.
        /// </summary>
        static private object FindMenuMacro(string macroId, ResolveReferencesData resolveRefData)
        {
            // An empty or null id returns null before either source is consulted.
            if (string.IsNullOrEmpty(macroId))
                return null;

            // When MenuGroupData is present it is the only source; the CUIMenuMacros dictionary is
            // not tried even if GetMenuMacro finds nothing.
            if (resolveRefData.MenuGroupData != null)
                return resolveRefData.MenuGroupData.GetMenuMacro(macroId);

            CustContent.MenuMacro menuMacro;
            // A missing key yields null rather than an exception, so callers treat "not found" and
            // "no id" the same way.
            if (resolveRefData.CUIMenuMacros.TryGetValue(macroId, out menuMacro) == true)
                return menuMacro;
            else
                return null;
        }


        /// <summary>
        /// Resolve Ribbon Panel Source
        /// </summary>
        internal static RibbonPanelSource3 Resolve(CustContent.RibbonPanelSource panelSourceElement, 
            ResolveReferencesData resolveRefData)
        {
            // A null panel source gives a null result, and no item resolution takes place.
            if (panelSourceElement == null)
                return null;

            // A new panel source is built on every call, and its Id comes from ElementID, whereas
            // most child overloads use element.Id.
            RibbonPanelSource3 source = new RibbonPanelSource3();
            source.Id = panelSourceElement.ElementID;
            source.Title = panelSourceElement.Text;
            source.KeyTip = panelSourceElement.KeyTip;

            // Set aliases
            if (panelSourceElement.Aliases != null)
            {
                // Tag is set only when GetAliases returns a collection, and the collection is
                // stored under ExtensionMethod.AliasKey in a fresh dictionary; otherwise Tag stays
                // unset.
                System.Collections.ObjectModel.Collection<string> aliases = RibbonUtil.GetAliases(panelSourceElement.Aliases);
                if (aliases != null)
                {
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    dict.Add(ExtensionMethod.AliasKey, aliases);
                    source.Tag = dict;
                }
            }

            // A dialog launcher is built only outside preview mode and only when the launcher
            // element names a non-empty CommandID.
            if ((panelSourceElement.DialogBoxLauncher != null) && 
                (string.IsNullOrEmpty(panelSourceElement.DialogBoxLauncher.CommandID) == false) &&
                resolveRefData.Preview == false)
            {
                // Try to find MenuMacro and use it for dialogbox launcher
                object foundMacro = FindMenuMacro(panelSourceElement.DialogBoxLauncher.CommandID, resolveRefData);
                // If any macro is found, only a RibbonMenuMacro with a non-empty Command produces
                // a launcher; a found macro of another type leaves DialogLauncher unset, and the
                // control-library fallback below is not tried.
                if (foundMacro != null)
                {
                    RibbonMenuMacro rmm = foundMacro as RibbonMenuMacro;
                    if (rmm != null && !string.IsNullOrEmpty(rmm.Command))
                    {
                        // The ICommand is looked up in Application.UIBindings.Commands under the
                        // macro's command string, and the tooltip is the URI key built from the
                        // macro's tooltip data.
                        System.Windows.Input.ICommand command = Application.UIBindings.Commands[rmm.Command];
                        DialogLauncher dlgluncher = new DialogLauncher(command, null);

                        dlgluncher.Text = rmm.Name;
                        dlgluncher.Tag = rmm;
                        dlgluncher.ToolTip = ToolTipUtil.CreateUriKey(rmm.ToolTipData);

                        source.DialogLauncher = dlgluncher;
                    }
                }
                else // no found
                {
                    // Try to find command UI control
                    RibbonItem command = RibbonContent.GetRibbonControl(panelSourceElement.DialogBoxLauncher.CommandID);
                    // The fallback reuses a library RibbonButton registered under the same
                    // CommandID; a library item of any other type leaves the panel without a
                    // launcher.
                    if ((command != null) && (command is RibbonButton))
                    {
                        RibbonButton button = command as RibbonButton;
                        System.Windows.Input.ICommand buttonHandler = button.CommandHandler;
                        // When the button has only a binding, the binding is attached to a
                        // temporary CommandHandlerBindingTarget so that its current ICommand value
                        // can be read, and then it is cleared again, which leaves no binding on
                        // the target.
                        if (buttonHandler == null && button.CommandHandlerBinding != null)
                        {
                            CommandHandlerBindingTarget target = new CommandHandlerBindingTarget();
                            System.Windows.Data.BindingOperations.SetBinding(
                                target, CommandHandlerBindingTarget.CommandHandlerProperty,
                                button.CommandHandlerBinding);
                            buttonHandler = target.CommandHandler;
                            System.Windows.Data.BindingOperations.ClearBinding(
                                target, CommandHandlerBindingTarget.CommandHandlerProperty);
                        }
                        // The launcher takes the button's command handler, command parameter and
                        // tooltip, but not its text.
                        DialogLauncher dialogLauncher = new DialogLauncher(
                            buttonHandler, button.CommandParameter
                        );
                        dialogLauncher.ToolTip = button.ToolTip;

                        source.DialogLauncher = dialogLauncher;
                    }
                }

                // Set KeyTip
                if (source.DialogLauncher != null)
                    source.DialogLauncher.KeyTip = panelSourceElement.DialogBoxLauncher.KeyTip;
            }

            // resolve panel items
            for (int i = 0; i < panelSourceElement.Items.Count; i++)
            {
                // Only RibbonRow and RibbonPanelBreak children produce output; null entries and
                // any other element types are skipped without a placeholder.
                CustContent.RibbonItem element = panelSourceElement.Items[i];
                if (element == null)
                    continue;

                // A row break is added before every row except the one at index 0. For example,
                // children [Row A, Row B, PanelBreak, Row C] give A's items, RowBreak, B's items,
                // PanelBreak, RowBreak, C's items. A null at index 0 followed by a row still gives
                // that row a leading break, because the check is on the index.
                if (element is CustContent.RibbonRow)
                {
                    CustContent.RibbonRow row = element as CustContent.RibbonRow;
                    if (row != null)
                    {
                        // Add row break
                        if (i != 0)
                            source.Items.Add(new RibbonRowBreak());

                        // Add row items
                        foreach (CustContent.RibbonItem rowEle in row.Items)
                        {
                            RibbonItem resolvedItem = null;
                            // A failure while resolving one row item drops only that item, and
                            // panel loading continues. Row and fold panels do not catch, so an
                            // exception from deep inside one of them drops the whole nested panel
                            // here.
                            try
                            {
                                resolvedItem = Resolve(rowEle, resolveRefData);
                            }
                            catch
                            {
                                // Setting null here makes the check below skip the failed item.
                                resolvedItem = null;
                            }

                            if (resolvedItem != null)
                            {
                                source.Items.Add(resolvedItem);
                            }
                        }
                    }
                }
                else if (element is CustContent.RibbonPanelBreak)  // Add panel break
                {
                    // Each panel break element becomes a new RibbonPanelBreak at the same position
                    // in the item sequence.
                    RibbonPanelBreak panelBrk = new RibbonPanelBreak();
                    source.Items.Add(panelBrk);
                }
            }

            return source;
        }

        /// <summary>
        /// Resolve Command Button
        /// </summary>
        private static RibbonCommandButton Resolve(CustContent.RibbonCommandButton element, ResolveReferencesData resolveRefData)
        {
            // Find command button by ID in control library and fill properties          
            if (element == null)
                return null;

            // The button is taken from the control library by the element's Id, and all properties
            // below are set on the object GetRibbonControl returns.
            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(element.Id);
            if (ctrlObj == null)
                return null;

            // A library item under that Id that is not a RibbonCommandButton makes the whole
            // element resolve to null.
            RibbonCommandButton btnObj = ctrlObj as RibbonCommandButton;
            if (btnObj == null)
                return null;

            // Orientation is set before CopyRibbonButtonStyle runs, so anything the style copy
            // assigns comes after it.
            btnObj.Orientation = System.Windows.Controls.Orientation.Vertical;
            RibbonUtil.CopyRibbonButtonStyle(element.ButtonStyle, btnObj);

            // With no MacroID, the button returns before Text, KeyTip and GroupName are copied, so
            // it keeps the library's values for them.
            if (string.IsNullOrEmpty(element.MacroID))
            {
                // No Macro attached
                return btnObj;
            }

            btnObj.Text = element.Text;
            btnObj.KeyTip = element.KeyTip;
            btnObj.GroupName = element.GroupName;

            // Find the macroobject (If from CUIx, it is a AssociatedMenuMacro else its a MenuMacro (legacy support)
            object macroObj = FindMenuMacro(element.MacroID, resolveRefData);
            // An unresolved macro still returns the button with the customization text and key
            // tip, but with no macro command, image or tooltip applied.
            if (macroObj == null)
                return btnObj;

            // When true, SetRibbonCommandButton creates both small and large images instead of
            // only the one matching the button size.
            bool bCreateFoldpanelPreviewIcons = false;
            //Update the MenuMacro for the entire parent
            if (macroObj is RibbonMenuMacro)
            {
                // The element's tooltip title is written into the looked-up macro's tooltip data,
                // and only when both exist. When the lookup returns the same macro object again,
                // later items see this title too.
                RibbonMenuMacro rmm = macroObj as RibbonMenuMacro;
                if (rmm.ToolTipData != null && !string.IsNullOrEmpty(element.TooltipTitle))
                    rmm.ToolTipData.Title = element.TooltipTitle;
            }
            else if (macroObj is CustContent.MenuMacro && element.Parent is CustContent.RibbonFoldPanel)
            {
                //Account for legacy loading where we load the control separately but only load the menumacros 
                //from the first panel this control appears on.
                bCreateFoldpanelPreviewIcons = true;
            }

            // Passing MenuGroupName makes it the UID; with an empty group name,
            // SetRibbonCommandButton falls back to the macro-derived Id.
            SetRibbonCommandButton(btnObj, macroObj, resolveRefData.MenuGroupName, bCreateFoldpanelPreviewIcons);

            return btnObj;
        }

        /// <summary>
        /// Set a command button's properties
        /// </summary>
        /// <param name="macro">CustContent.MenuMacro or RibbonMenuMacro object</param>
        internal static void SetRibbonCommandButton(RibbonCommandButton obj, object macro, string menugroupname, bool bCreateAllPreviewImages)
        {
            // A null button or macro leaves the button untouched, including its UID.
            if (obj == null || macro == null)
                return;

            // Legacy MenuMacro Support
            if (macro is CustContent.MenuMacro)
            {
                // Any macro that is not a CustContent.MenuMacro takes the RibbonMenuMacro branch
                // below.
                CustContent.MenuMacro cmacro = macro as CustContent.MenuMacro;

                // Update text
                if (string.IsNullOrEmpty(obj.Text))
                    obj.Text = cmacro.macro.Name;

                // Without the flag, the button's size picks one image: a Large button gets only
                // LargeImage and every other size gets only Image. With the flag, both are
                // created.
                if (!bCreateAllPreviewImages)
                {
                    if (obj.Size ==RibbonItemSize.Large)
                    {
                        // Create large image from bitmap
                        obj.LargeImage = RibbonUtil.CreateBitmapSourceFromBitmap(cmacro.macro.LargeImageBitmap);
                    }
                    else
                    {
                        // Create small image from bitmap
                        obj.Image = RibbonUtil.CreateBitmapSourceFromBitmap(cmacro.macro.SmallImageBitmap);
                    }
                }
                else
                {
                    // Create both small and large images from bitmaps
                    obj.LargeImage = RibbonUtil.CreateBitmapSourceFromBitmap(cmacro.macro.LargeImageBitmap);
                    obj.Image = RibbonUtil.CreateBitmapSourceFromBitmap(cmacro.macro.SmallImageBitmap);
                }

                // Id and MenuMacroId are both replaced with the macro's ElementID, overriding the
                // control-library Id the button arrived with.
                obj.Macro = cmacro.macro.Command;
                obj.Id = cmacro.ElementID;
                obj.MenuMacroId = cmacro.ElementID;
                
                // In this branch a DIESEL text is evaluated once into static text; the expression
                // is not kept, and the button is not added to DieselEnabledCommandButtons.
                if (DieselEnabledCommandButtons.IsDieselExpression(obj.Text))
                    obj.Text = Autodesk.AutoCAD.Internal.Utils.GetDieselEvalString(obj.Text); // dynamic text
            }
            else  // CUIx RibbonMenuMacro
            {
                // Images are not set here; Tag holds the macro, and
                // ComponentManager_ItemInitialized copies its SmallImage and LargeImage when the
                // item is initialized.
                RibbonMenuMacro rmm = macro as RibbonMenuMacro;

                // Update text
                if (string.IsNullOrEmpty(obj.Text))
                    obj.Text = rmm.Name;

                obj.Macro = rmm.Command;
                obj.Tag = rmm;
                // The tooltip is the URI key built from the macro's tooltip data, replacing any
                // tooltip the library control had.
                obj.ToolTip = ToolTipUtil.CreateUriKey(rmm.ToolTipData);
                obj.Id = rmm.ElementID;
                obj.MenuMacroId = rmm.ElementID;

                // The raw expression is kept in DieselString and the evaluated result is shown as
                // Text. The button is marked checkable and added to DieselEnabledCommandButtons.
                if (DieselEnabledCommandButtons.IsDieselExpression(obj.Text))
                {
                    obj.DieselString = obj.Text;
                    obj.Text = Autodesk.AutoCAD.Internal.Utils.GetDieselEvalString(obj.Text); //DynamicTextSubstitution
                    obj.IsCheckable = true;
                    DieselEnabledCommandButtons.AddButton(obj);
                }
            }

            //obj.UID is used to uniquely identify loaded RibbonItems
            //Since we only update a subset of items that are tied to MenuGroups we need a UID to identify
            //which MenuGroup a RibbonItem belongs to, so we can delete them, and update them when a MenuGroup is Unloaded/Loaded
            obj.UID = !string.IsNullOrEmpty(menugroupname) ? menugroupname : obj.Id;
        }

        /// <summary>
        /// Handle the ToolTipOpened event
        /// </summary>
        internal static void ComponentManager_ToolTipOpened(object sender, EventArgs e)
        {
            // The processed-help flag is reset before every tooltip, including tooltips for items
            // that SetToolTip then ignores.
            AcadToolTip.SetToolTipProcessedHelp(false);

            // Only RibbonItemToolTipEventArgs that carry an item are handled; any other EventArgs
            // type ends here.
            RibbonItemToolTipEventArgs oe = e as RibbonItemToolTipEventArgs;
            if (oe != null && oe.Item != null)
                SetToolTip(oe.Item);
        }

        /// <summary>
        /// Handles two kinds of item: DocumentItem, whose details come from the recent-document
        /// list, and RibbonCommandItem, whose tooltip comes from CommandToolTipData. Every other
        /// object is left alone.
        /// </summary>
        internal static void SetToolTip(object item)
        {
            DocumentItem docItem = item as DocumentItem;
            if (docItem != null)
            {
                // The recent document is found by the item's full name, and the using block
                // disposes it when the update is done.
                using (RecentDocument recentDoc = AppMenuUtilities.FindRecentDocument(docItem.FullName))
                {
                    Uri uriResult;
                    
                    if (recentDoc != null)
                    {
                        // A local path such as C:\Drawings\a.dwg parses as a file URI that counts
                        // as loopback, so version and user details are copied; an ftp address does
                        // not, and those fields stay as they were.
                        if (Uri.TryCreate(recentDoc.Path, UriKind.RelativeOrAbsolute, out uriResult))
                        {
                            if (uriResult.IsLoopback)
                            {
                                //doesn't let us access file info if it is located on an ftp
                                docItem.Version = recentDoc.Version;
                                docItem.CurrentlyOpenBy = recentDoc.CurrentlyOpenBy;
                                docItem.LastSavedBy = recentDoc.LastSavedBy;
                            }
                        }

                        // Check and update preview image if it's null and not a preview drawing
                        if (docItem != null && docItem.PreviewImage == null)
                        {
                            // The preview is filled only while the item has none: first from the
                            // recent document, then from the MenuNopreview resource if that too is
                            // null.
                            if (recentDoc != null)
                                docItem.PreviewImage = recentDoc.Preview;
                            if(docItem.PreviewImage == null)
                                docItem.PreviewImage = Module.Resources["MenuNopreview"] as System.Windows.Media.Imaging.BitmapSource;
                        }

                    }// end if recentDoc
                }

                // Document items never go on to the command-item handling below.
                return;// handled
            }

            // Handle Search Item - Push CommandToolTipData from original command object
            RibbonCommandItem cmdItem = item as RibbonCommandItem;
            // A search result takes its tooltip data from the command item stored in its Tag, not
            // from itself; if the Tag holds no RibbonCommandItem, nothing is set.
            if (cmdItem is SearchResult)
            {
                // fill tooltip from cmdItem.Tag
                RibbonCommandItem tagItem = (cmdItem.Tag) as RibbonCommandItem;
                if (tagItem != null)
                    SetToolTipData(ToolTipUtil.GetToolTipData(tagItem), cmdItem);
            }
            else if (cmdItem != null)
            {
                // For an ordinary command item the tooltip data comes from the item itself, and
                // SetToolTipData may create a RibbonToolTip on it.
                SetToolTipData(ToolTipUtil.GetToolTipData(cmdItem), cmdItem);

                // Clear the tag in case this carbon copy item is re-used elsewhere in the ribbon
                cmdItem.Tag = null;
            }
        }

        /// <summary>
        /// Completes CUIx command buttons: images are assigned from the RibbonMenuMacro that
        /// SetRibbonCommandButton left in Tag. Legacy buttons already got their images when
        /// resolved, and preview items carry their element in Tag, so both are skipped.
        /// </summary>
        internal static void ComponentManager_ItemInitialized(object sender, RibbonItemEventArgs e)
        {
            Autodesk.AutoCAD.Ribbon.RibbonCommandButton ribbonCommandButton = e.Item as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
            if (ribbonCommandButton != null)
            {
                RibbonMenuMacro menuMacro = ribbonCommandButton.Tag as RibbonMenuMacro;                    
                if (menuMacro != null)
                {
                    // Both images are copied as they are, so a macro without one clears the
                    // corresponding image on the button.
                    ribbonCommandButton.Image = menuMacro.SmallImage;
                    ribbonCommandButton.LargeImage = menuMacro.LargeImage;
                }
            }
        }
        #region Tooltip Handling

        /// <summary>
        /// Set the supplied RibbonCommandItem's tooltip based on the supplied CommandToolTipData.
        /// </summary>
        /// <remarks>
        /// Do not set the CommandToolTipData's title or content if they have
        /// been explicitly set.
        /// </remarks>
        /// <param name="toolTipData">A CommandToolTipData structure (or null).</param>
        /// <param name="obj">The RibbonCommandItem for which to set a tooltip.</param>
        internal static void SetToolTipData(CommandToolTipData toolTipData, RibbonCommandItem obj)
        {
            // A null item is ignored; a null toolTipData is handled separately below.
            if (obj == null)
                return;

            // Optional override tooltip
            RibbonToolTip overrideToolTip = null;
            // Only a RibbonToolTip counts as an override; a tooltip of any other type is treated
            // as absent and is replaced by a new RibbonToolTip further down.
            if (obj.ToolTip != null)
            {
                overrideToolTip = obj.ToolTip as RibbonToolTip;
            }
            
            // Without tooltip data, the only change is stripping escape characters from an
            // existing override title; no tooltip is created.
            if (toolTipData == null)
            {
                // Special case to fix up systems w. 3rd party .dlls that add new command UI items (e.g. content browser) that crash.
                if (overrideToolTip != null && !string.IsNullOrEmpty(overrideToolTip.Title))
                    overrideToolTip.Title = SearchUtil.RemoveEscape(overrideToolTip.Title);

                return;
            }

            // We need to do the following: use in order if specified:
            // CommandToolTipData.Title, overrideToolTip.Title, obj.Name, or obj.Text
            if (overrideToolTip != null &&
                !string.IsNullOrEmpty(overrideToolTip.Title) &&
                overrideToolTip.Title != obj.Text &&
                overrideToolTip.Content != null)
                return;       // we have our own specific tooltip (and not just the default)

            // Initialize from Name, if set, or Text otherwise (but escaped)
            string title = string.Empty;
            // Getting here means there is no override that has its own title differing from Text
            // together with content. Name is used as it stands, while Text is escape-stripped.
            // After a ButtonAndSplit swap, a child has Name "Line" and Text equal to the split's
            // text, so the title becomes "Line".
            if (!string.IsNullOrEmpty(obj.Name))
            {
                title = obj.Name;
            }
            else if (!string.IsNullOrEmpty(obj.Text))
            {
                title = SearchUtil.RemoveEscape(obj.Text);
            }

            // Assign title if not set already
            if (string.IsNullOrEmpty(toolTipData.Title))
                toolTipData.Title = title;

            // Create override tooltip if it doesn't exist
            if (overrideToolTip == null)
            {
                // A new RibbonToolTip is created and attached only when the item had none of that
                // type, so an existing override object is reused.
                overrideToolTip = new RibbonToolTip();
                obj.ToolTip = overrideToolTip;

            }
            // The passed-in toolTipData may already have had its Title filled in above, so the
            // caller's object is changed as well as the tooltip.
            ToolTipUtil.SetToolTipData(overrideToolTip, toolTipData);
        }
    #endregion

        /// <summary>
        /// Toggle buttons follow the command-button lookup but have no macro handling. Text and
        /// KeyTip are always overwritten, even with empty values, and the library Id is kept.
        /// </summary>
        private static Autodesk.Windows.RibbonToggleButton Resolve(CustContent.RibbonToggleButton element, ResolveReferencesData resolveRefData)
        {
            // Find toggle button by ID in control library and fill properties          
            if (element == null)
                return null;

            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(element.Id);
            if (ctrlObj == null)
                return null;

            Autodesk.Windows.RibbonToggleButton btnObj = ctrlObj as RibbonToggleButton;
            if (btnObj == null)
                return null;

            // Unlike command buttons, the element's Text is applied unconditionally here.
            btnObj.Text = element.Text;
            btnObj.Orientation = System.Windows.Controls.Orientation.Vertical;
            RibbonUtil.CopyRibbonButtonStyle(element.ButtonStyle, btnObj);
            btnObj.KeyTip = element.KeyTip;
            
            return btnObj;
        }

        /// <summary>
        /// Handles plain buttons that reached this overload after the command, toggle, gallery and
        /// control tests in the dispatcher all failed.
        /// </summary>
        private static RibbonButton Resolve(CustContent.RibbonButton element, ResolveReferencesData resolveRefData)
        {
            // Find button by ID in control library and fill properties          
            if (element == null)
                return null;

            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(element.Id);
            if (ctrlObj == null)
                return null;

            // A library item under this Id that is not a RibbonButton makes the element resolve to
            // null.
            RibbonButton btnObj = ctrlObj as RibbonButton;
            if (btnObj == null)
                return null;

            // always keep ids from the custom UI
            btnObj.Id = element.Id;

            btnObj.Text = element.Text;
            btnObj.Orientation = System.Windows.Controls.Orientation.Vertical;
            RibbonUtil.CopyRibbonButtonStyle(element.ButtonStyle, btnObj);
            btnObj.KeyTip = element.KeyTip;

            return btnObj;
        }

        // Gallery
        internal static RibbonItem Resolve(CustContent.RibbonGalleryControl element, ResolveReferencesData resolveRefData)
        {
            // A gallery is resolved as a general control first, so text, width and key tip rules
            // come from the RibbonControl overload.
            if (element == null)
                return null;

            // The cast picks the RibbonControl overload; calling Resolve with the gallery type
            // itself would call this method again.
            RibbonItem obj = Resolve((CustContent.RibbonControl)element, resolveRefData);
            if (obj == null)
                return null;

            // A library item that is not a RibbonGallery is returned with only the general control
            // properties applied.
            if (obj is Autodesk.Windows.RibbonGallery)
            {
                Autodesk.Windows.RibbonGallery g = obj as Autodesk.Windows.RibbonGallery;
                g.DisplayMode = RibbonUtil.ConvertGalleryDisplayMode(element.DisplayMode);
            }

            return obj;
        }

        // -------------------------------------------------------------------

        internal static RibbonItem Resolve(CustContent.RibbonControl element, ResolveReferencesData resolveRefData)
        {
            // Looks up the library control by Id and applies only the values the element actually
            // specifies.
            if (element == null)
                return null;

            // Find control object in library and update properties          
            RibbonItem obj = RibbonContent.GetRibbonControl(element.Id);
            // A missing library control gives null, which the dispatcher passes on as no item.
            if (obj == null)
                return null;

            //Always replace the ids of controls from custom UI with the id that is specified 
            obj.Id = element.Id;

            // Update text
            if (!string.IsNullOrEmpty(element.Text))
                obj.Text = element.Text;

            // Update Width
            if (!double.IsNaN(element.MinWidth))
                obj.MinWidth = element.MinWidth;

            // Update Width
            if (!double.IsNaN(element.MaxWidth))
                obj.Width = element.MaxWidth;

            // KeyTip
            obj.KeyTip = element.KeyTip;

            // NaN widths mean "not set": MinWidth 60 with MaxWidth NaN sets MinWidth to 60 and
            // leaves Width alone. MaxWidth is applied as a fixed Width, not a maximum. KeyTip is
            // always copied, even when empty.
            return obj;
        }

        /// <summary>
        /// Fold panels are built new rather than taken from the library, and their children are
        /// resolved recursively through the dispatcher.
        /// </summary>
        private static RibbonFoldPanel Resolve(CustContent.RibbonFoldPanel element, ResolveReferencesData resolveRefData)
        {
            if (element == null)
                return null;

            RibbonFoldPanel foldPanel = new RibbonFoldPanel();
            foldPanel.Id = element.Id;
            foldPanel.Text = element.Text;

            // Resize style, top justification and resize priority are copied before the sizes, so
            // a failure during size assignment does not affect them.
            foldPanel.SubPanelResizeStyle = RibbonUtil.ConvertFoldPanelResizeStyle(element.ResizeStyle);
            foldPanel.IsTopJustified = element.TopJustify;
            foldPanel.ResizePriority = element.ResizePriority;

            bool isInvalidFoldpanelSize = false;

            // The sizes are set in the order default, minimum, maximum; an
            // InvalidOperationException stops the sequence, leaving the remaining sizes at their
            // current values.
            try
            {
                foldPanel.DefaultSize = RibbonUtil.ConvertRibbonFoldPanelSize(element.DefaultSize);
                foldPanel.MinSize = RibbonUtil.ConvertRibbonFoldPanelSize(element.MinimumSize);
                foldPanel.MaxSize = RibbonUtil.ConvertRibbonFoldPanelSize(element.MaximumSize);
            }
            catch (System.InvalidOperationException)
            {
                // The flag routes into the repair step below instead of failing the whole panel.
                isInvalidFoldpanelSize = true;

                // Try later
            }

            // The repair compares the sizes as currently set and raises MaxSize to MinSize when
            // needed; it does not reapply the element's values that were skipped.
            if (isInvalidFoldpanelSize == true)
            {
                // Because of .Net implemenation in SetValue, we can't use minSize as a default incase maximumSize is smaller
                try
                {
                    // Check if minSize < maxSize
                    if (foldPanel.MinSize > foldPanel.MaxSize)
                        foldPanel.MaxSize = foldPanel.MinSize;

                    // Reaching this line means the comparison and any MaxSize change did not
                    // throw, so the final fallback is skipped.
                    isInvalidFoldpanelSize = false;
                }
                catch (System.InvalidOperationException)
                {
                    // If the repair also throws, DefaultSize falls back to MinSize below as a last
                    // attempt.
                    isInvalidFoldpanelSize = true;
                }
            }

            // Catch all, but don't fail to load.
            // Some of the data is bad from customer control items
            if (isInvalidFoldpanelSize == true)
                foldPanel.DefaultSize = foldPanel.MinSize;
      

            // Only children accepted by IsValidChildType are resolved. Null children and null
            // results are skipped, and nothing here catches exceptions from child resolution.
            for (int i = 0; i < element.Items.Count; i++)
            {
                CustContent.RibbonItem rk = element.Items[i];

                if (rk != null && CustContent.RibbonFoldPanel.IsValidChildType(rk))
                {
                    RibbonItem obj = Resolve(rk, resolveRefData);

                    if (obj != null)
                        foldPanel.Items.Add(obj);
                }
            }

            return foldPanel;
        }

        /// <summary>
        /// Built new like a fold panel, but only RibbonRow children are read; any other child type,
        /// panel breaks included, is ignored. There is no exception handling per item.
        /// </summary>
        private static RibbonRowPanel Resolve(CustContent.RibbonRowPanel element, ResolveReferencesData resolveRefData)
        {
            if (element == null)
                return null;

            // Id and Text come from element.Id and element.Text, not from ElementID.
            RibbonRowPanel panel = new RibbonRowPanel();
            panel.Id = element.Id;
            panel.Text = element.Text;

            panel.ResizePriority = element.ResizePriority;
            panel.SubPanelResizeStyle = RibbonUtil.ConvertRowPanelResizeStyle(element.ResizeStyle);
            panel.IsTopJustified = element.TopJustify;

            // A row break goes before every row whose index is not 0, by the same index rule as
            // the panel-source loop.
            for (int i = 0; i < element.Items.Count; i++)
            {
                CustContent.RibbonItem rk = element.Items[i];

                if (rk != null)
                {
                    CustContent.RibbonRow row = rk as CustContent.RibbonRow;
                    if (row != null)
                    {
                        // Add row break
                        if (i != 0)
                            panel.Items.Add(new RibbonRowBreak());

                        // Add row items
                        foreach (CustContent.RibbonItem rowEle in row.Items)
                        {
                            RibbonItem obj = Resolve(rowEle, resolveRefData);
                            if (obj != null)
                                panel.Items.Add(obj);
                        }
                    }
                }
            }

            return panel;
        }

        /// <summary>
        /// Create RibbonSplitButton for RibbonSplitButton element in control library (from customization settings)
        /// </summary>
        private static RibbonSplitButton Resolve(CustContent.RibbonSplitButton splitElement, ResolveReferencesData resolveRefData)
        {
            // The split button is taken from the control library, then its behavior, style,
            // images, children and command are applied in that order.
            if (splitElement == null)
                return null;

            // Create RibbonSplitButton
            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(splitElement.Id);
            if (ctrlObj == null)
                return null;

            RibbonSplitButton splitObj = ctrlObj as RibbonSplitButton;
            if (splitObj == null)
                return null;

            // Orientation is forced to vertical before the behavior and button style are copied.
            splitObj.Orientation = System.Windows.Controls.Orientation.Vertical;

            // Behavior is copied first; the later branches read splitElement.Behavior again to
            // pick how the command and tooltip are set.
            RibbonUtil.CopySplitButtonBehavior(splitElement.Behavior, splitObj);

            // Set properties
            splitObj.Text = splitElement.Text;
            RibbonUtil.CopyRibbonButtonStyle(splitElement.ButtonStyle, splitObj);
            splitObj.KeyTip = splitElement.KeyTip;
            splitObj.IsGrouping = splitElement.Grouping;
            // The Id comes from ElementID, replacing the library Id used for the lookup.
            splitObj.Id = splitElement.ElementID;

            if (!string.IsNullOrEmpty(splitElement.SmallImage))
            {
                // Images load only when a name is given; the last argument is true for the small
                // image and false for the large one.
                splitObj.Image = RibbonData.Load(splitElement.SmallImage, null, resolveRefData.MenuGroupName, true);
            }

            if (!string.IsNullOrEmpty(splitElement.LargeImage))
            {
                splitObj.LargeImage = RibbonData.Load(splitElement.LargeImage, null, resolveRefData.MenuGroupName, false);
            }

            // Resolve and add child items
            foreach (CustContent.RibbonItem ceck in splitElement.Items)
            {
                // Children go through the dispatcher, so any element type can appear as an item;
                // children that do not resolve are dropped.
                RibbonItem btnObj = Resolve(ceck, resolveRefData);
                if (btnObj != null)
                {
                    splitObj.Items.Add(btnObj);

                    //swap text if we are ButtonAndSplit
                    if (splitElement.Behavior == CustContent.RibbonSplitButtonBehavior.ButtonAndSplit)
                    {
                        // With ButtonAndSplit, each child keeps its own label in Name and shows
                        // the split's text; a child "Line" in split "Draw" gets Name "Line", Text
                        // "Draw".
                        btnObj.Name = btnObj.Text;
                        btnObj.Text = splitElement.Text;
                    }
                }
            }

            // Get Macro
            if (splitElement.Behavior == CustContent.RibbonSplitButtonBehavior.FollowCommand)
            {
                // With an explicit command, its macro supplies the command handler, images and
                // tooltip. Both images are cleared first, so the split shows no image where the
                // macro has none.
                if ((splitElement.Command != null) &&
                    (!string.IsNullOrEmpty(splitElement.Command.CommandID)))
                {
                    RibbonMenuMacro rmm = FindMenuMacro(splitElement.Command.CommandID, resolveRefData) as RibbonMenuMacro;
                    if (rmm != null)
                    {
                        // The command handler is looked up in UIBindings by the macro's command
                        // string, like the dialog-launcher path in the panel source.
                        splitObj.CommandHandler = Application.UIBindings.Commands[rmm.Command];
                        splitObj.Image = null;
                        splitObj.LargeImage = null;

                        if (rmm.SmallImage != null)
                            splitObj.Image = rmm.SmallImage;

                        if (rmm.LargeImage != null)
                            splitObj.LargeImage = rmm.LargeImage;

                        //Update the MenuMacro for the entire parent
                        if (rmm.ToolTipData != null && !string.IsNullOrEmpty(splitElement.TooltipTitle))
                            rmm.ToolTipData.Title = splitElement.TooltipTitle;

                        splitObj.Tag = rmm;
                        splitObj.ToolTip = ToolTipUtil.CreateUriKey(rmm.ToolTipData);                       
                    }
                }
                else
                {
                    // Without an explicit command, the split copies the first child only when it
                    // is a RibbonCommandButton with a Tag. Otherwise the command handler is left
                    // as it was.
                    if (splitObj.Items.Count > 0)
                    {
                        RibbonCommandButton rcb = splitObj.Items[0] as RibbonCommandButton;
                        if (rcb != null && (rcb.Tag != null))
                        {
                            string macroString = rcb.Macro;
                            if (!string.IsNullOrEmpty(macroString))
                            {
                                // Line breaks in the macro are turned into XML character
                                // references before the command lookup; for example "_LINE\n"
                                // becomes "_LINE&#x0A;".
                                macroString = macroString.Replace("\r", "&#x0D;");
                                macroString = macroString.Replace("\n", "&#x0A;");
                            }
                            splitObj.CommandHandler = Application.UIBindings.Commands[macroString];
                            splitObj.Tag = rcb.Tag;
                            splitObj.ToolTip = rcb.ToolTip;
                        }
                    }
                    // leave command as-is
                }
            }
            else if (splitElement.Behavior == CustContent.RibbonSplitButtonBehavior.CommandDropDown)
            {
                // For CommandDropDown, new tooltip data is built from the split's own tooltip
                // title and description, with help turned off, and stored in Tag.
                CommandToolTipData toolTipData = new CommandToolTipData();
                if (!string.IsNullOrEmpty(splitElement.TooltipTitle))
                    toolTipData.Title = splitElement.TooltipTitle;
                toolTipData.BasicContent = splitElement.Description;
                splitObj.Tag = toolTipData;
                toolTipData.EnableHelp = false;
                splitObj.ToolTip = ToolTipUtil.CreateUriKey(toolTipData);
            }

            //map to RibbonSplitButtonListStyle
            splitObj.ListStyle = RibbonUtil.ConvertRibbonSplitButtonListStyle(splitElement.ListStyle);

            // The list style is applied for every behavior, after the command and tooltip
            // branches.
            return splitObj;
        }

        /// <summary>
        /// Create RibbonDataBoundDropDown for RibbonDataBoundDropDown element in control library (from customization settings)
        /// </summary>
        private static RibbonDataBoundDropDown Resolve(CustContent.RibbonDataBoundDropDown dataBoundDropDownElement, ResolveReferencesData resolveRefData)
        {
            // Resolves a data-bound drop-down from the control library; its macro is never
            // applied.
            if (dataBoundDropDownElement == null)
                return null;

            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(dataBoundDropDownElement.Id);
            if (ctrlObj == null)
                return null;

            // A library item under this Id that is not a RibbonDataBoundDropDown makes the element
            // resolve to null.
            RibbonDataBoundDropDown ddObj = ctrlObj as RibbonDataBoundDropDown;
            if (ddObj == null)
                return null;

            // Set properties
            ddObj.Id = dataBoundDropDownElement.Id;
            ddObj.Text = dataBoundDropDownElement.Text;
            ddObj.Orientation = System.Windows.Controls.Orientation.Vertical;
            RibbonUtil.CopyRibbonButtonStyle(dataBoundDropDownElement.ButtonStyle, ddObj);
            ddObj.KeyTip = dataBoundDropDownElement.KeyTip;

            // Images load only for non-empty names, with the same small/large flag as split
            // buttons.
            if (!string.IsNullOrEmpty(dataBoundDropDownElement.SmallImage))
            {
                ddObj.Image = RibbonData.Load(dataBoundDropDownElement.SmallImage, null, resolveRefData.MenuGroupName, true);
            }

            if (!string.IsNullOrEmpty(dataBoundDropDownElement.LargeImage))
            {
                ddObj.LargeImage = RibbonData.Load(dataBoundDropDownElement.LargeImage, null, resolveRefData.MenuGroupName, false);
            }

            // IsSplit is always set false here, whatever the library control had.
            ddObj.IsSplit = false;

            ddObj.ListStyle = RibbonUtil.ConvertRibbonSplitButtonListStyle(dataBoundDropDownElement.ListStyle);

            // Note: Ignore macro (No Macro with RibbonDataBoundDropDown)

            return ddObj;
        }

        /// <summary>
        /// Create Separator for RibbonSeparator element in control library (from customization settings)
        /// </summary>
        private static RibbonSeparator Resolve(CustContent.RibbonSeparator element, ResolveReferencesData resolveRefData)
        {
            // Separators come from the control library; only their Id and style are changed.
            if (element == null)
                return null;

            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(element.Id);
            if (ctrlObj == null)
                return null;

            RibbonSeparator sepObj = ctrlObj as RibbonSeparator;
            if (sepObj == null)
                return null;

            sepObj.Id = element.Id;

            // The separator style is converted from the customization value by RibbonUtil.
            sepObj.SeparatorStyle = RibbonUtil.ConvertRibbonSeparatorStyle(element.SeparatorStyle);

            return sepObj;
        }

        /// <summary>
        /// Fallback for any RibbonControlBase not matched earlier in the dispatcher: the library
        /// control is returned with only its Id replaced.
        /// </summary>
        private static RibbonItem Resolve(CustContent.RibbonControlBase element, ResolveReferencesData resolveRefData)
        {
            if (element == null)
                return null;

            RibbonItem ctrlObj = RibbonContent.GetRibbonControl(element.Id);
            if (ctrlObj == null)
                return null;

            //Always replace the ids of controls from custom UI with the id that is specified 
            ctrlObj.Id = element.Id;

            return ctrlObj;
        }
    }
}
