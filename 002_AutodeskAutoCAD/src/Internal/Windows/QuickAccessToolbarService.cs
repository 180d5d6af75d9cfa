using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;
using System.Runtime.InteropServices;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal.Reactors;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.PlottingServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Windows.Sync;
using RibbonItem = Autodesk.Windows.RibbonItem;
using RibbonItemCollection = Autodesk.Windows.RibbonItemCollection;
using RibbonSeparator = Autodesk.Windows.RibbonSeparator;

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class QuickAccessToolbarService
    {
    #region Member Data

        private RibbonItemCollection mItems;
        private RibbonItemCollection mZeroDocItems; 
        private WorkspaceQuickAccessToolbarDictionary mWorkspaces;
        private Dictionary<string, RibbonItemCollection> mQuickAccessToolbarItems;
        static private QuickAccessToolbarService mQuickAccessToolbarService = null;
        static private List<string> mStandardItems = new List<string>();

        private bool mbIgnoreChange;
        private bool mbRestoreDocState;
        private string msCurrentToolbar;
        private string msXmlData;
        private bool mbHasCustomizeCommand;
        private QuickAccessToolBarLocation mLocation;
        private bool mbUpdateToolbarLocation;

    #endregion

    #region Public Methods

        /// <summary>
        /// This static method is used to load the QuickAccessToolbar.
        /// </summary>
        public static void LoadQuickAccessToolbar()
        {
            // Make sure the service is loaded only when the QuickAccessToolbar is not there or
            // when we are loading in AutoCAD. Don't load in any other clients of AutoCAD.
            //
            if (mQuickAccessToolbarService == null && !Autodesk.AutoCAD.ApplicationServices.Core.Application.IsInPlaceServer)
            {
                Autodesk.AutoCAD.Diagnostics.PERF_PROVIDER_AUTOCAD.EventWriteStartLoadQuickAccessToolbarEvent();
                mQuickAccessToolbarService = new QuickAccessToolbarService();
                mQuickAccessToolbarService.Initialize();

                // Now enable the QuickAccessToolbar if it was disabled during installation
                ComponentManager.QuickAccessToolBar.IsVisible = true;

                // notify listeners that the toolbar has been loaded
                if (QuickAccessToolbarLoaded != null)
                    QuickAccessToolbarLoaded(ComponentManager.QuickAccessToolBar, new EventArgs());

                //added to support the help button, currently an .Net extension
                HelpButtonServices.Initialize();

                //to add "About Autodesk 360 Desktop"
                SyncService.InitializeAboutAutodeskCloud();
                Autodesk.AutoCAD.Diagnostics.PERF_PROVIDER_AUTOCAD.EventWriteEndLoadQuickAccessToolbarEvent();
            }
        }

        /// <summary>
        /// This static method is used to enable or disable the quick 
        /// access toolbar..
        /// </summary>
        /// <param name="bEnable">true to enable, false to disable</param>
        public static void EnableQuickAccessToolbar(bool bEnable)
        {

            ComponentManager.QuickAccessToolBar.IsEnabled = bEnable;
        }

        /// <summary>
        /// Checks if a ribbon command (based on the ribbon command Id) is a default item on the QAT.
        /// </summary>
        /// <param name="sID">The ID of the control. This is a string that is defined in each CUI file.</param>
        /// <returns>true if the ribbon command is a default item on the QAT, otherwise returns false.</returns>
        public static bool IsDefaultItem(string sID)
        {
            if (string.IsNullOrEmpty(sID))
                return false;

            // lookup if it's one of our non-zero document QAT controls
            if (RibbonContent.GetNonZeroDocumentQATControl(sID) == null)
                return false;

            return true;
        }

        /// <summary>
        /// This event will be fired when QuickAccessToolbar have been successfully loaded
        /// </summary>
        public static event EventHandler QuickAccessToolbarLoaded;

    #endregion

    #region Private Properties

        private static QuickAccessToolBarSource ToolbarSource
        {
            get { return ComponentManager.QuickAccessToolBar; }
        }

        static internal QuickAccessToolbarService Service
        {
            get { return mQuickAccessToolbarService; }
        }

        internal bool IgnoreChange
        {
            get { return mbIgnoreChange; }
            set { mbIgnoreChange = value; }
        }

        private bool HasCustomizeCommand
        {
            get { return mbHasCustomizeCommand; }
        }

    #endregion

    #region Private Methods

        private void Initialize()
        {
            // attach to these events
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.DocumentActivated += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
            Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.DocumentToBeDestroyed += new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.Idle += new EventHandler(AcadApplication_Idle);
            Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit += new EventHandler(AcadApplication_BeginQuit);
            Autodesk.AutoCAD.ApplicationServices.Application.UserConfigurationManager.CurrentProfileChanging += new ProfileEventHandler(UserConfigurationManager_CurrentProfileChanging);
            Autodesk.AutoCAD.ApplicationServices.Application.UserConfigurationManager.CurrentProfileSaving += new ProfileEventHandler(UserConfigurationManager_CurrentProfileSaving);
            // if a drawing is already open, just restore the toolbar items.
            if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count > 0)
            {
                RestoreItems();
                mbRestoreDocState = true;
            }
            else
            {
                RestoreZeroDocItems();
            }

            if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet == null)
                Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSetCreated += new EventHandler(RibbonServices_RibbonPaletteSetCreated);
            else
                Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.StateChanged += new PaletteSetStateEventHandler(RibbonPaletteSet_StateChanged);
        }

        private void RestoreZeroDocItems()
        {
            IgnoreChange = true;

            // Save current toolbar items
            if (mItems != null)
            {
                mItems.Clear();
                // make a copy first as we want to preserve and reload visible state (if user customized the 0 document
                // toolbar, it will not be readded here.  Also we need the current QAT to restore in case if we don't have the toolbar data in the profile)
                for (int i = 0; i < ToolbarSource.Items.Count; i++)
                {
                    mItems.Add(ToolbarSource.Items[i]);
                }
            }

            ClearToolbar();

            // Create 0 doc if we haven't already
            if (mZeroDocItems == null)
            {
                mZeroDocItems = new RibbonItemCollection();
                foreach (RibbonItem item in RibbonContent.ZeroDocQAT)
                {
                    mZeroDocItems.Add(item);
                }
            }


            foreach (RibbonItem item in mZeroDocItems)
            {
                if (mStandardItems.Contains(item.Id))
                    ToolbarSource.AddStandardItem(item);
                else
                    ToolbarSource.Items.Add(item);
            }

            // no customize, customize and showmenubar since this is a zero doc
            ToolbarSource.HasCustomizeCommand = false;
        }

        private void RestoreItems()
        {
            // Ignore change now
            IgnoreChange = true;

            // save 0 doc items first
            if (mZeroDocItems != null)
            {
                mZeroDocItems.Clear();

                for (int i = 0; i < ToolbarSource.Items.Count; i++)
                {
                    mZeroDocItems.Add(ToolbarSource.Items[i]);
                }
            }

            ClearToolbar();

            // Create items
            if (mItems == null)
            {
                mItems = new RibbonItemCollection();

                // Hook up to cui events
                CuiEventManager.Instance().LoadRibbon += new LoadRibbonEventHandler(CuiEventManager_CUILoaded);
                CuiEventManager.Instance().WorkspaceRestore += new WorkspaceRestoreEventHandler(CuiEventManager_WorkspaceRestore);
                CuiEventManager.Instance().WorkspaceRibbonSave += new WorkspaceRibbonSaveEventHandler(CuiEventManager_WorkspaceRibbonSave);

                // Let's initialize these things (which should only be done once).
                LoadContent();
                InitQATMenus();

                // add change event to handle change in the current items
                ToolbarSource.Items.CollectionChanged += new NotifyCollectionChangedEventHandler(QuickAccessToolbar_CollectionChanged);

                // Monitor textedit to show or hide the quickaccesspanel
                Autodesk.AutoCAD.ApplicationServices.Core.Application.UIBindings.SystemVariables["TEXTEDITOR"].PropertyChanged += new PropertyChangedEventHandler(QuickAccessToolbarService_PropertyChanged);
            }
            else
            {
                // Use existing items
                foreach (RibbonItem item in mItems)
                {
                    if (mStandardItems.Contains(item.Id))
                        ToolbarSource.AddStandardItem(item);
                    else
                        ToolbarSource.Items.Add(item);
                }
            }

            // update hasCustomize flag and ShowMenuBar in case the current workspace is missing data for these items
            // and our dictionary is null and ApplyWorkspace() is not able to update these data.
            // In such case, the restore could have cleared out these flags.
            ToolbarSource.HasCustomizeCommand = HasCustomizeCommand;
            IgnoreChange = false;
        }

        private void InitQATMenus()
        {
            mbHasCustomizeCommand = false;
            if (Autodesk.AutoCAD.Internal.SubSetting.IsCommandEnabled("QUICKCUI"))
            {
                ToolbarSource.CustomizeCommand = Module.RibbonResources["AcRibbonCommandButtonQuickCUI"] as RibbonCommandItem;
                mbHasCustomizeCommand = true; // turn on ..note we don't wait for OnContentLoad to be called.
            }

            // Show the show menubar command only when the MENUBAR system variable is available
            //
            ToolbarSource.IsShowMenuBarCommandVisible = false;
            if (Autodesk.AutoCAD.Internal.SubSetting.IsSysVarEnabled("MENUBAR"))
            {
                ToolbarSource.IsMenuBarVisible = !((short) Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("MENUBAR") == 0);
                ToolbarSource.IsShowMenuBarCommandVisible = true;
            }
        }

        private void ClearToolbar()
        {
            // Remove everything
            //
            ToolbarSource.DefaultCommands = QuickAccessStandardCommands.None;
            ToolbarSource.CustomizeVisibilityItems.Clear();
            ToolbarSource.Items.Clear();
        }

        private void LoadContent()
        {
            // initialize the workspaces
            if (mWorkspaces == null)
                mWorkspaces = new WorkspaceQuickAccessToolbarDictionary();
            mWorkspaces.Clear();

            // initialize the quick access toolbar widgets
            if (mQuickAccessToolbarItems == null)
                mQuickAccessToolbarItems = new Dictionary<string, RibbonItemCollection>();
            mQuickAccessToolbarItems.Clear();

            // Remove event handler first to avoid double registration (CUI reload)
            AddPropertyChangedHandler(false);

            ClearToolbar();

            // Clear current
            msCurrentToolbar = "";

            // Get all menu groups including the partial ones
            List<MenuGroupData> menuGroupDatas = RibbonData.GetMenuGroups();
            if (menuGroupDatas == null || menuGroupDatas.Count <= 0)
                return;

            // create local workspace dictionaries to hold the workspaces from the main and temp menu groups
            // they shouldn't go away until this is completed
            WorkspaceQuickAccessToolbarDictionary mainWorkspaces = new WorkspaceQuickAccessToolbarDictionary();
            WorkspaceQuickAccessToolbarDictionary partialWorkspaces = new WorkspaceQuickAccessToolbarDictionary();

            foreach (MenuGroupData menuGroupData in menuGroupDatas)
            {
                // Fetch workspaces from the main menu
                Dictionary<string, Autodesk.AutoCAD.Customization.WorkspaceQuickAccessToolbar> workspaces = null;
                if (menuGroupData.MenuGroupType == MenuGroupTypeEnum.Enterprise)
                    workspaces = mainWorkspaces;
                else if (menuGroupData.MenuGroupType == MenuGroupTypeEnum.Temporary)
                    workspaces = partialWorkspaces;

                // Load quick access toolbar items from the main menu
                LoadQuickAccessToolbarContent(menuGroupData, workspaces, mQuickAccessToolbarItems);

                // Load quick access toolbar items from partial menus if any
                foreach (MenuGroupData partialMenuGroup in menuGroupData.PartialMenus)
                {
                    // We only add the quick access toolbar items
                    LoadQuickAccessToolbarContent(partialMenuGroup, null, mQuickAccessToolbarItems);
                }
            }

            // add the partial workspaces to the workspaces from the main menu groups
            if (partialWorkspaces != null)
                mWorkspaces.MergeAndOverwrite(partialWorkspaces); // the workspaces from the temp menu groups, overwrites the one from the main menu group, if the workspace exists now

            if (mainWorkspaces != null)
                mWorkspaces.MergeAndOverwrite(mainWorkspaces); // the workspaces from the main menu groups are not overwritten by the workspaces from the temp menu groups, if the workspace exists in the main menu group

            mWorkspaces.CleanUp();

            // Get the current toolbar from the profile
            // If the profile doesn't have any toolbar data, then load the one from the current workspace.
            QuickAccessToolbarData quickAccessToolbarData = LoadQuickAccessToolbarData();
            if (quickAccessToolbarData != null)
            {
                // set the location first so that the createTool...() function will analyze the size and set the right value
                // because the itemSizeDefinition is based on the location
                mLocation = (quickAccessToolbarData.Orientation == QuickAccessToolbarOrientation.Horizontal ? QuickAccessToolBarLocation.Top : QuickAccessToolBarLocation.Bottom);
                // Save that toolbar data now
                RibbonItemCollection items;
                if (mQuickAccessToolbarItems.TryGetValue(quickAccessToolbarData.Id, out items))
                {
                    CreateToolbarItems(items);

                    // Copy over current toolbar Id
                    msCurrentToolbar = quickAccessToolbarData.Id;
                }
                mbUpdateToolbarLocation = true;
            }
            else
            {
                // Apply current workspace
                string sCurrentWorkspace = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
                if (!string.IsNullOrEmpty(sCurrentWorkspace))
                {
                    ApplyWorkspace(sCurrentWorkspace);
                }
            }

            // If nothing was loaded, fall back to the standard items
            if (ToolbarSource.Items.Count <= 0)
                AddAllStandardItems();
        }

        private void LoadQuickAccessToolbarContent(MenuGroupData menuGroupData, Dictionary<string, WorkspaceQuickAccessToolbar> workspaces,
                                                   Dictionary<string, RibbonItemCollection> quickAccessToolbarItems)
        {
            // Open the right CUI
            Autodesk.AutoCAD.Customization.CustomizationSection custSection;
            try
            {
                custSection = new Autodesk.AutoCAD.Customization.CustomizationSection(menuGroupData.FileName,
                                    menuGroupData.Name, false, true, new string[] { "QuickAccessToolbarRoot.cui", "WorkspaceRoot.cui" },
                                    new string[]{"WSPopRoot", "WSToolbarRoot", "WSESWRoot", "WSRibbonRoot"});
            }
            catch (IOException) //just catch the exception; we'll check for null below
            {
                custSection = null;
            }

            if (custSection == null)
            {
                // customization section could not be opened, abort loading
                return;
            }

            ResolveReferencesData resolveReferencesData = new ResolveReferencesData(custSection.MenuGroupName, custSection.CUIFileName, menuGroupData, false);

            // First cache all the toolbar elements
            foreach (Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbar in custSection.MenuGroup.QuickAccessToolbars)
            {
                // Parse all the items and resolve reference
                RibbonItemCollection rbic = new RibbonItemCollection();

                if (toolbar.RibbonItems.Count > 0)
                {
                    foreach (Autodesk.AutoCAD.Customization.RibbonItem ribbonItem in toolbar.RibbonItems)
                    {
                        // Resolve the current toolbar
                        RibbonItem item = ResolveContent.Resolve(ribbonItem, resolveReferencesData);
                        if (item != null)
                        {
                            // Save id for later ref. Since we do have the menu group ID, save it with
                            // it as the the old .cui menus don't have an id associated with it
                            item.Id = ribbonItem.ElementID;
                        }
                        else
                        {
                            // We may have a shared control
                            // lookup if it's in the list of controls
                            item = RibbonContent.GetNonZeroDocumentQATControl(ribbonItem.Id);
                            if (item != null)
                                item.Id = ribbonItem.Id;
                            
                        }
                        if (item != null)
                        {
                            item.IsVisible = true;
                            rbic.Add(item);
                        }
                    }
                }
                string id = Autodesk.AutoCAD.Customization.RibbonUtil.FormatId(custSection.MenuGroupName, toolbar.ElementID);

                if (!string.IsNullOrEmpty(id) && !quickAccessToolbarItems.ContainsKey(id))
                    quickAccessToolbarItems.Add(id, rbic);
            }
            
            // create the workspace dictionary
            // remember that some of the workspaces may already exist in the workspaces dictionary
            // but they were created using a toolbar from another menu group - didn't have such a toolbar in the current main menu group
            // in this case, don't overwrite, keep the temp menu group workspace
            if (workspaces != null)
            {
                foreach (Autodesk.AutoCAD.Customization.Workspace workspace in custSection.Workspaces)
                {
                    if (!workspaces.ContainsKey(workspace.Name))
                        workspaces.Add(workspace.Name, workspace.WorkspaceQuickAccessToolbar);
                }
            }
        }

        private void ApplyWorkspace(string workspaceName)
        {
            if (string.IsNullOrEmpty(workspaceName))
                return;

            // Check if we have any workspaces
            if (mWorkspaces == null || mWorkspaces.Count <= 0)
                return;

            // Look up current workspace in dictionary
            Autodesk.AutoCAD.Customization.WorkspaceQuickAccessToolbar workspace;
            if (!mWorkspaces.TryGetValue(workspaceName, out workspace))
                return;

            if (workspace == null)
                return;

            // Lookup the items
            RibbonItemCollection items;
            string id = Autodesk.AutoCAD.Customization.RibbonUtil.FormatId(workspace.MenuGroup, workspace.ToolbarId);
            mQuickAccessToolbarItems.TryGetValue(id, out items);
            if (items == null)
                return;

            // Create toolbar items
            CreateToolbarItems(items);

            // Update orientation
            mLocation = GetToolbarOrientation(workspace.Orientation);

            // Save current toolbar id
            msCurrentToolbar = id;
            mbUpdateToolbarLocation = true;
        }

        private void CreateToolbarItems(RibbonItemCollection items)
        {
            if (items == null)
                return;

            //remove eventhandler first to avoid double registration
            AddPropertyChangedHandler(false);

            ClearToolbar();

            // create standard items now
            if (mStandardItems.Count <= 0)
            {
                foreach (RibbonItem item in RibbonContent.NonZeroDocQAT)
                {
                    if (!mStandardItems.Contains(item.Id))
                        mStandardItems.Add(item.Id);
                }
            }

            // Add all specified items 
            List<string> ItemsAdded = new List<string>();
            try
            {
                foreach (RibbonItem item in items)
                {
                    if (mStandardItems.Contains(item.Id))
                        ToolbarSource.AddStandardItem(item);
                    else
                        ToolbarSource.Items.Add(item);
                    if (!ItemsAdded.Contains(item.Id))
                        ItemsAdded.Add(item.Id);
                }
            }
            catch (System.Exception)
            {
                // don't rethrow
            }
            // if we haven't added all of the standard items yet, add them now
            foreach (RibbonItem item in RibbonContent.NonZeroDocQAT)
            {
                if (!ItemsAdded.Contains(item.Id))
                {
                    item.IsVisible = false;
                    ToolbarSource.AddStandardItem(item);
                    ItemsAdded.Add(item.Id);
                }
            }

            // Add property handler last so we don't get any changes while we are populating the items
            AddPropertyChangedHandler(true);
        }

        /// <summary>
        /// This method attaches or removes the changed handler to all standard items.
        /// </summary>
        /// <param name="bAdd">true for add, false for remove handler</param>
        private void AddPropertyChangedHandler(bool bAdd)
        {
            foreach (RibbonItem item in ToolbarSource.Items)
            {
                if (IsDefaultItem(item.Id))
                {
                    if (bAdd)
                        item.PropertyChanged += new PropertyChangedEventHandler(StandardItem_PropertyChanged);
                    else
                        item.PropertyChanged -= new PropertyChangedEventHandler(StandardItem_PropertyChanged);
                }
            }
        }

        private MenuGroupData GetMenuGroupData(string menuGroup)
        {
            if (string.IsNullOrEmpty(menuGroup))
                return null;

            List<MenuGroupData> list = RibbonData.GetMenuGroups();
            if (list == null || list.Count <= 0)
                return null;

            MenuGroupData menuGroupData = null;
            foreach (MenuGroupData data in list)
            {
                if (string.Compare(data.Name, menuGroup, true) == 0)
                {
                    menuGroupData = data;
                    break;
                }

                foreach (MenuGroupData partialData in data.PartialMenus)
                {
                    if (string.Compare(partialData.Name, menuGroup, true) == 0)
                    {
                        menuGroupData = partialData;
                        break;
                    }
                }

                if (menuGroupData != null)
                    break;
            }

            return menuGroupData;
        }

        private bool CreateToolbarDefinition(Autodesk.AutoCAD.Customization.CustomizationSection custSection,
                                             string prefix, out string toolbarId)
        {
            toolbarId = null;
            if (custSection == null)
                return false;

            // The name becomes the prefix + " Quick Access Toolbar"
            StringBuilder sb = new StringBuilder(prefix);
            if (sb.Length > 0)
                sb.Append(" ");
            sb.Append(Autodesk.AutoCAD.Windows.ResxResource.GetString("QuickAccessToolbar"));
            string name = sb.ToString();

            Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbarDef = new Autodesk.AutoCAD.Customization.QuickAccessToolbar(custSection.MenuGroup);

            // Save the Name
            toolbarDef.Name = name;
            
            // Save all the visible elements
            foreach (RibbonItem ribbonItem in ToolbarSource.Items)
            {
                // Save all visible elements
                if (ribbonItem.IsVisible)
                {
                    Autodesk.AutoCAD.Customization.RibbonItem ri = Autodesk.AutoCAD.Ribbon.RibbonUtil.CreateRibbonElement(custSection, toolbarDef, ribbonItem);
                    if (ri != null)
                        toolbarDef.RibbonItems.Add(ri);
                }
            }

            // Generate new UIDs for all elements of the toolbar
            Autodesk.AutoCAD.Customization.RibbonUtil.IssueUIDFromCustomizationSection(custSection, toolbarDef, "ID_QAT_");

            // return back the min id for the toolbar
            toolbarId = toolbarDef.ElementID;

            // Add the child to the parent
            custSection.MenuGroup.QuickAccessToolbars.Add(toolbarDef);

            custSection.MenuGroup.SetModifiedItems(Autodesk.AutoCAD.Customization.MenuGroup.ItemsCollection.QuickAccessToolbars);
            return true;
        }

        private bool SaveToolbarDefinition(Autodesk.AutoCAD.Customization.CustomizationSection custSection,
                                           string toolbarId)
        {
            if (custSection == null)
                return false;

            Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbarElement = null;
            foreach (Autodesk.AutoCAD.Customization.QuickAccessToolbar data in custSection.MenuGroup.QuickAccessToolbars)
            {
                if (string.Compare(data.ElementID, toolbarId, true) == 0)
                {
                    toolbarElement = data;
                    break;
                }
            }

            if (toolbarElement == null)
                return false;

            Collection<Autodesk.AutoCAD.Customization.RibbonItem> items = GetVisibleElements(toolbarElement);
            if (items == null)
                return false;

            toolbarElement.RibbonItems.Clear();
            foreach (Autodesk.AutoCAD.Customization.RibbonItem ri in items)
            {
                ri.Parent = toolbarElement;
                toolbarElement.RibbonItems.Add(ri);
            }

            custSection.MenuGroup.SetModifiedItems(Autodesk.AutoCAD.Customization.MenuGroup.ItemsCollection.QuickAccessToolbars);
            return true;
        }

        private QuickAccessToolbarData LoadQuickAccessToolbarData()
        {
            string currentWorkspace = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
            string xmlData = ProfileManager.LoadData("QuickAccessToolbar", currentWorkspace, true);

            // Return the save toolbar data
            if (string.IsNullOrEmpty(xmlData))
                return null;

            return QuickAccessToolbarUtil.ReadQuickAccessToolbarItems(xmlData);
        }

        private void SaveQuickAccessToolbarData()
        {
            Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbarElement = GetToolbarElement(msCurrentToolbar);
            if (toolbarElement == null)
                return;

            // Package up the current toolbar items
            QuickAccessToolbarData quickAccessToolbarData = new QuickAccessToolbarData();

            // Save the current toolbars Id
            quickAccessToolbarData.Id = msCurrentToolbar;

            // Save the current toolbars orientation
            quickAccessToolbarData.Orientation = GetToolbarOrientation(ComponentManager.QuickAccessToolBarLocation);

            // Convert to xml format
            msXmlData = QuickAccessToolbarUtil.WriteQuickAccessToolbarItems(quickAccessToolbarData);
        }

        private void SaveDataToProfile()
        {
            if (!string.IsNullOrEmpty(msXmlData))
            {
                // Save first
                string currentWorkspace = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
                ProfileManager.SaveData(msXmlData, "QuickAccessToolbar", currentWorkspace, true);
            }
        }

        private Collection<Autodesk.AutoCAD.Customization.RibbonItem> GetVisibleElements(
            Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbarElement)
        {
            if (toolbarElement == null)
                return null;

            Dictionary<string, Autodesk.AutoCAD.Customization.RibbonItem> dictStandardItems =
                new Dictionary<string, Autodesk.AutoCAD.Customization.RibbonItem>();
            foreach (Autodesk.AutoCAD.Customization.RibbonItem item in toolbarElement.RibbonItems)
            {
                // Items without an element id are keyed by their id
                if (!string.IsNullOrEmpty(item.ElementID))
                    dictStandardItems.Add(item.ElementID, item);
                else
                    dictStandardItems.Add(item.Id, item);
            }

            Collection<Autodesk.AutoCAD.Customization.RibbonItem> itemsToBeAdded = new Collection<Autodesk.AutoCAD.Customization.RibbonItem>();

            Autodesk.AutoCAD.Customization.RibbonItem ri;
            Autodesk.AutoCAD.Customization.QuickAccessToolbarStandardItem item2;
            foreach (RibbonItem item in ToolbarSource.Items)
            {
                // Save all visible elements
                if (item.IsVisible)
                {
                    // If we already have the items, then simply add them
                    if (dictStandardItems.TryGetValue(item.Id, out ri))
                    {
                        itemsToBeAdded.Add(ri);
                    }
                    else
                    {
                        // This is a new item, create an instance for it
                        item2 = new Autodesk.AutoCAD.Customization.QuickAccessToolbarStandardItem(toolbarElement);
                        item2.Id = item.Id;
                        itemsToBeAdded.Add(item2);
                    }
                }
            }

            return itemsToBeAdded;
        }

        private Autodesk.AutoCAD.Customization.QuickAccessToolbar GetToolbarElement(string sId)
        {
            if (string.IsNullOrEmpty(sId))
                return null;

            string id;
            string menuGroup;
            Autodesk.AutoCAD.Customization.RibbonUtil.SplitId(sId, out id, out menuGroup);

            MenuGroupData data = GetMenuGroupData(id);
            if (data == null)
                return null;

            Autodesk.AutoCAD.Customization.CustomizationSection custSection = null;
            try
            {
                // Open the generated CUI file for editing and modification
                custSection = new Autodesk.AutoCAD.Customization.CustomizationSection(data.FileName,
                                    data.Name, false, false, new string[1] { "QuickAccessToolbarRoot.cui" });
            }
            catch (IOException) //catch and ignore; we check for null below
            {
                custSection = null;
            }

            if (custSection == null)
                return null;

            // Find Element to be saved
            Autodesk.AutoCAD.Customization.QuickAccessToolbar customizationToolbarElement = null;
            foreach (Autodesk.AutoCAD.Customization.QuickAccessToolbar ctd in custSection.MenuGroup.QuickAccessToolbars)
            {
                if (string.Compare(ctd.ElementID, menuGroup, true) == 0)
                {
                    customizationToolbarElement = ctd;
                    break;
                }
            }

            return customizationToolbarElement;
        }

        private void CreateQuickAccessToolbarElement(RibbonItem newItem, RibbonItem oldItem,
            int newIndex, int oldIndex, NotifyCollectionChangedAction action)
        {
            // first check if we have a workspace 
            string currentWorkspace = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("WSCURRENT");
            if (string.IsNullOrEmpty(currentWorkspace))
                return;

            // Get menugroups
            List<MenuGroupData> list = RibbonData.GetMenuGroups();
            if (list == null || list.Count <= 0)
                return;

            // Look for temporary menugroup
            MenuGroupData menuGroupData = null;
            foreach (MenuGroupData data in list)
            {
                if (data.MenuGroupType == MenuGroupTypeEnum.Temporary)
                {
                    menuGroupData = data;
                    break;
                }
            }
            if (menuGroupData == null)
                return;

            // Open the generated CUI file for editing and modification
            Autodesk.AutoCAD.Customization.CustomizationSection custSection = 
                new Autodesk.AutoCAD.Customization.CustomizationSection(menuGroupData.FileName, 
                menuGroupData.Name, false, false, new string[] { "QuickAccessToolbarRoot.cui", "WorkspaceRoot.cui" });
            if (custSection == null)
                return;
            
            // look up the workspace
            Autodesk.AutoCAD.Customization.Workspace workspace = null;
            if (!custSection.ReadOnly)
            {
                foreach (Autodesk.AutoCAD.Customization.Workspace ws in custSection.Workspaces)
                {
                    if (string.Compare(ws.Name, currentWorkspace, true) == 0)
                    {
                        workspace = ws;
                        break;
                    }
                }
            }
            
            // either this cui file is readonly (can't be overwritten) or it does not contain the QuickAccessTool bar data or QAT workspace data
            // in such cases, we will not create the QAT data for the current workspace - which is the case of partial/extension cuix - but we will show a message box telling the user to do so
            if (custSection.ReadOnly || (menuGroupData.MenuGroupType == MenuGroupTypeEnum.Enterprise) || (workspace == null))
            {
                // check - if its one of the items which get pushed around a lot likw all the palettes - don't show any message
                if ((oldItem != null && IsDefaultItem(oldItem.Id)) || (newItem != null && IsDefaultItem(newItem.Id)))
                {
                    return;
                }
                
                DisplayTaskDialogs(newItem, oldItem, action);
                return;
            }

            // In this case, we let the user customize and save things into the temporary .CUI, just for this session.
            // We move on with creating a quickAccessToolbarDefinition for the current workspace.
            // Save toolbar items
            string toolbarId;
            if (!CreateToolbarDefinition(custSection, currentWorkspace, out toolbarId))
                return;

            custSection.MenuGroup.SetModifiedItems(Autodesk.AutoCAD.Customization.MenuGroup.ItemsCollection.QuickAccessToolbars);
            
            // update the workspace
            SaveWorkspaceQuickAccessToolbar(workspace, custSection.MenuGroupName, toolbarId);
            
            // Save the new toolbar items into the access toolbar section
            custSection.Save();
        }

        private Autodesk.AutoCAD.Customization.WorkspaceQuickAccessToolbar SaveWorkspaceQuickAccessToolbar(Autodesk.AutoCAD.Customization.Workspace ws, string menuGroupName, string toolbarId)
        {
            // update the worspace quickaccesstoolbar
            Autodesk.AutoCAD.Customization.WorkspaceQuickAccessToolbar wsToolBar = new Autodesk.AutoCAD.Customization.WorkspaceQuickAccessToolbar(ws, toolbarId);
            wsToolBar.MenuGroup = menuGroupName;
            wsToolBar.Orientation = (ToolbarSource.IsBelowRibbonCommandVisible ? QuickAccessToolbarOrientation.Vertical : QuickAccessToolbarOrientation.Horizontal);

            // Update Workspace entry
            ws.WorkspaceQuickAccessToolbar = wsToolBar;

            // update the dictionary
            if (mWorkspaces.ContainsKey(ws.Name))
                mWorkspaces.Remove(ws.Name);
            mWorkspaces.Add(ws.Name, wsToolBar);
            
            //update the current menugroup
            msCurrentToolbar = Autodesk.AutoCAD.Customization.RibbonUtil.FormatId(menuGroupName, toolbarId);
            return wsToolBar;
        }

        private void SaveCurrentQuickAccessToolbarItems(RibbonItem newItem, RibbonItem oldItem,
            int newIndex, int oldIndex, NotifyCollectionChangedAction action)
        {
            // Check if we haven't saved any toolbar data yet
            if (string.IsNullOrEmpty(msCurrentToolbar))
            {
                // there is no toolbar data; create one on the fly and add this item. 
                CreateQuickAccessToolbarElement(newItem, oldItem, newIndex, oldIndex, action);
                return;
            }

            // Get MenuGroup name
            string menuGroup, id;
            Autodesk.AutoCAD.Customization.RibbonUtil.SplitId(msCurrentToolbar, out menuGroup, out id);

            MenuGroupData data = GetMenuGroupData(menuGroup);
            if (data == null)
                return;

            Autodesk.AutoCAD.Customization.CustomizationSection custSection = null;

            // Open the generated CUI file for editing and modification
            GCHandle customizationSectionHandle = new GCHandle();
            if (Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode())
            {
                customizationSectionHandle = CuiEventManager.Instance().GetCustomizationSectionHandle(data.Name);
                if (GCHandle.ToIntPtr(customizationSectionHandle) == IntPtr.Zero)
                    return;
                custSection = (Autodesk.AutoCAD.Customization.CustomizationSection)customizationSectionHandle.Target;
                if (custSection == null)
                {
                    CuiEventManager.Instance().FreeCustomizationSectionHandle(customizationSectionHandle);
                    return;
                }
            }
            else
            {
                custSection = new Autodesk.AutoCAD.Customization.CustomizationSection(data.FileName,
                                    data.Name);
            }

            if (custSection.ReadOnly || data.MenuGroupType == MenuGroupTypeEnum.Enterprise)
            {
                if (Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode())
                    CuiEventManager.Instance().FreeCustomizationSectionHandle(customizationSectionHandle);
                // The customization can't be saved; tell the user
                DisplayTaskDialogs(newItem, oldItem, action);
                return;
            }

            // Now we have what we need let's find the toolbar object now
            Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbarElement = null;
            foreach (Autodesk.AutoCAD.Customization.QuickAccessToolbar data2 in custSection.MenuGroup.QuickAccessToolbars)
            {
                if (string.Compare(data2.ElementID, id, true) == 0)
                {
                    toolbarElement = data2;
                    break;
                }
            }

            if (toolbarElement == null)
            {
                if (Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode())
                    CuiEventManager.Instance().FreeCustomizationSectionHandle(customizationSectionHandle);
                return;
            }

            // Save the toolbar item to the right element
            SaveQuickAccessToolbarElement(custSection, toolbarElement, newItem, oldItem, newIndex, oldIndex, action);

            // Save the changes unless the section is held by the customize editor
            if (custSection.MenuGroup.IsModified(Autodesk.AutoCAD.Customization.MenuGroup.ItemsCollection.QuickAccessToolbars) && !Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode())
                custSection.Save();
            else if (Autodesk.AutoCAD.Internal.Utils.IsInCustomizeMode())
                CuiEventManager.Instance().FreeCustomizationSectionHandle(customizationSectionHandle);

            // Save it all locally too
            mItems.Clear();
            RibbonItemCollection items = null;
            mQuickAccessToolbarItems.TryGetValue(msCurrentToolbar, out items);
            if (items != null)
                items.Clear();

            for (int i = 0; i < ToolbarSource.Items.Count; i++)
            {
                RibbonItem item = ToolbarSource.Items[i];
                if (item.IsVisible)
                {
                    mItems.Add(item);
                    if (items != null)
                        items.Add(item);
                }
            }
        }

        private Autodesk.AutoCAD.Customization.RibbonItem SaveQuickAccessToolbarElement(
            Autodesk.AutoCAD.Customization.CustomizationSection custSection, 
            Autodesk.AutoCAD.Customization.QuickAccessToolbar toolbarElement, 
            RibbonItem newItem, RibbonItem oldItem, int newIndex, int oldIndex, NotifyCollectionChangedAction action)
        {
            Autodesk.AutoCAD.Customization.RibbonItem ri = null;

            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Move:
                    if (newItem == null)
                        return null;

                    // Create the new item
                    ri = Autodesk.AutoCAD.Ribbon.RibbonUtil.CreateRibbonElement(custSection, toolbarElement, newItem);
                    if (ri == null)
                        return null;

                    // And insert it into the right place
                    if (newIndex >= 0 && newIndex < toolbarElement.RibbonItems.Count)
                        toolbarElement.RibbonItems.Insert(newIndex, ri);
                    else
                        toolbarElement.RibbonItems.Add(ri);

                    break;
                case NotifyCollectionChangedAction.Remove:
                    Collection<Autodesk.AutoCAD.Customization.RibbonItem> items = GetVisibleElements(toolbarElement);
                    if (items == null)
                        return null;

                    if (oldItem == null)
                        return null;

                    // Lookup the old item in the toolbar definition.
                    string id = oldItem.Id;

                    // Standard items already exist as RibbonItems - lookup based on Id
                    bool isStandard = false;
                    if (mStandardItems.Contains(id))
                        isStandard = true;
                    foreach (Autodesk.AutoCAD.Customization.RibbonItem data in toolbarElement.RibbonItems)
                    {
                        if (isStandard && data.Id == id)
                        {
                            ri = data;
                            break;
                        }

                        // Otherwise Ribbon items must have previously been saved
                        // lookup by Element id
                        if (data.ElementID == id)
                        {
                            ri = data;
                            break;
                        }
                    }

                    if (ri == null)
                        return null;

                    // Remove the item from the collection
                    toolbarElement.RibbonItems.Remove(ri);
                    break;
            }

            // Save that guy
            custSection.MenuGroup.SetModifiedItems(Autodesk.AutoCAD.Customization.MenuGroup.ItemsCollection.QuickAccessToolbars);

            return ri;
        }


        private void DisplayTaskDialogs(RibbonItem newItem, RibbonItem oldItem, NotifyCollectionChangedAction action)
        {
            // Give feedback on what the user has done
            switch (action)
            {
                case NotifyCollectionChangedAction.Add:
                case NotifyCollectionChangedAction.Move:
                    if (newItem is RibbonSeparator)
                    {
                        Autodesk.Windows.TaskDialog dialog = Autodesk.Windows.TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "Ribbon.UnableToAddSeparatorIntoQAT", null);
                        dialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                    }
                    else
                    {
                        Autodesk.Windows.TaskDialog dialog = Autodesk.Windows.TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "Ribbon.UnableToAddControlIntoQAT", null);
                        dialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                    }
                    break;
                case NotifyCollectionChangedAction.Remove:
                    {
                        Autodesk.Windows.TaskDialog dialog = Autodesk.Windows.TaskDialog.CreateFromFile(AcadTaskDialogs.Source(), "Ribbon.UnableToRemoveFromQAT", null);
                        dialog.Show(Autodesk.AutoCAD.ApplicationServices.Core.Application.MainWindow.Handle);
                    }
                    break;
            }
        }

        private void StandardItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (mbIgnoreChange)
                return;

            // If we are visible now, then add this into the item list
            RibbonItem item = sender as RibbonItem;
            if (item == null)
                return;

            if (!item.IsVisible && e.PropertyName == "IsVisible")
            {
                // Just delete it
                SaveCurrentQuickAccessToolbarItems(null, item, 0, 0, NotifyCollectionChangedAction.Remove);
            }
        }

        void QuickAccessToolbarService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ToolbarSource.IsEnabled = (short)Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["TEXTEDITOR"].Value == 1 ? false : true;
        }

        private void DocumentManager_DocumentToBeDestroyed(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count == 1 && mbRestoreDocState)
            {
                SaveQuickAccessToolbarData();

                // Restore to zero toolbar
                RestoreZeroDocItems();
                mbRestoreDocState = false;
            }
        }

        private void DocumentManager_DocumentActivated(object sender, Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventArgs e)
        {
            if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count == 1 && !mbRestoreDocState)
            {
                RestoreItems();
                mbRestoreDocState = true;
            }
        }

        private void CuiEventManager_CUILoaded(object sender, CuiLoadEventArgs e)
        {
            IgnoreChange = true;
            DieselEnabledCommandButtons.Reset();
            LoadContent();
            ApplyWorkspace(e.CurrentWorkspaceName);
            IgnoreChange = false;
        }

        private void AddAllStandardItems()
        {
            RibbonItemCollection rbc = new RibbonItemCollection();
            RibbonItem clonedItem;
            foreach (RibbonItem item in RibbonContent.NonZeroDocQAT)
            {
                clonedItem = item.Clone();
                if (clonedItem != null)
                {
                    clonedItem.UID = item.UID;
                    clonedItem.IsVisible = false;
                    rbc.Add(clonedItem);
                }
            }

            CreateToolbarItems(rbc);
        }

        private void CuiEventManager_WorkspaceRestore(object sender, WorkspaceEventArgs e)
        {
            IgnoreChange = true;
            AddPropertyChangedHandler(false);

            ClearToolbar();

            // Clear current menu
            msCurrentToolbar = "";

            // Apply workspace
            ApplyWorkspace(e.Name);

            // If nothing is loaded in, live with current toolbar
            if (ToolbarSource.Items.Count <= 0)
                AddAllStandardItems();

            IgnoreChange = false;
        }

        void CuiEventManager_WorkspaceRibbonSave(object sender, WorkspaceEventArgs e)
        {
            if (e.Workspace == null)
                return;

            // We need to only save if there is a current document
            // If acad doesn't have any docs open we don't save data
            if (Autodesk.AutoCAD.ApplicationServices.Application.DocumentManager.Count <= 1 && !mbRestoreDocState)
                return;

            // We need the toolbar id and menugroup name to save the workspace into
            string toolbarId = null;
            string menuGroup = null;

            // If toolbar exists just save it
            if (!string.IsNullOrEmpty(msCurrentToolbar))
            {
                string id;
                string menugroup;
                Autodesk.AutoCAD.Customization.RibbonUtil.SplitId(msCurrentToolbar, out id, out menugroup);
            
                MenuGroupData data2 = GetMenuGroupData(id);
                if (data2 == null)
                    return;
                Autodesk.AutoCAD.Customization.CustomizationSection custSection = null;
                try
                {
                    // Open the generated CUI file for editing and modification
                    custSection = new Autodesk.AutoCAD.Customization.CustomizationSection(data2.FileName,
                        data2.Name, false, false, new string[1] { "QuickAccessToolbarRoot.cui" });
                }
                catch (IOException) //catch and ignore; we check for null below
                {
                    custSection = null;
                }

                if (custSection == null)
                    return;

                if (custSection.ReadOnly || data2.MenuGroupType == MenuGroupTypeEnum.Enterprise)
                {
                    return;
                }

                if (!SaveToolbarDefinition(custSection, menugroup))
                    return;

                // Save in a variable for later
                toolbarId = menugroup;
                menuGroup = custSection.MenuGroupName;

                // Save cui
                custSection.Save();
            }

            // generate a new toolbar definition in the new Workspace 
            // Get new toolbar
            else
            {
                string newToolbarId;
                CreateToolbarDefinition(e.CustomizationSection, e.Name, out newToolbarId);
                if (string.IsNullOrEmpty(newToolbarId))
                    return;

                toolbarId = newToolbarId;
                menuGroup = e.CustomizationSection.MenuGroupName;
            }

            if (string.IsNullOrEmpty(toolbarId))
                return;

            // Associate a toolbar to the new Workspace
            Autodesk.AutoCAD.Customization.WorkspaceQuickAccessToolbar wsQuickAccessToolbar = 
                SaveWorkspaceQuickAccessToolbar(e.Workspace, menuGroup, toolbarId);
            
            wsQuickAccessToolbar.Orientation = GetToolbarOrientation(ComponentManager.QuickAccessToolBarLocation);
        }

        private void AcadApplication_Idle(object sender, EventArgs e)
        {
            if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet != null)
            {
                if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.Visible)
                {
                    if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.DockState == Autodesk.Internal.Windows.RibbonDock.None)
                    {
                        if (mLocation != ComponentManager.QuickAccessToolBarLocation && mbUpdateToolbarLocation)
                        {
                            ComponentManager.QuickAccessToolBarLocation = mLocation;
                            mLocation = ComponentManager.QuickAccessToolBarLocation;
                        }
                    }
                    else if (ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.Bottom)
                    {
                        ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.Top;
                    }

                    if (mbUpdateToolbarLocation)
                    {
                        mbUpdateToolbarLocation = false;
                        return;
                    }
                }
                else if (ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.Bottom)
                {
                    ComponentManager.QuickAccessToolBarLocation = QuickAccessToolBarLocation.Top;
                }
            }
        }

        private void UserConfigurationManager_CurrentProfileChanging(object sender, ProfileEventArgs e)
        {
            SaveQuickAccessToolbarData();
            SaveDataToProfile();
        }

        private void UserConfigurationManager_CurrentProfileSaving(object sender, ProfileEventArgs e)
        {
            SaveQuickAccessToolbarData();
            SaveDataToProfile();
        }

        private void AcadApplication_BeginQuit(object sender, EventArgs e)
        {
            SaveDataToProfile();
        }

        private void QuickAccessToolbar_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (IgnoreChange)
                return;

            // Find changed item
            RibbonItem addedItem = null;
            RibbonItem oldItem = null;
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                addedItem = e.NewItems[0] as RibbonItem;
            }

            if (e.OldItems != null && e.OldItems.Count > 0)
            {
                oldItem = e.OldItems[0] as RibbonItem;
            }

            SaveCurrentQuickAccessToolbarItems(addedItem, oldItem, e.NewStartingIndex, e.OldStartingIndex, e.Action);
        }

        private delegate void postRevertCollectionChangeDelegate(RibbonItem newItem, RibbonItem oldItem,
            int newIndex, int oldIndex, NotifyCollectionChangedAction action);

        private void RibbonServices_RibbonPaletteSetCreated(object sender, EventArgs e)
        {
            Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.StateChanged += new PaletteSetStateEventHandler(RibbonPaletteSet_StateChanged);
        }

        private void RibbonPaletteSet_StateChanged(object sender, PaletteSetStateEventArgs e)
        {
            if (e.NewState == StateEventIndex.Show)
            {
                mLocation = ComponentManager.QuickAccessToolBarLocation;
            }
            else if (e.NewState == StateEventIndex.Hide)
            {
                mbUpdateToolbarLocation = true;
            }
            else
            {
                return;
            }
        }

        private QuickAccessToolBarLocation GetToolbarOrientation(QuickAccessToolbarOrientation orientation)
        {
            return (orientation == QuickAccessToolbarOrientation.Horizontal ? QuickAccessToolBarLocation.Top : QuickAccessToolBarLocation.Bottom);
        }

        private QuickAccessToolbarOrientation GetToolbarOrientation(QuickAccessToolBarLocation location)
        {
            return (location == QuickAccessToolBarLocation.Top ? QuickAccessToolbarOrientation.Horizontal : QuickAccessToolbarOrientation.Vertical);
        }

    #endregion
    }
}
