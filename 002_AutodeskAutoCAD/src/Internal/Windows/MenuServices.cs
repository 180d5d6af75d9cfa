/*
 * Drives the host's application menu. It picks a zero-document or a document menu, refills the
 * open and recent document lists each time the menu opens, and sets up search over the menu,
 * ribbon, quick access toolbar and menu macros. Initialize must run first: it loads the content
 * once and subscribes to the document, profile, quit, ribbon and menu events, all of which share
 * state through the static fields. Local recent files are measured on the UI thread, while
 * non-loopback ones go to a background thread whose results are marshalled back through a captured
 * dispatcher into the live recent-document items. Menu view settings are read from a registry key
 * after a profile change and written back before a change, on profile save and on quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Threading;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;
using Autodesk.Internal.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Internal.Reactors;
namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// All state lives in static fields, so every caller in the process shares one application menu
    /// setup.
    /// </summary>
    public static class MenuServices
    {
        /// <summary>
        /// Initialize method for the Application Menu
        /// </summary>
        /// <param name="productName">Product name displayed on Application Menu Exit button</param>
        /// <param name="maxRecentFiles">The maximum number of Recent Files</param>
        public static void Initialize(string productName, int maxRecentFiles)
        {
            mProductName = productName;
            // Both values are stored on every call; the maximum is read again at each menu
            // opening, but the product name reaches the Exit button only when LoadMenuContent runs
            // again.
            mMaxRecentFiles = maxRecentFiles;

            // The content is loaded and handlers are subscribed only on the first call. Later
            // calls just update the stored values and rebuild search, so handlers are never
            // attached twice.
            if (mMenuContent == null)
            {
                // A count of zero means the host started without a drawing, which selects the
                // zero-document menu.
                mbIsZeroDoc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 0;
                LoadMenuContent(mbIsZeroDoc);

                //Event Handlers
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentActivated += 
                    new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentActivated);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.DocumentToBeDestroyed += 
                    new Autodesk.AutoCAD.ApplicationServices.DocumentCollectionEventHandler(DocumentManager_DocumentToBeDestroyed);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileChanging += 
                    new Autodesk.AutoCAD.ApplicationServices.ProfileEventHandler(UserConfigurationManager_CurrentProfileChanging);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileSaving +=
                    new Autodesk.AutoCAD.ApplicationServices.ProfileEventHandler(UserConfigurationManager_CurrentProfileSaving);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.CurrentProfileChanged += 
                    new Autodesk.AutoCAD.ApplicationServices.ProfileEventHandler(UserConfigurationManager_CurrentProfileChanged);

                Autodesk.AutoCAD.ApplicationServices.Core.Application.BeginQuit += new EventHandler(Application_BeginQuit);
                // Closing tears down what Opening builds: the helper window and any background
                // recent-document fill.
                Autodesk.Windows.ComponentManager.ApplicationMenu.Closing += new EventHandler<EventArgs>(ApplicationMenu_Closing);
                Autodesk.Windows.ComponentManager.ApplicationMenu.Opening += new EventHandler<EventArgs>(ApplicationMenu_Opening);
                // SubMenuOpening stays attached until the suites submenu has loaded its assembly
                // once.
                Autodesk.Windows.ComponentManager.ApplicationMenu.SubMenuOpening += new EventHandler<EventArgs>(ApplicationMenu_SubMenuOpening);
                LoadAppMenuSettings();
                // A ribbon reload clears the macro cache so that search rebuilds it from the
                // current menu groups.
                CuiEventManager.Instance().LoadRibbon += new LoadRibbonEventHandler(CuiEventManager_LoadRibbon);
            }

            // Search setup is skipped if no menu content is available.
            if (mMenuContent != null)
            {
                // The Options button is hidden while no document is open.
                Autodesk.Windows.ComponentManager.ApplicationMenu.OptionsButton.IsVisible = !mbIsZeroDoc;

                SetSearchContents();
                SetSearchResultTemplate();
            }
        }

        //Macro dictionaries are refreshed when the ribbon is redrawn.
        static void CuiEventManager_LoadRibbon(object sender, CuiLoadEventArgs e)
        {
            // Clearing the cache only takes effect at the next SetSearchContents call, which
            // happens in Initialize.
            mMacros = null;
        }
        static void SetSearchResultTemplate()
        {
            // The cast returns null when the resource is missing or is not a DataTemplate; the
            // menu's current template is then kept.
            System.Windows.DataTemplate searchResultTemplate = (Autodesk.AutoCAD.Windows.Module.Resources["SearchResultItemContentTemplate"] as System.Windows.DataTemplate);
            if (searchResultTemplate != null)
            {
                //Set Search Result Template
                Autodesk.Windows.ComponentManager.ApplicationMenu.SearchResultItemTemplate = searchResultTemplate;
            }
        }
        static void SetSearchContents()
        {
            // Clearing first keeps repeated Initialize calls from stacking duplicate search
            // sources.
            Autodesk.Windows.ComponentManager.ApplicationMenu.SearchableContents.Clear();
            RibbonTabCollection rtc = null;
            // Without a ribbon palette set, rtc stays null and the search covers no ribbon tabs.
            if (Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet != null)
                rtc = Autodesk.AutoCAD.Ribbon.RibbonServices.RibbonPaletteSet.RibbonControl.Tabs;

            //Macro dictionaries are refreshed when the ribbon is redrawn and stored as mMacros.
            if (mMacros == null)
            {
                mMacros = LoadMenuMacros();
            }
            Autodesk.Windows.ComponentManager.ApplicationMenu.SearchableContents.Add(
                new SearchContent(Autodesk.Windows.ComponentManager.QuickAccessToolBar,
                    mMenuContent, rtc, mMacros));
        }
        /// <summary>
        /// Collects one dictionary per menu group and one per partial menu, and drops empty ones.
        /// For example, a group with 3 macros and two partial menus, one of them empty, yields a
        /// list of 2 dictionaries. The local list shadows the field; the caller stores the result.
        /// </summary>
        static List<Dictionary<string, RibbonMenuMacro>> LoadMenuMacros()
        {
            List<Dictionary<string, RibbonMenuMacro>> mMacros = new List<Dictionary<string, RibbonMenuMacro>>();
            List<MenuGroupData> groups = RibbonData.GetMenuGroups();

            // When there are no groups, an empty but non-null list is returned, so the cache
            // counts as loaded until the next ribbon reload.
            if (groups == null)
            {
                return mMacros;
            }

            foreach (MenuGroupData group in groups)
            {
                Dictionary<string, RibbonMenuMacro> macros = group.GetMenuMacro();
                if (macros.Count > 0)
                    mMacros.Add(macros);
                foreach (MenuGroupData pgroup in group.PartialMenus)
                {
                    Dictionary<string, RibbonMenuMacro> pmacros = pgroup.GetMenuMacro();
                    if (pmacros.Count > 0)
                        mMacros.Add(pmacros);
                }
            }

            return mMacros;
        }
        static void LoadMenuContent(bool bZeroDoc)
        {
            // Runs at startup and on every zero-document to document transition, and rebuilds the
            // buttons and bindings each time.
            ApplicationMenu menu = Autodesk.Windows.ComponentManager.ApplicationMenu;

            //Keep the ApplicationMenu's default MenuContent as a fallback.
            if (mDefaultMenuContent == null)
                mDefaultMenuContent = menu.MenuContent;
            mMenuContent = mDefaultMenuContent;     

            if (bZeroDoc)
            {
                mMenuContent = RibbonContent.ZeroDocAppMenu;
            }
            else
            {
                mMenuContent = RibbonContent.NonZeroDocAppMenu;
                // Extra menu items read from the application menu registry key (opened without
                // write access) are added only to the document menu.
                AppMenuUtilities.LoadThirdPartyMenuItems(mMenuContent.Items, AppMenuUtilities.GetAppMenuKey(false));
            }
            menu.MenuContent = mMenuContent;

            menu.IsSearchEnabled = true;
            menu.CommandHandler = new RibbonCommandHandler();

            // The resource string is used as a format with the name as its first argument; a null
            // or empty stored name falls back to the host product name.
            menu.ExitButton.Text = string.Format(
                ResxResource.GetString("Exit"), 
                string.IsNullOrEmpty(mProductName) ? HostApplicationServices.Current.Product : mProductName);
            // The Exit click is routed through this binding path into the host's UIBindings, and
            // the Options button through the _Options command entry.
            Binding bindingCommandHandler = new Binding("NativeFunctions[%prodname%.exe|OnExitApp]");
            bindingCommandHandler.Source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings;
            menu.ExitButton.CommandHandlerBinding = bindingCommandHandler;

            Binding bindingOptions = new Binding("Commands[_Options]");
            bindingOptions.Source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings;
            menu.OptionsButton.CommandHandlerBinding = bindingOptions;
        }
        /// <summary>
        /// The list is rebuilt from scratch, one item for each document in the document manager.
        /// </summary>
        static void FillOpenDocuments(RibbonItemCollection openDocs, int maxCount)
        {
            openDocs.Clear();

            foreach (Autodesk.AutoCAD.ApplicationServices.Document doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager)
            {
                DocumentItem di = new DocumentItem();
                di.FullName = doc.Name;
                di.Text = Path.GetFileName(di.FullName);

                RecentDocument recentDocument = AppMenuUtilities.FindRecentDocument(di.FullName);
                // The recent-document record is only needed for its preview and last-opened time,
                // and it is disposed right after; a null record simply leaves those empty.
                using (recentDocument)
                {
                    if (recentDocument != null)
                    {
                        di.PreviewImage = recentDocument.Preview;
                        di.LastAccessTime = recentDocument.LastOpenedTime;
                    }
                }

                // If any step throws, the later steps in this block are skipped and keep their
                // defaults, but the item is still added below.
                try
                {
                    //If preview image load fails, use a default image
                    if (di.PreviewImage == null)
                        di.PreviewImage = Autodesk.AutoCAD.Windows.Module.Resources["MenuNopreview"] as BitmapSource;

                    //Collect File Properties
                    di.LastWriteTime = File.GetLastWriteTime(di.FullName);
                    di.Image = AppMenuUtilities.GetFileImage(Path.GetExtension(di.FullName), true);
                    di.LargeImage = AppMenuUtilities.GetFileImage(Path.GetExtension(di.FullName), false);
                    // OpenRead shares the file only for reading, so a file another process holds
                    // open for writing can fail here and leave the size at its default.
                    FileStream fs = File.OpenRead(di.FullName);
                    di.FileSize = (ulong)fs.Length;
                    fs.Close();
                }
                catch
                {
                    // e.g. documents that have not been saved yet
                }
                openDocs.Add(di);
            }
        }
        /// <summary>
        /// Only local files are measured here. Other entries are added with just their name, pin
        /// state and icons, and their details arrive later from FillRemoteDocuments.
        /// </summary>
        static void FillRecentDocuments(RibbonItemCollection recentDocs, int maxCount)
        {
            recentDocs.Clear();

            if (mFillRecentDocThread != null)
            {
                // Stops a worker from an earlier opening so that it does not keep feeding results
                // for the previous list.
                mFillRecentDocThread.Abort();
            }

            IEnumerable<RecentDocument> currRecentDocuments = Autodesk.AutoCAD.ApplicationServices.Core.Application.RecentDocuments;

            List<RecentDocument> remoteRecentDocuments = new List<RecentDocument>();
            // The counter is incremented before it is tested. With maxCount 3, the fourth record
            // makes idx 4, which is above 3, so the loop breaks after three entries; the finally
            // block still disposes that fourth record.
            Int32 idx = 0;

            //Add local recent documents
            foreach (RecentDocument recDoc in currRecentDocuments)
            {
                // Decides who disposes the record: this loop, or the background thread that
                // receives it.
                bool bRemote = false;
                try
                {
                    //Stop after adding maxCount number of docs
                    if (++idx > maxCount)  //Check avoids extra local file check before stopping the loop 
                        break;

                    DocumentItem di = new DocumentItem();
                    di.FullName = recDoc.Path;
                    di.Text = Path.GetFileName(recDoc.Path);
                    di.IsPinned = recDoc.IsPinned;
                    di.Image = AppMenuUtilities.GetFileImage(Path.GetExtension(di.FullName), true);
                    di.LargeImage = AppMenuUtilities.GetFileImage(Path.GetExtension(di.FullName), false);
                    Uri localDoc;
                    // A local path such as C:\a.dwg parses as a file URI whose IsLoopback is true;
                    // a UNC path such as \\server\share\a.dwg has a host and counts as remote. If
                    // parsing fails, the item is added with only its name and icons.
                    if (Uri.TryCreate(recDoc.Path, UriKind.RelativeOrAbsolute, out localDoc))
                    {
                        try
                        {
                            // IsLoopback throws on a relative URI; the catch below then skips that
                            // entry.
                            if (localDoc.IsLoopback)
                            {
                                try
                                {
                                    //Collect File Properties   
                                    di.LastWriteTime = File.GetLastWriteTime(recDoc.Path);
                                    di.LastAccessTime = recDoc.LastOpenedTime;
                                    // FileShare.ReadWrite lets the size be read even while another
                                    // process has the file open for writing.
                                    FileStream fs = new FileStream(recDoc.Path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                                    di.FileSize = (ulong)fs.Length;
                                    fs.Close();
                                }
                                catch
                                {
                                    // can happen in the case that file was deleted 
                                }
                                // The preview is taken even when reading the file stats failed.
                                di.PreviewImage = recDoc.Preview;
                                //If preview image load fails, use a default image
                                if (di.PreviewImage == null)
                                    di.PreviewImage = Autodesk.AutoCAD.Windows.Module.Resources["MenuNopreview"] as BitmapSource;
                            }
                            else
                            {
                                // The record is kept alive and handed to the worker, which reads
                                // its version and user fields.
                                remoteRecentDocuments.Add(recDoc);
                                bRemote = true;
                            }
                        }
                        catch (System.Exception)
                        {
                            //For XrefEdit added files which are not saved, ex: Block1_1 will throw exception when trying to get LastWrietTime
                            continue;
                        }
                    }

                    recentDocs.Add(di);
                }
                finally
                {
                    //Remote documents are disposed by the background thread
                    if (!bRemote && recDoc != null)
                        recDoc.Dispose();
                }
            }

            if (remoteRecentDocuments.Count > 0)
            {
                // Captures the dispatcher of the calling thread so the worker can run
                // UpdateRecentDocuments back on it.
                mMainDispatcher = Dispatcher.CurrentDispatcher;
                mFillRecentDocThread = new Thread(FillRemoteDocuments);
                // The list is the thread's start argument, and the worker disposes each record in
                // it.
                mFillRecentDocThread.Start(remoteRecentDocuments);
            }
        }

        /// <summary>
        /// Matches the signature of UpdateRecentDocuments so it can be passed to Dispatcher.Invoke.
        /// </summary>
        delegate void updateRecentDocumentsDelegate(RibbonItemCollection newRecentDocs);

        /// <summary>
        /// Runs on the dispatcher thread and copies the collected details into the matching live
        /// menu items, compared by FullName. Results with no match are ignored, and every duplicate
        /// match is updated.
        /// </summary>
        static void UpdateRecentDocuments(RibbonItemCollection newRecentDocs)
        {
            foreach (DocumentItem recDoc in newRecentDocs)
            {
                foreach (DocumentItem mcRecDoc in mMenuContent.RecentDocuments)
                {
                    if (mcRecDoc.FullName == recDoc.FullName)
                    {
                        mcRecDoc.LastWriteTime = recDoc.LastWriteTime;
                        mcRecDoc.LastAccessTime = recDoc.LastAccessTime;
                        mcRecDoc.FileSize = recDoc.FileSize;
                        mcRecDoc.Version = recDoc.Version;
                        mcRecDoc.CurrentlyOpenBy = recDoc.CurrentlyOpenBy;
                        mcRecDoc.LastSavedBy = recDoc.LastSavedBy;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread and builds detached DocumentItems that are never shown. Only
        /// their field values move into the visible items, through the dispatcher.
        /// </summary>
        static void FillRemoteDocuments(Object recDocs)
        {
            List<RecentDocument> remoteRecentDocuments = recDocs as List<RecentDocument> ;
            // Does nothing if no dispatcher was captured or the argument is not a
            // List<RecentDocument>.
            if ((mMainDispatcher == null) || (remoteRecentDocuments == null))
                return;

            RibbonItemCollection updatedRecentDocs = new RibbonItemCollection();

            foreach (RecentDocument recDoc in remoteRecentDocuments)
            {
                // Each record is disposed once its values have been copied, whether or not the
                // file access below succeeded.
                using (recDoc)
                {
                    DocumentItem di = new DocumentItem();
                    di.FullName = recDoc.Path;

                    try
                    {
                        //Collect File Properties   
                        di.LastWriteTime = File.GetLastWriteTime(recDoc.Path);
                        di.LastAccessTime = di.LastWriteTime;    //There's no LastOpenedTime for remote docs, so use LastWriteTime
                        FileStream fs = File.OpenRead(recDoc.Path);
                        di.FileSize = (ulong)fs.Length;

                        fs.Close();

                    }
                    catch
                    {
                        //May fail for remote recent documents
                    }
                    
                    // These fields come from the record itself and are set even when reading the
                    // file failed.
                    di.Version = recDoc.Version;
                    di.CurrentlyOpenBy = recDoc.CurrentlyOpenBy;

                    di.LastSavedBy = recDoc.LastSavedBy;

                    updatedRecentDocs.Add(di);
                }
            }

            if (updatedRecentDocs.Count > 0)
            {
                // Invoke is synchronous, so the worker waits until the UI thread has applied the
                // updates.
                mMainDispatcher.Invoke(DispatcherPriority.Normal, new updateRecentDocumentsDelegate(UpdateRecentDocuments), updatedRecentDocs);
            }
        }
        /// <summary>
        /// Set each time FillRecentDocuments starts a worker.
        /// </summary>
        static Dispatcher mMainDispatcher = null;
        /// <summary>
        /// Holds the most recently started worker; opening and closing the menu both abort it if
        /// set.
        /// </summary>
        static Thread mFillRecentDocThread = null;
        /// <summary>
        /// Created at each menu opening and closed and cleared when the menu closes.
        /// </summary>
        static System.Windows.Window mInvisibleWindow = null;
        /// <summary>
        /// True while no document is open; it selects the menu content and hides the Options
        /// button.
        /// </summary>
        static bool mbIsZeroDoc = false;

        /// <summary>
        /// Null means the macro dictionaries are rebuilt at the next search setup.
        /// </summary>
        static List<Dictionary<string, RibbonMenuMacro>> mMacros;
        static MenuContent mMenuContent;
        /// <summary>
        /// Captured from the menu on the first load and kept across later reloads.
        /// </summary>
        static MenuContent mDefaultMenuContent;
        static string mProductName;
        static int mMaxRecentFiles;

        // When the first document is created and activated, switch from the
        // zero-document menu to the document menu.
        static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
        {
            // Reacts only to the zero-to-one transition; later activations with more documents
            // leave the menu alone.
            if ((Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1) && (mbIsZeroDoc == true))
            {
                mbIsZeroDoc = false;
                LoadMenuContent(mbIsZeroDoc);
                Autodesk.Windows.ComponentManager.ApplicationMenu.OptionsButton.IsVisible = !mbIsZeroDoc;
            }
        }

        private static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
        {
            // The count still includes the closing document, so a count of 1 means the last
            // drawing is going away and the zero-document menu is loaded ahead of time.
            if (Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.Count == 1)
            {
                mbIsZeroDoc = true;
                LoadMenuContent(mbIsZeroDoc);
                Autodesk.Windows.ComponentManager.ApplicationMenu.OptionsButton.IsVisible = !mbIsZeroDoc;
            }
        }

        /// <summary>
        /// Application Menu Closing
        /// </summary>
        static void ApplicationMenu_Closing(object sender, EventArgs e)
        {
            if (mInvisibleWindow != null)
            {
                mInvisibleWindow.Close();
                mInvisibleWindow = null;
            }

            // HACK: if we reopen the menu while this thread is still running then 
            //		 the MenuContent will be modified during the enumeration and it will crash
            if (mFillRecentDocThread != null)
            {
                mFillRecentDocThread.Abort();
            }

            //Store pinned recent documents to update ApplicationMenu Settings        
            foreach (DocumentItem recDoc in Autodesk.Windows.ComponentManager.ApplicationMenu.MenuContent.RecentDocuments)
            {
                foreach (RecentDocument recentDoc in Autodesk.AutoCAD.ApplicationServices.Core.Application.RecentDocuments)
                {
                    using (recentDoc)
                    {
                        if (recentDoc.Path == recDoc.FullName)
                        {
                            recentDoc.IsPinned = recDoc.IsPinned;
                            break;
                        }
                    }
               }

            }
        }

        /// <summary>
        /// Applilcation Menu Opening
        /// </summary>
        static void ApplicationMenu_Opening(object sender, EventArgs e)
        {
            // Does nothing if Initialize has not loaded any menu content.
            if (mMenuContent == null)
                return;

            ShowInvisibleWindow();

            // Open documents are filled with a cap argument of 50, and recent documents with the
            // maximum given to Initialize.
            FillOpenDocuments(mMenuContent.OpenDocuments, 50);
            FillRecentDocuments(mMenuContent.RecentDocuments, mMaxRecentFiles);
        }

        static bool IsSuitesMenuItem(ApplicationMenuItem menuItem)
        {
            if (menuItem == null)
                return false;

            // The Id is compared case-insensitively, so "acsuitesworkflows" also matches.
            return (String.Compare(menuItem.Id, "AcSuitesWorkflows", true) == 0) ? true : false;
        }

        /// <summary>
        /// Suites & Workflows Submenu opening
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void ApplicationMenu_SubMenuOpening(object sender, EventArgs e)
        {
            // Senders that are not ApplicationMenuItem become null and are rejected by the check
            // below.
            ApplicationMenuItem appMenuItem = sender as ApplicationMenuItem;
            if(!IsSuitesMenuItem(appMenuItem))
                return;

            //Check whether WorkflowMgd is loaded already
            Assembly[] assemblyIEnum = AppDomain.CurrentDomain.GetAssemblies();
            // If an assembly whose full name contains WorkflowMgd is already loaded, the handler
            // returns without unsubscribing, so this scan repeats at the next submenu opening.
            IEnumerator iter = assemblyIEnum.GetEnumerator();
            while (iter.MoveNext()) 
            {
                Assembly currentAssembly = (Assembly)iter.Current;
                if (null != currentAssembly)
                {
                    if (currentAssembly.FullName.Contains("WorkflowMgd"))
                        return;
                }
            }

            //Get location of Assembly from Assembly Full Path file
            string calling = System.Reflection.Assembly.GetCallingAssembly().Location;
            // The directory is taken up to the last backslash. For C:\x\y\a.dll this gives
            // C:\x\y\WorkflowMgd.dll; with no backslash, LastIndexOf returns -1, the prefix is
            // empty, and the bare file name is used.
            string workflowsAssmPath = calling.Substring(0, calling.LastIndexOf("\\") + 1) + "WorkflowMgd.dll";

            //Load WorkFlowMgd only when the Suites menu is opened
            Assembly workflowMgdAssm = Assembly.LoadFrom(workflowsAssmPath);

            if (workflowMgdAssm != null)
            {
                //Call WorkflowMenuOpening in WorkflowMenuServices in WorkflowMgd to process the menu item
                Type workflowMenuServiceType = workflowMgdAssm.GetType("WorkflowMgd.WorkflowMenuServices");
                if (workflowMenuServiceType != null)
                {
                    System.Reflection.MethodInfo getMethod = workflowMenuServiceType.GetMethod("WorkflowMenuOpening", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public);
                    if (getMethod != null)
                    {
                        // The menu item is passed as the only argument to the public static
                        // method.
                        object[] argval = { appMenuItem };
                        getMethod.Invoke(null, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.InvokeMethod,
                            null, argval, System.Globalization.CultureInfo.InvariantCulture);
                    }
                }
            }

            // Unsubscribing happens even when the type or method was not found, so the load is
            // attempted only once.
            Autodesk.Windows.ComponentManager.ApplicationMenu.SubMenuOpening -= ApplicationMenu_SubMenuOpening;
        }
      
        static void ShowInvisibleWindow()
        {
            // A borderless, transparent 1x1 window at the top-left corner, kept out of the
            // taskbar.
            mInvisibleWindow = new System.Windows.Window()
            {
                ShowInTaskbar = false,
                WindowStyle = WindowStyle.None,
            AllowsTransparency = true,
                Background = null,
            Width = 1.0,
                Height = 1.0,
            Left = 0.0,
                Top = 0.0
            };
            Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowModelessWindow(mInvisibleWindow);
        }

        /// <summary>
        /// Each value is applied only if it exists and is a string, and it is parsed into its enum
        /// case-insensitively; a name with no matching member makes Enum.Parse throw.
        /// </summary>
        static void LoadAppMenuSettings()
        {
            Microsoft.Win32.RegistryKey AppMenuSettingsKey = AppMenuUtilities.GetAppMenuKey(false);
            if (AppMenuSettingsKey == null)
                return;

            object value = AppMenuSettingsKey.GetValue("DocumentView");
            if (value != null && value is System.String)
                Autodesk.Windows.ComponentManager.ApplicationMenu.DocumentView = (Autodesk.Windows.DocumentView)Enum.Parse(typeof(Autodesk.Windows.DocumentView), (value as string), true);

            value = AppMenuSettingsKey.GetValue("DocumentGroupBy");
            if (value != null && value is System.String)
                Autodesk.Windows.ComponentManager.ApplicationMenu.DocumentGroupBy = (Autodesk.Windows.DocumentGroupBy)Enum.Parse(typeof(Autodesk.Windows.DocumentGroupBy), (value as string), true);

            value = AppMenuSettingsKey.GetValue("DocumentListType");
            if (value != null && value is System.String)
                Autodesk.Windows.ComponentManager.ApplicationMenu.DocumentListType = (Autodesk.Windows.DocumentListType)Enum.Parse(typeof(Autodesk.Windows.DocumentListType), (value as string), true);
        }

        static void SaveAppMenuSettings()
        {
            // The key is opened for writing here, unlike the read-only open at load.
            Microsoft.Win32.RegistryKey appMenuKey = AppMenuUtilities.GetAppMenuKey(true);
            if (appMenuKey == null)
                return;

            // The enum values are stored as their names in string form, which is the form
            // LoadAppMenuSettings expects to read back.
            appMenuKey.SetValue("DocumentView", Autodesk.Windows.ComponentManager.ApplicationMenu.DocumentView);
            appMenuKey.SetValue("DocumentGroupBy", Autodesk.Windows.ComponentManager.ApplicationMenu.DocumentGroupBy);
            appMenuKey.SetValue("DocumentListType", Autodesk.Windows.ComponentManager.ApplicationMenu.DocumentListType);
        }

        static void UserConfigurationManager_CurrentProfileChanged(object sender, ProfileEventArgs e)
        {
            // Runs after the switch, so the settings are read from whatever key is current for the
            // new profile.
            LoadAppMenuSettings();
        }

        static void UserConfigurationManager_CurrentProfileChanging(object sender, ProfileEventArgs e)
        {
            // Runs before the switch, so the current menu settings are written while the outgoing
            // profile is still active.
            SaveAppMenuSettings();
        }

        static void UserConfigurationManager_CurrentProfileSaving(object sender, ProfileEventArgs e)
        {
            SaveAppMenuSettings();
        }

        static void Application_BeginQuit(object sender, EventArgs e)
        {
            // Persists the menu view settings at shutdown, in the same way as a profile save.
            SaveAppMenuSettings();
        }
    }
}
