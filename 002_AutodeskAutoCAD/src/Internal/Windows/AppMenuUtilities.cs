/*
 * Supports the application menu by finding recent documents by path, loading and caching shell
 * icons for file extensions, resolving resource strings into XAML objects or localized text, and
 * building menu items from registry keys. GetFileImage goes from the extension's Classes Root key
 * to its file type and then to that type's DefaultIcon value. It extracts the icon, converts it to
 * a WPF image and caches the small and large variants in one static dictionary.
 * LoadThirdPartyMenuItems walks the subkeys of the profile key that GetAppMenuKey opens, creating
 * an item only when none has that Id, and then descends into each item's children. Item text,
 * tooltip and description pass through ParseResourceString.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using Microsoft.Win32;

using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop ;

using System.Drawing;

using Autodesk.Windows;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Every member is static, and the only state is the icon cache mFileImages, which every caller
    /// shares and nothing here ever clears.
    /// </summary>
    static class AppMenuUtilities
    {
        /// <summary>
        /// Scans the application's recent documents in order and returns the first whose Path
        /// equals the argument under ordinal, case-sensitive string equality, so "C:\a.dwg" does
        /// not match "c:\A.dwg"; returns null when nothing matches, including when the list is
        /// empty.
        /// </summary>
        public static RecentDocument FindRecentDocument(string strFullDocName)
        {
            foreach (RecentDocument doc in Autodesk.AutoCAD.ApplicationServices.Core.Application.RecentDocuments)
            {
                if (doc.Path == strFullDocName)
                    return doc;
            }
            return null;
        }

        /// <summary>
        /// Keys are the extension plus a size suffix, e.g. ".dwg_small" and ".dwg_large"; entries
        /// are only ever added or overwritten here.
        /// </summary>
        static Dictionary<string, ImageSource> mFileImages = new Dictionary<string, System.Windows.Media.ImageSource>();

        public static ImageSource GetFileImage(string strExt, bool bSmallIcon)
        {
            string smallKey = strExt + "_small";
            string largeKey = strExt + "_large";
            // Both keys are built because a single extraction fills the cache for both sizes,
            // while only the requested one is returned.
            string key = bSmallIcon ? smallKey : largeKey;

            ImageSource img = null;
            if (mFileImages.TryGetValue(key, out img))
                return img;

            string strIconLocation = null;

            // Get the icon path from registry
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(strExt);
            // The extension key's default value names the file type, and that type's DefaultIcon
            // default value holds an icon location such as "path,index"; any missing key or value
            // along the way leaves strIconLocation null.
            if (rk != null && rk.GetValue(string.Empty) != null)
            {
                string fileType = rk.GetValue(string.Empty).ToString();
                if (fileType != string.Empty)
                {
                    rk = Registry.ClassesRoot.OpenSubKey(fileType);
                    if (rk != null)
                    {
                        rk = rk.OpenSubKey("DefaultIcon");
                        if (rk != null && rk.GetValue(string.Empty) != null)
                            strIconLocation = rk.GetValue(string.Empty).ToString();
                    }
                }
            }

            // Any failed registry step falls back to icon 0 of shell32.dll in the system
            // directory.
            if (string.IsNullOrEmpty(strIconLocation))
                strIconLocation = System.Environment.SystemDirectory + "\\shell32.dll,0";

            // Parse out the number. If the number is negative, the icon is identified 
            // by resource ID; if positive, the icon is identified by index. 
            int commaIndex = strIconLocation.LastIndexOf(',');
            int iconIndex = 0;
            string iconFile = null;

            bool bIndex = false;
            // LastIndexOf keeps commas inside the path intact, e.g. "C:\app\tool.exe,-101" yields
            // iconFile "C:\app\tool.exe" and iconIndex -101. A location with no comma, or with a
            // non-integer tail such as "C:\icons\doc.ico", leaves bIndex false and iconFile null.
            if (commaIndex != -1)
            {
                string strIcon = strIconLocation.Substring(commaIndex + 1);
                if (int.TryParse(strIcon, out iconIndex))
                {
                    bIndex = true;
                    iconFile = strIconLocation.Substring(0, commaIndex);
                }
            }

            string fileDefault = System.Environment.SystemDirectory + "\\shell32.dll";
            int indexDefault = 0;

            // Without a parsed index, the whole location goes to ExtractIcon at index 0. That
            // single image is stored under both size keys, without replacing entries already
            // there, because no separate small and large icons are produced.
            if (!bIndex)
            {
                // First try extract icon in a normal format
                try
                {
                    IntPtr normalIcon = NativeMethods.ExtractIcon(IntPtr.Zero, strIconLocation, 0);

                    img = ConvertIconToImageSource(normalIcon);
                    if (img != null)
                    {
                        if (!mFileImages.ContainsKey(smallKey))
                            mFileImages[smallKey] = img;
                        if (!mFileImages.ContainsKey(largeKey))
                            mFileImages[largeKey] = img;

                        return img;
                    }
                }
                catch
                {
                }

                // If the normal icon cannot be loaded, load the default icon
                iconFile = fileDefault;
                iconIndex = indexDefault;
            }

            IntPtr[] largeIcon;
            IntPtr[] smallIcon;
            int ret;
            try
            {
                largeIcon = new IntPtr[1];
                smallIcon = new IntPtr[1];

                // ExtractIconEx is asked for one icon, filling one large and one small handle; a
                // result of zero or less is treated as failure, which triggers a retry with
                // shell32.dll icon 0.
                ret = NativeMethods.ExtractIconEx(iconFile, iconIndex, largeIcon, smallIcon, 1);
                // If the icon is not found, load it from the default file
                if (ret <= 0)
                    ret = NativeMethods.ExtractIconEx(System.Environment.SystemDirectory + "\\shell32.dll",
                        0, largeIcon, smallIcon, 1);

                if (ret > 0)
                {
                    // Both sizes are converted and cached so that a later request for the other
                    // size is a cache hit. The requested key is then read back, so if only the
                    // other size converted, this call still returns null.
                    ImageSource smallImage = ConvertIconToImageSource(smallIcon[0]);
                    ImageSource largeImage = ConvertIconToImageSource(largeIcon[0]);
                    if (smallImage != null)
                        mFileImages[smallKey] = smallImage;
                    if (largeImage != null)
                        mFileImages[largeKey] = largeImage;

                    if (mFileImages.TryGetValue(key, out img))
                        return img;
                }
            }
            catch
            {
            }

            // Reached when extraction throws, or when neither attempt produced an image of the
            // requested size.
            return null;
        }

        /// <summary>
        /// A zero handle gives null. Otherwise the icon is copied into a BitmapSource and the
        /// handle is destroyed, so callers must not use hIcon after this returns.
        /// </summary>
        private static ImageSource ConvertIconToImageSource(IntPtr hIcon)
        {
            if (hIcon == IntPtr.Zero)
                return null;

            ImageSource image = null;
            try
            {
                image = Imaging.CreateBitmapSourceFromHIcon(hIcon, System.Windows.Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
                NativeMethods.DestroyIcon(hIcon);
            }
            catch
            {
            }

            return image;
        }

        /// <summary>
        /// Tries three readings in order: a loadable XAML resource URI, then a "module,stringId"
        /// native string resource, and finally the text itself. The result is an object because
        /// XAML can yield any element, and callers use "as string" to keep only text. An empty
        /// string returns null.
        /// </summary>
        public static object ParseResourceString(string sText)
        {
            if (sText == string.Empty)
                return null;

            Uri uri;

            // First try to load the string as an URI, e.g. "pack://application:,,,/Autodesk.AutoCAD.Windows;component/Generic/GenericTooltip.xaml"
            if (Uri.TryCreate(sText, UriKind.RelativeOrAbsolute, out uri))
            {
                // A URI
                try
                {
                    object retValue = null;
                    // File URIs are read through an XmlTextReader with DTD processing prohibited
                    // and parsed by XamlReader.Load. Pack and relative URIs go to
                    // Application.LoadComponent. Plain text can parse as a relative URI; when
                    // loading then throws, the catch lets it reach the checks below.
                    if (uri.IsAbsoluteUri && uri.IsFile) // custom resource.
                    {
                        // This call also loads other p/invoke resources(.dll,.exe) into the process. To avoid the locking of various 3d party resource files
                        // after loading resources.
                        System.Xml.XmlTextReader xmlReader = new System.Xml.XmlTextReader(uri.AbsoluteUri);
                        xmlReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                        retValue = System.Windows.Markup.XamlReader.Load(xmlReader);
                    }
                    else
                        retValue = System.Windows.Application.LoadComponent(uri);

                    if (retValue != null)
                        return retValue;
                }
                catch (System.Exception)
                {
                    // Not a loadable resource: try the other forms below.
                }
            }

            // Example: "res.dll,120" splits at the last comma into module "res.dll" and string id
            // 120. Text ending in a comma, such as "Save,", or with a non-integer tail, such as
            // "Open, Save", is returned unchanged.
            if (sText.Contains(","))
            {
                // first try to load the string as a module ID and a string ID, which is usually from Autodesk.AutoCad.Windows.nui.
                // e.g. "acad.dl,530230"
                int index = sText.LastIndexOf(',');
                if (index >= sText.Length - 1)
                    return sText;

                string moduleId = sText.Substring(0, index);
                string stringId = sText.Substring(index + 1);
                int stringIdInt;

                if (!int.TryParse(stringId, out stringIdInt))
                    return sText;

                IntPtr hModule = IntPtr.Zero;
                bool bStringLoaded = false;
                string strLabel = string.Empty;
                try
                {
                    // The module is loaded only to read the string table. LoadString copies at
                    // most MAX_LENGTH characters into sb, and a positive return means characters
                    // were copied. The finally block frees any loaded module on every path,
                    // including exceptions. When nothing is loaded, control falls through and
                    // sText is returned as-is.
                    hModule = NativeMethods.LoadLibrary(moduleId);
                    if (hModule != IntPtr.Zero)
                    {
                        const int MAX_LENGTH = 2048;
                        StringBuilder sb = new StringBuilder(MAX_LENGTH);
                        if (NativeMethods.LoadString(hModule, stringIdInt, sb, MAX_LENGTH) > 0) // string loaded.
                        {
                            bStringLoaded = true;
                            strLabel = sb.ToString();
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    if (hModule != IntPtr.Zero)
                        NativeMethods.FreeLibrary(hModule);
                }

                if (bStringLoaded)
                    return strLabel;
            }

            return sText;
        }

        /// <summary>
        /// Builds the HKCU path "&lt;product root&gt;\Profiles\&lt;CPROFILE&gt;\Application Menu",
        /// so menu entries are kept per user and per profile. The writable form creates the key if
        /// it is missing. The read-only form returns null when the key is absent, and
        /// LoadThirdPartyMenuItems treats that as nothing to load. The caller owns the returned
        /// key.
        /// </summary>
        public static RegistryKey GetAppMenuKey(bool writable)
        {
            string strProductRegistryRoot = HostApplicationServices.Current.UserRegistryProductRootKey;
            string strCurProfile = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CPROFILE");
            string keyPath = strProductRegistryRoot + "\\Profiles\\" + strCurProfile + "\\Application Menu";
            
            RegistryKey key = null;
            if (writable)
                key = Registry.CurrentUser.CreateSubKey(keyPath);
            else
                key = Registry.CurrentUser.OpenSubKey(keyPath);

            return key;
        }

        /// <summary>
        /// Returns null both when no item has the Id and when the first item with that Id is not an
        /// ApplicationMenuItem, for example a separator.
        /// </summary>
        private static ApplicationMenuItem FindMenuItem(RibbonItemCollection menuItems, string Id)
        {
            int index = FindMenuItemIndex(menuItems, Id);
            if (index != -1)
                return menuItems[index] as ApplicationMenuItem;
            return null;
        }
        /// <summary>
        /// Linear scan using ordinal Id equality; it returns the first matching index, or -1.
        /// </summary>
        private static int FindMenuItemIndex(RibbonItemCollection menuItems, string Id)
        {
            for (int i = 0; i < menuItems.Count; i++)
            {
                if (menuItems[i].Id == Id)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// Merges a registry tree into the menu. Each subkey name is matched against existing item
        /// Ids; an existing item is reused, otherwise one is created. The recursion then continues
        /// into that item's children using the same-named subkey. A null collection or key ends the
        /// recursion, and a subkey rejected by CreateThirdPartyMenuItem skips its whole subtree.
        /// Subkeys are handled in GetSubKeyNames order, so an InsertBefore or InsertAfter can
        /// target only items already present.
        /// </summary>
        public static void LoadThirdPartyMenuItems(RibbonItemCollection currentItems, RegistryKey keyParent)
        {
            if (currentItems == null)
                return;

            if (keyParent == null)
                return;

            //load the third party menu from registry
            string[] keyNames = keyParent.GetSubKeyNames();
            foreach (string strKey in keyNames)
            {
                // If it already exists, skip it
                ApplicationMenuItem appMenuItem = FindMenuItem(currentItems, strKey);

                // Otherwise, create a new item
                if (appMenuItem == null)
                {
                    appMenuItem = CreateThirdPartyMenuItem(currentItems, keyParent, strKey);
                }

                if (appMenuItem != null)
                    LoadThirdPartyMenuItems(appMenuItem.Items, keyParent.OpenSubKey(strKey));
            }
        }
        /// <summary>
        /// Reads the optional values from the named subkey; a missing value leaves its field as the
        /// empty string. The method builds one ApplicationMenuItem, places it in currentItems and
        /// returns it, or returns null for a null argument or a key that has neither children nor a
        /// command.
        /// </summary>
        static ApplicationMenuItem CreateThirdPartyMenuItem(RibbonItemCollection currentItems, RegistryKey keyParent, string sKeyName)
        {
            if (currentItems == null)
                return null;

            if (keyParent == null)
                return null;

            ApplicationMenuItem appMenuItem;
            string sInsertBefore = string.Empty;
            string sInsertAfter = string.Empty;
            string sImage = string.Empty;
            string sSeparator = string.Empty;

            string sText = string.Empty;
            string sCommand = string.Empty;
            string sKeyTip = string.Empty;
            string sToolTip = string.Empty;
            string sDescription = string.Empty;
            string sHelpSource = string.Empty;
            string sHelpTopic = string.Empty;

            //create a new item
            RegistryKey keyChild = keyParent.OpenSubKey(sKeyName);

            object val = keyChild.GetValue("InsertBefore");
            if (val != null)
            {
                sInsertBefore = val as string;
            }
            val = keyChild.GetValue("InsertAfter");
            if (val != null)
            {
                sInsertAfter = val as string;
            }

            val = keyChild.GetValue("Image");
            if (val != null)
            {
                sImage = val as string;
            }

            val = keyChild.GetValue("Separator");
            if (val != null)
            {
                sSeparator = val as string;
            }

            val = keyChild.GetValue("Text");
            if (val != null)
            {
                sText = val as string;
            }

            val = keyChild.GetValue("Command");
            if (val != null)
            {
                sCommand = val as string;
            }

            val = keyChild.GetValue("KeyTip");
            if (val != null)
            {
                sKeyTip = val as string;
            }

            val = keyChild.GetValue("Tooltip");
            if (val != null)
            {
                sToolTip = val as string;
            }

            val = keyChild.GetValue("Description");
            if (val != null)
            {
                sDescription = val as string;
            }

            val = keyChild.GetValue("HelpSource");
            if (val != null)
            {
                sHelpSource = val as string;
            }

            val = keyChild.GetValue("HelpTopic");
            if (val != null)
            {
                sHelpTopic = val as string;
            }

            // A key with only Text or other display values is rejected. A key with subkeys but no
            // Command is accepted as a submenu holder.
            if (keyChild.GetSubKeyNames().Length == 0 && sCommand == string.Empty)
                return null; // Invalid item.

            appMenuItem = new ApplicationMenuItem();

            appMenuItem.Id = sKeyName;

            if (sImage != string.Empty)
            {
                try
                {
                    // The Uri(string) constructor needs an absolute URI, so a relative path
                    // throws; the catch then leaves LargeImage unset.
                    appMenuItem.LargeImage = new BitmapImage (new Uri (sImage));
                }
                catch (System.Exception) { }
            }

            // A non-string result, such as a XAML object, or a null result for empty text, falls
            // back to the raw registry text.
            val = ParseResourceString(sText);
            appMenuItem.Text = val as string;
            if (appMenuItem.Text == null)
                appMenuItem.Text = sText;

            appMenuItem.CommandParameter = sCommand;

            // The tooltip keeps whatever object is resolved, so a XAML tooltip element can be
            // used, and IsToolTipEnabled is true only when something was set.
            if (!string.IsNullOrEmpty(sToolTip))
                appMenuItem.ToolTip = ParseResourceString(sToolTip);

            appMenuItem.IsToolTipEnabled = appMenuItem.ToolTip != null;

            val = ParseResourceString(sDescription);
            appMenuItem.Description = val as string;
            if (appMenuItem.Description == null)
                appMenuItem.Description = sDescription;

            if (!string.IsNullOrEmpty(sHelpSource))
                appMenuItem.HelpSource = new Uri(sHelpSource, UriKind.RelativeOrAbsolute);
            appMenuItem.HelpTopic = sHelpTopic;
            appMenuItem.KeyTip = sKeyTip;

            // An item with both a command and children becomes a split item that runs the command
            // and also opens the submenu.
            if (sCommand != string.Empty && keyChild.GetSubKeyNames().Length > 0)
                appMenuItem.IsSplit = true;

            // InsertBefore takes precedence over InsertAfter, and an unknown target appends.
            // Example: for [A,B,C] with InsertAfter "B", nIndex is 1 and the item goes in at 2,
            // giving [A,B,new,C].
            if (sInsertBefore != string.Empty)
            {
                int nIndex = FindMenuItemIndex(currentItems, sInsertBefore);
                if (nIndex == -1)
                    currentItems.Add(appMenuItem);
                else
                    currentItems.Insert(nIndex, appMenuItem);
            }
            else if (sInsertAfter != string.Empty)
            {
                int nIndex = FindMenuItemIndex(currentItems, sInsertAfter);
                if (nIndex == -1)
                    currentItems.Add(appMenuItem);
                else
                    currentItems.Insert(nIndex + 1, appMenuItem);
            }
            else
            {
                currentItems.Add(appMenuItem);
            }

            // The item's index is looked up again because the placement step may have put it
            // anywhere. Only the exact, case-sensitive values "After" and "Before" add a
            // separator; any other value is ignored.
            if (sSeparator != string.Empty)
            {
                int nIndex = FindMenuItemIndex(currentItems, appMenuItem.Id);
                if (nIndex >= 0)
                {
                    if (sSeparator == "After")
                        currentItems.Insert(nIndex + 1, new RibbonSeparator());
                    else if (sSeparator == "Before")
                        currentItems.Insert(nIndex, new RibbonSeparator());
                }
            }

            return appMenuItem;
        }
    }
}
