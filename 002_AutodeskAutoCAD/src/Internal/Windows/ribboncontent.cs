using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Ribbon;
using System.Collections;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using RibbonItem = Autodesk.Windows.RibbonItem;
using RibbonPanelSource = Autodesk.AutoCAD.Customization.RibbonPanelSource;
using RibbonUtil = Autodesk.AutoCAD.Ribbon.RibbonUtil;

namespace Autodesk.AutoCAD.Internal.Windows
{
	/// <summary>
	/// Manages ribbon customization content.
	/// </summary>
	public class RibbonContent
	{
		const String ResourceRibbonControls = "RibbonControls";

		private Dictionary<String, Autodesk.AutoCAD.Customization.RibbonTabSource> mTabElements;
		private Dictionary<String, Autodesk.AutoCAD.Customization.RibbonPanelSource> mPanelElements;
		private MenuGroupTypeEnum mType;
		private string msMenuGroupName;
		private string msFileName;
		private MenuGroupData mMenuGroupData;

		/// <summary>
		/// ribbon content of "AppFrame" contain IDs of ribbon controls.
		/// </summary>
		private static ResourceDictionary mRibbonControls = null;

		/// <summary>
		/// resource dictionary located in "AppFrame"
		/// </summary>
		private static ResourceDictionary mAppFrameResources = null;

		/// <summary>
		/// Evaluator that controls contextual tab activation on ribbon.
		/// </summary>
		static ITabEvaluator mContextualTabEvaluator = null;

		/// <summary>
		/// dictionary saving IDs and uris.
		/// </summary>
		private static Dictionary<String, String> mUnreadControlResourceFiles = null;

		static RibbonContent()
		{
			// Hook the tool tip event handler
			ComponentManager.ToolTipOpened += ResolveContent.ComponentManager_ToolTipOpened;

			// Hook the ComponentManager ItemInitialized event handler
			ComponentManager.ItemInitialized += ResolveContent.ComponentManager_ItemInitialized;
		}

		public static ITabEvaluator ContextualTabEvaluator
		{
			get
			{
				if (mContextualTabEvaluator == null)
				{
					try
					{
						mContextualTabEvaluator = TabEvaluatorFactory.Load();
					}
					catch (System.Exception ex)
					{
						// we want to report these to the console
						var doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
						if (doc != null)
						{
							doc.Editor.WriteMessage(ex.ToString());
						}
					}
				}
				return mContextualTabEvaluator;
			}
		}

		#region Operation with AppFrameResources

		/// <summary>
		/// Check whether sysvar or command are enabled
		/// </summary>
		/// <param name="cmd">command or sysvar</param>
		/// <returns>true if it is enabled; otherwise return false</returns>
		private static bool IsCommandEnabled(string cmd)
		{
			if (string.IsNullOrEmpty(cmd))
			{
				return true;
			}
			string command = cmd.ToUpper();
			return Autodesk.AutoCAD.Internal.SubSetting.IsCommandEnabled(command) || Autodesk.AutoCAD.Internal.SubSetting.IsSysVarEnabled(command);
		}

		/// <summary>
		/// Collapse consecutive Seperators as well as start or end Seperator of collection.
		/// </summary>
		/// <param name="col">collection.</param>
		private static void CollapseSeparators(IList col)
		{
			for (int i = col.Count - 1; i >= 0; --i)
			{
				if (col[i] is Autodesk.Windows.RibbonSeparator)
				{
					if (i == 0 || i == col.Count - 1 || col[i - 1] is Autodesk.Windows.RibbonSeparator)
					{
						col.RemoveAt(i);
					}
				}
			}
		}

		/// <summary>
		/// Subset RibbonItem. 
		/// If Tag is not null, tag is the command which should be enabled first 
		///      if command is DWGCONVERT, we should also check SAVE 
		/// Then check subset recursively.
		/// </summary>
		/// <param name="item">RibbonItem</param>
		/// <returns>return false if item should be deleted.</returns>
		private static bool Subset(RibbonItem item)
		{
			// save tag
			if (item.Tag != null)
			{
				string cmd = (string)item.Tag;
				if (!IsCommandEnabled(cmd))
				{
					return false;
				}
				// clear tag after subset.
				item.Tag = null;

				string id = item.Id;
				// Special for DWGCONVERT
				if (cmd == "DWGCONVERT")
				{
					if (IsCommandEnabled("SAVE"))
					{
						if (id == "AcDWGConvert_Viewer" || id == "AcQATDWGConvert")
						{
							return false;
						}
					}
					else
					{
						if (id == "AcSaveAs_DWGConvert")
						{
							return false;
						}
					}
				}
			}
			Autodesk.Windows.RibbonMenuItem menuItem = item as Autodesk.Windows.RibbonMenuItem;
			if (menuItem != null)
			{
				bool hadItems = menuItem.HasItems;
				SubsetCollection(menuItem.Items);
				if (hadItems && !menuItem.HasItems)
				{
					return false;
				}
			}
			else
			{
				RibbonGallery galleryItem = item as RibbonGallery;
				if (galleryItem != null)
				{
					SubsetCollection(galleryItem.MenuItems);
				}
				else
				{
					RibbonCombo comboitem = item as RibbonCombo;
					if (comboitem != null)
					{
						SubsetCollection(comboitem.MenuItems);
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Subset a collection.
		/// </summary>
		/// <param name="col">collection to subset.</param>
		private static void SubsetCollection(IList col)
		{
			if (col == null)
			{
				return;
			}
			for (int i = col.Count - 1; i >= 0; --i)
			{
				if (!Subset((RibbonItem)col[i]))
				{
					col.RemoveAt(i);
				}
			}
			CollapseSeparators(col);
		}

		internal static Collection<RibbonItem> ZeroDocQAT
		{
			get
			{
				Collection<RibbonItem> documentQAT =
					(Collection<RibbonItem>)AppFrameResources["ZeroDocQAT"];
				SubsetCollection(documentQAT);
				return documentQAT;
			}
		}

		public static Collection<RibbonItem> NonZeroDocQAT
		{
			get
			{
				Collection<RibbonItem> nonzeroDocQAT =
					(Collection<RibbonItem>)AppFrameResources["NonZeroDocQAT"];
				SubsetCollection(nonzeroDocQAT);
				if (nonzeroDocQAT != null)
				{
					foreach (RibbonItem item in nonzeroDocQAT)
					{
						item.UID = item.Id;
					}
				}
				return nonzeroDocQAT;
			}
		}

		internal static MenuContent ZeroDocAppMenu
		{
			get
			{
				MenuContent zeroDocApMenu = (MenuContent)AppFrameResources["ZeroDocAppMenu"];
				SubsetCollection(zeroDocApMenu.Items);
				return zeroDocApMenu;
			}
		}

		internal static MenuContent NonZeroDocAppMenu
		{
			get
			{
				MenuContent nonzeroDocAppMenu =
					(MenuContent)AppFrameResources["NonZeroDocAppMenu"];
				SubsetCollection(nonzeroDocAppMenu.Items);
				return nonzeroDocAppMenu;
			}
		}

		internal static RibbonItemCollection ZeroDocHelpButton
		{
			get
			{
				RibbonItemCollection zeroDocHelpButton =
					(RibbonItemCollection)AppFrameResources["ZeroDocHelpButton"];
				SubsetCollection(zeroDocHelpButton);
				return zeroDocHelpButton;
			}
		}

		internal static RibbonItemCollection NonZeroDocHelpButton
		{
			get
			{
				RibbonItemCollection HelpButton;
				if (Autodesk.AutoCAD.ApplicationServices.Application.IsConnectEnabled())
				{
					HelpButton = (RibbonItemCollection)AppFrameResources["NonZeroDocConnectHelpButton"];
				}
				else
				{
					HelpButton = (RibbonItemCollection)AppFrameResources["NonZeroDocHelpButton"];
				}
				SubsetCollection(HelpButton);
				return HelpButton;
			}
		}

		internal static RibbonItemCollection StayConnectedButtonItems
		{
			get
			{
				RibbonItemCollection HelpButton =
					(RibbonItemCollection)AppFrameResources["StayConnectedButtonItems"];
				SubsetCollection(HelpButton);
				return HelpButton;
			}
		}

		internal static  ResourceDictionary AppFrameResources
		{
			get
			{
				if (mAppFrameResources == null)
				{
					string uri = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("APPFRAMERESOURCES");
					mAppFrameResources = new ResourceDictionary();
					mAppFrameResources.Source = new Uri(uri);
				}
				return mAppFrameResources;

			}
		}
		#endregion

		#region Operations with RibbonControl

		private static Dictionary<String, String> UnreadControlResourceFiles
		{
			get
			{
				if (mUnreadControlResourceFiles == null)
				{
					mUnreadControlResourceFiles = new Dictionary<string, string>();
					try
					{
						using (RegistryKey key = Registry.LocalMachine.OpenSubKey(HostApplicationServices.Current.MachineRegistryProductRootKey + "\\" + ResourceRibbonControls))
						{
							if (key != null)
							{
								String[] ids = key.GetValueNames();
								foreach (String id in ids)
								{
									String resourfile = (string)key.GetValue(id);
									mUnreadControlResourceFiles.Add(id, resourfile);
								}
								LoadControlResource("");
							}
						}
					}
					catch
					{
						// Unable to get control source. There is no any ribbon control
					}
				}
				return mUnreadControlResourceFiles;
			}
		}

		private static void LoadControlResource(String name)
		{
			try
			{
				String resourfile = mUnreadControlResourceFiles[name];
				mUnreadControlResourceFiles.Remove(name);
				ResourceDictionary rd = new ResourceDictionary();
				rd.Source = new Uri(resourfile);
				if (mRibbonControls == null)
				{
					mRibbonControls = new ResourceDictionary();
				}
				mRibbonControls.MergedDictionaries.Add(rd);
				if (string.IsNullOrEmpty(name) && Autodesk.AutoCAD.Windows.Module.mRibbonResourceDictionary == null)
				{
					Autodesk.AutoCAD.Windows.Module.mRibbonResourceDictionary = rd;
				}
			}
			catch
			{
				//Unable to load specified resource file.
			}
		}

		private static bool IsListable(RibbonItem item)
		{
			// Need to have a Name to be directly listable
			if (string.IsNullOrEmpty(item.Name))
				return false;

			// Menu items are not directly listable
			if (item is Autodesk.Windows.RibbonMenuItem)
				return false;

			return true;
		}

		private static void GetAllRibbonControlsWorker(ICollection<ResourceDictionary> dicts, List<RibbonItem> supportedControls,
			List<Uri> visited)
		{
			RibbonItem item;

			foreach (ResourceDictionary rd in dicts)
			{
				if (!visited.Contains(rd.Source))
				{
					visited.Add(rd.Source);

					foreach (String key in rd.Keys)
					{
						if (TryGetRibbonControl(key, false, out item) && IsListable(item))
						{
							supportedControls.Add(item);
						}
					}

					GetAllRibbonControlsWorker(rd.MergedDictionaries, supportedControls, visited);
				}
			}
		}

		public static IEnumerable<RibbonItem> GetAllRibbonControls()
		{
			String[] empty = new String[UnreadControlResourceFiles.Keys.Count];
			UnreadControlResourceFiles.Keys.CopyTo(empty, 0);
			for (int i = 0; i < empty.Length; i++)
			{
				LoadControlResource(empty[i]);
			}

			List<RibbonItem> supportedButtonIds = new List<RibbonItem>();
			List<Uri> visited = new List<Uri>();

			if (mRibbonControls != null)
			{
				GetAllRibbonControlsWorker(mRibbonControls.MergedDictionaries,
					supportedButtonIds, visited);
			}

			return supportedButtonIds;
		}

		private static bool TryGetRibbonControl(String sId, bool bClone, out RibbonItem itemOut)
		{
			itemOut = null;

			try
			{
				if (mRibbonControls.Contains(sId))
				{
					RibbonItem itemIn = mRibbonControls[sId] as RibbonItem;
					if (itemIn == null)
					{
						return false;
					}

					if (!Subset(itemIn))
					{
						return false;
					}

					itemIn.Id = sId;
					itemOut = (bClone ? itemIn.Clone() : itemIn);
					return true;
				}
			}
			catch
			{
			}
			return false;
		}

		public static void AddRibbonControls(String sId, String sUri)
		{
			if (string.IsNullOrEmpty(sId) || string.IsNullOrEmpty(sUri))
			{
				return;
			}
			Dictionary<String, String> unRead = UnreadControlResourceFiles;
			if (unRead.ContainsKey(sId))
			{
				return;
			}
			unRead.Add(sId, sUri);
		}

		public static RibbonItem GetRibbonControl(String sId)
		{
			if (string.IsNullOrEmpty(sId))
			{
				return null;
			}
			Dictionary<String, String> unRead = UnreadControlResourceFiles;
			RibbonItem itemOut = null;
			// id is complete. AppFrameRibbonred has this button
			if (!TryGetRibbonControl(sId, true, out itemOut))
			{
				// try to find the button we use processGroupRibbonred
				String[] empty = new String[UnreadControlResourceFiles.Keys.Count];
				UnreadControlResourceFiles.Keys.CopyTo(empty, 0);
				for (int i = 0; i < empty.Length; i++)
				{
					if (sId.StartsWith(empty[i]))
					{
						LoadControlResource(empty[i]);
						if (TryGetRibbonControl(sId, true, out itemOut))
						{
							break;
						}
					}
				}
			}
			if (itemOut != null)
			{
				itemOut.UID = itemOut.Id;
			}
			return itemOut;
		}

		// This function was coded to ensure that the item added to the document Qat 
		// has the same uid as the source menu item uid since we have not way to search
		// nonzerodocument items from the UI and normally these item uids(same as nonzerodoc item Id) are sent
		public static RibbonItem GetNonZeroDocumentQATControl(String sId)
		{
			if (string.IsNullOrEmpty(sId))
			{
				return null;
			}
			Autodesk.Windows.RibbonItem itemOut = null;
			foreach (Autodesk.Windows.RibbonItem item in  NonZeroDocQAT)
			{
				if (string.CompareOrdinal(item.Id,sId) == 0)
				{
					itemOut = (Autodesk.Windows.RibbonItem)item.Clone();
					break;
				}
			}
			if (itemOut != null)
			{
				itemOut.UID = itemOut.Id;
			}
			return itemOut;
		}
		#endregion

		internal RibbonContent(MenuGroupTypeEnum type, string sMenuGroupName, string sFileName, MenuGroupData menuGroupData)
		{
			mType = type;
			msMenuGroupName = sMenuGroupName;
			msFileName = sFileName;
			mMenuGroupData = menuGroupData;
		}

		internal string MenuGroupName
		{
			get
			{
				return msMenuGroupName;
			}
		}

		internal string FileName
		{
			get
			{
				return msFileName;
			}
		}

		internal MenuGroupData MenuGroupData
		{
			get
			{
				return mMenuGroupData;
			}
		}

		internal IEnumerable<RibbonTabSource> TabElements
		{
			get
			{
				if (mTabElements == null)
					return null;

				return mTabElements.Values;
			}
		}

		/// <summary>
		/// Get a RibbonTab that matches the specified Id
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		internal RibbonTab GetTab(string id)
		{
			if (String.IsNullOrEmpty(id))
				return null;

			RibbonTabSource tabSource = GetTabElement(id);

			if (tabSource == null)
				return null;

			RibbonTab tab = new RibbonTab();
			tab.Title = tabSource.Text;
			tab.Name = tabSource.Name;
			tab.Id = tabSource.Id;
			tab.KeyTip = tabSource.KeyTip;
			tab.IsMergedContextualTab = tabSource.DisplayType == ContextualTabDisplayType.Merged;

			if (tabSource.Aliases != null)
			{
				// Add alias keytips for command invocation of ribbon controls
				Collection<String> aliaskeys = RibbonUtil.GetAliases(tabSource.Aliases);

				if (aliaskeys != null)
				{
					Dictionary<String, object> tag = new Dictionary<string, object>();
					tag.Add(ExtensionMethod.AliasKey, aliaskeys);
					tab.Tag = tag;
				}
			}

			return tab;
		}

		/// <summary>
		/// Gets the ribbon tab source element with the specified id.
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		internal RibbonTabSource GetTabElement(string id)
		{
			if (mTabElements == null)
				return null;

			RibbonTabSource element;
			mTabElements.TryGetValue(id, out element);
			return element;
		}

		/// <summary>
		/// Gets the ribbon panel source element with the specified id
		/// </summary>
		/// <param name="id"></param>
		/// <returns></returns>
		internal RibbonPanelSource GetRibbonPanelElement(string id)
		{
			if (mPanelElements == null)
				return null;

			RibbonPanelSource element;
			mPanelElements.TryGetValue(id, out element);
			return element;
		}

		internal void Initialize(RibbonRoot ribbonRoot)
		{
			//Add all the panels
			foreach (RibbonPanelSource panel in ribbonRoot.RibbonPanelSources)
			{
				if (mPanelElements == null)
					mPanelElements = new Dictionary<String, RibbonPanelSource>();

				if (!mPanelElements.ContainsKey(panel.ElementID))
					mPanelElements.Add(panel.ElementID, panel);
			}

			//Add all the tabs
			foreach (RibbonTabSource tab in ribbonRoot.RibbonTabSources)
			{
				if (mTabElements == null)
					mTabElements = new Dictionary<String, RibbonTabSource>();

				if (!mTabElements.ContainsKey(tab.ElementID))
					mTabElements.Add(tab.ElementID, tab);
			}
		}

		/// <summary>
		/// Find a ribbon or menu item where the UID property matches the given string
		/// </summary>
		/// <param name="uid"></param>
		/// <returns></returns>
		internal Autodesk.AutoCAD.Customization.RibbonItem FindItem(String uid)
		{
			if (mPanelElements == null)
				return null;

			foreach (RibbonPanelSource ribbonPanel in this.mPanelElements.Values)
			{
				Autodesk.AutoCAD.Customization.RibbonItem item = ribbonPanel.FindItem(uid);
				if (item != null)
					return item;
			}

			return null;
		}

		/// <summary>
		/// Resolves the given ribbonelement into a full ribbon button/control
		/// </summary>
		/// <param name="ribbonElement"></param>
		/// <returns></returns>
		internal Autodesk.Windows.RibbonItem Resolve(Autodesk.AutoCAD.Customization.RibbonItem ribbonElement)
		{
			ResolveReferencesData rrd = new ResolveReferencesData(MenuGroupName, FileName, this.MenuGroupData, false);
			return ResolveContent.Resolve(ribbonElement, rrd);
		}

		internal static Autodesk.Windows.RibbonPanelSource CreateRibbonPanelSource(RibbonPanelSource panelSource, String menuGroupName, String fileName, MenuGroupData menuGroupData)
		{
			if (panelSource == null || menuGroupData == null)
				return null;

			ResolveReferencesData rrd = new ResolveReferencesData(menuGroupName, fileName, menuGroupData, false);
			return ResolveContent.Resolve(panelSource, rrd);
		}

		public static Autodesk.Windows.RibbonPanelSource CreateRibbonPanelSource(RibbonPanelSource panelSource, String menuGroupName, String fileName,
			Dictionary<String, MenuMacro> menuMacros)
		{
			if (panelSource == null || menuMacros == null)
				return null;

			//True is to tell the resolution to use the menuMacros
			ResolveReferencesData rrd = new ResolveReferencesData(menuGroupName, fileName, menuMacros, true);
			return ResolveContent.Resolve(panelSource, rrd);
		}

		/// <summary>
		/// Create the ribbon command buttons (RibbonCommandButton) that have Name the same as the ElementID of the MenuMacros
		/// </summary>
		/// <param name="menumacros"></param>
		public static RibbonItemCollection CreateRibbonCommandButtons(Collection<MenuMacro> menumacros)
		{
			if (menumacros == null || menumacros.Count <= 0)
				return null;

			//Get what customizations we have loaded
			List<MenuGroupData> menuGroups = RibbonData.GetMenuGroups();
			if (menuGroups == null)
				return null;

			RibbonItemCollection ribbonItemCollection = null;

			foreach (MenuMacro menuMacro in menumacros)
			{
				String menuGroupName = menuMacro.CustomizationSection.MenuGroupName;

				//Get the MenuGroupData that matches the Name of the MenuContent
				//Looking through partialmenus if 'not found'
				MenuGroupData menuGroupData = GetMenuGroupData(menuGroupName, menuGroups);

				object customEle = menuMacro;
				if (menuGroupData != null)
				{
					//See if any of the supplied MenuElements are defined in one of the loaded Menugroups
					//If they are available as found by the Name attribute matching the ElementID of the supplied menuMacro then
					//use the defined one in the MenuGroup, else use the supplied one (menuMacro).
					//If some are defined and some are not, we wont know it from the return context and will set them as discussed above
					RibbonMenuMacro loadedMenuMacro = menuGroupData.GetMenuMacro(menuMacro.ElementID);
					if (loadedMenuMacro != null)
					{
						customEle = loadedMenuMacro;
					}
				}

				Autodesk.AutoCAD.Ribbon.RibbonCommandButton btn = GetRibbonControl("AcRibbonCommandButton") as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
				if (btn == null)
				{
					return null;
				}
				ResolveContent.SetRibbonCommandButton(btn, customEle, menuMacro.CustomizationSection.MenuGroupName, false);
				if (ribbonItemCollection == null)
				{
					ribbonItemCollection = new RibbonItemCollection();
				}
				ribbonItemCollection.Add(btn);
			}
			return ribbonItemCollection;
		}

		private static MenuGroupData GetMenuGroupData(string menuGroupName, List<MenuGroupData> menuGroups)
		{
			foreach (MenuGroupData menuGroup in menuGroups)
			{
				if (string.Compare(menuGroup.Name, menuGroupName) == 0)
				{
					return menuGroup;
				}

				//If not found look through its partial menus for it
				foreach (MenuGroupData partialmenu in menuGroup.PartialMenus)
				{
					if (string.Compare(partialmenu.Name, menuGroupName) == 0)
					{
						return partialmenu;
					}
				}
			}

			return null;
		}
	}

	internal class RibbonWorkspace
	{
		/// <summary>
		/// Specify which tabs are shown, specify the active tab, specify the selected tool in each panel
		/// </summary>
		private Autodesk.AutoCAD.Customization.WSRibbonRoot mWorkspaceRoot;

		internal void CopyFrom(RibbonWorkspace ribbonWorkspace)
		{
			if (ribbonWorkspace == null)
			{
				return;
			}
			if (mWorkspaceRoot == null)
			{
				mWorkspaceRoot = new Autodesk.AutoCAD.Customization.WSRibbonRoot();
			}
			mWorkspaceRoot.CopyFrom(ribbonWorkspace.mWorkspaceRoot);
		}

		internal Autodesk.AutoCAD.Customization.WSRibbonRoot WorkspaceRibbonRoot
		{
			get
			{
				return mWorkspaceRoot;
			}
			set
			{
				mWorkspaceRoot = value;
			}
		}

		internal void ResolveWorkspace(Dictionary<String, RibbonContent> ribbonContents, Autodesk.AutoCAD.Customization.WSRibbonRoot wsRibbonRoot)
		{
			if (wsRibbonRoot == null)
				return;

			//Save the wsRibbonRoot in a safe place so that we could resolve use it on a ComponentManager ItemInitialized Event
			mWorkspaceRoot = wsRibbonRoot;
		}

		internal void SaveWorkspace(Autodesk.Windows.RibbonControl ribbonControl)
		{
			if (ribbonControl == null)
				return;

			if (mWorkspaceRoot == null)
				return;

			Autodesk.AutoCAD.Customization.WSRibbonRoot root = new Autodesk.AutoCAD.Customization.WSRibbonRoot();

			//Save The ribbon properties
			root.ShowPanelTitleInHorizontalOrientation = ribbonControl.ShowPanelTitleInHorizontalRibbon;

			root.ShowPanelTitleInVerticalOrientation = ribbonControl.ShowPanelTitleInVerticalRibbon;

			root.AutoHideMode = RibbonUtil.ConvertRibbonAutoHideMode(ribbonControl.AutoHideMode);

			root.LockMode = RibbonUtil.ConvertRibbonLockModes(ribbonControl.LockMode);

			//Save the states of the tabs
			Dictionary<String, Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference> tabSourceRefs = new Dictionary<String, Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference>();
			foreach (Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference tabSourceRef in mWorkspaceRoot.WorkspaceTabs)
			{
				String tabid = Autodesk.AutoCAD.Customization.RibbonUtil.FormatId(tabSourceRef.MenuGroup, tabSourceRef.TabId);
				if (!tabSourceRefs.ContainsKey(tabid))
					tabSourceRefs.Add(tabid, tabSourceRef);
			}

			//Save some state in our root
			RibbonUtil.CopyRibbonControlProperties(this, mWorkspaceRoot);

			foreach (Autodesk.Windows.RibbonTab tab in ribbonControl.Tabs)
			{
				//Skip contextual tabs, we dont save these
				if (tab.IsContextualTab == true)
					continue;

				//Get the Reference that was the source of this tab in the CUIx file so that we could save the toolpalette and other information
				Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference sourceRef = null;
				tabSourceRefs.TryGetValue(tab.Id, out sourceRef);

				//Check for null and if the workspace root has the element
				if (sourceRef != null && mWorkspaceRoot.WorkspaceTabs.Contains(sourceRef))
				{
					//Save the tab states
					sourceRef.Show = tab.IsVisible;

					sourceRef.IsActive = tab.IsActive;

					sourceRef.Parent = root;

					//Save the panels
					if (tab.Panels.Count > 0)
					{
						//Save all the panels for this tab
						Collection<Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference> panels = new Collection<Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference>();
						foreach (Autodesk.Windows.RibbonPanel panel in tab.Panels)
						{
							Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference panelSourceRef = null;
							foreach (Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference sourcePanel in sourceRef.Panels)
							{
								//This assumes that panel.Id is same as Autodesk.AutoCAD.Customization.RibbonPanelSource.ElementID;
								if (string.Compare(panel.UID, sourcePanel.PanelId) == 0)
								{
									panelSourceRef = sourcePanel;
									break;
								}
							}
							if (panelSourceRef != null && !panels.Contains(panelSourceRef))
							{
								RibbonUtil.CopyRibbonPanelProperties(panel, panelSourceRef);
							}
							else
							{
								//Copy the default values over in this case
								panelSourceRef = new Autodesk.AutoCAD.Customization.WSRibbonPanelSourceReference();

								RibbonUtil.CopyRibbonPanelProperties(panel, panelSourceRef);

								panelSourceRef.PanelId = panel.UID;

								sourceRef.Panels.Add(panelSourceRef);
							}
							panels.Add(panelSourceRef);
						}
						
						//Remove the known panels
						sourceRef.Panels.Clear();

						//Add them back in the correct order
						foreach (var panel in panels)
						{
							sourceRef.Panels.Add(panel);
						}
					}
					root.WorkspaceTabs.Add(sourceRef);
				}
			}
			//Save the root
			this.mWorkspaceRoot = root;
		}

		internal String GetToolPaletteGroup(String tabId)
		{
			Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference reference = GetWorkspaceReference(tabId);
			if (reference == null)
				return null;

			return reference.ToolPaletteGroupName;
		}

		internal void SetToolPalettGroup(String tabId, String toolpaletteGroup)
		{
			Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference reference = GetWorkspaceReference(tabId);
			if (reference == null)
				return;

			reference.ToolPaletteGroupName = toolpaletteGroup;
		}

		private Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference GetWorkspaceReference(String tabId)
		{
			if (mWorkspaceRoot == null || String.IsNullOrEmpty(tabId))
				return null;

			String menugroup, id;

			//Get the MenuGroup and Id of the tab
			Autodesk.AutoCAD.Customization.RibbonUtil.SplitId(tabId, out menugroup, out id);

			foreach (Autodesk.AutoCAD.Customization.WSRibbonTabSourceReference sourceRef in mWorkspaceRoot.WorkspaceTabs)
			{
				if (String.Compare(sourceRef.MenuGroup, menugroup, true) == 0 && String.Compare(sourceRef.TabId, id, true) == 0)
					return sourceRef;
			}
			return null;
		}
	}
}
