/*
 * Reads the online store's settings from the product's machine registry key and builds its
 * addresses. A static constructor reads the CAD manager flags once, while the instance members
 * read the server address, home page and feed query on first use and cache them. HomePageUrl and
 * QueryUrl both prefix the address from ServerUrl. Format strings from the registry receive the
 * product line, release and locale from UPIService as placeholders {0}, {1} and {2}.
 */
using System;
using Autodesk.AutoCAD.Internal;
using Microsoft.Win32;
using Autodesk.AutoCAD.Ribbon;

using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ExchangeServices
{
    class ExchangeSettings
    {
        public static bool IsFeaturedAppsEnabled;
        public static bool IsButtonVisible;

        /// <summary>
        /// Created on the first access and reused after that.
        /// </summary>
        internal static ExchangeSettings Instance
        {
            get
            {
                if (mInstance == null)
                {
                    mInstance = new ExchangeSettings();
                }

                return mInstance;
            }
        }

        static ExchangeSettings()
        {
            string rootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
            using(RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKey))
            {
                // EnableExchangeApps is a bit mask with default 0: bit value 1 shows the button
                // and 2 enables featured apps, so 3 turns on both, 2 enables only featured apps
                // and 0 turns both off.
                int flags = (int)(RibbonUtil.ReadProperty(key, "CadManagerControl\\InfoCenter", "EnableExchangeApps", 0));
                IsButtonVisible = (flags & 1) != 0;
                IsFeaturedAppsEnabled = (flags & 2) != 0;
            }
        }
        internal System.Uri QueryUrl
        {
            get
            {
                // Only an absolute URI is cached; a missing, relative or unparsed result is
                // rebuilt from the registry on the next access.
                if (mQueryUrl != null && mQueryUrl.IsAbsoluteUri)
                {
                    return mQueryUrl;
                }

                string rootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKey))
                {
                    string queryString = (string)(RibbonUtil.ReadProperty(key, "RibbonControls\\FeaturedApps", "FeedsQueryString", ""));
                    // An empty FeedsQueryString leaves mQueryUrl unchanged, so the getter returns
                    // null or the earlier relative value.
                    if (queryString != null && queryString.Length != 0)
                    {
                        UPIData upiData = UPIService.UPIData;
                        String locale =  UPIService.Language;
                        // Build the query URL
                        queryString = string.Format(queryString, upiData.Productline, upiData.Release, locale);
                        string url = string.Format("{0}{1}", ServerUrl, queryString);
                        // TryCreate sets mQueryUrl to null when the text cannot be parsed.
                        System.Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out mQueryUrl);
                    }
                }

                return mQueryUrl;
            }
        }

        internal string ServerUrl
        {
            get
            {
                // Cached once nonempty; the registry override ExchangeServerURL wins over the
                // address from WSUtils.
                if (!string.IsNullOrEmpty(mServerUrl))
                {
                    return mServerUrl;
                }

                string rootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKey))
                {
                    mServerUrl = (string)(RibbonUtil.ReadProperty(key, "RibbonControls\\FeaturedApps", "ExchangeServerURL", ""));
                    if (mServerUrl == null || mServerUrl.Length == 0)
                    {
                        // Used only when the registry gives no override.
                        mServerUrl = WSUtils.GetUrl(WebServicesRequestUrlCode.ExchangeServices);
                    }
                }

                return mServerUrl;
            }
        }

        internal string HomePageUrl
        {
            get
            {
                // Once built, the home page is cached for the rest of the instance's life.
                if (!string.IsNullOrEmpty(mHomePageUrl))
                {
                    return mHomePageUrl;
                }

                string rootKey = HostApplicationServices.Current.MachineRegistryProductRootKey;
                using (RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(rootKey))
                {
                    string homePageString = (string)(RibbonUtil.ReadProperty(key, "RibbonControls\\FeaturedApps", "HomePageString", ""));
                    if (homePageString != null && homePageString.Length != 0)
                    {
                        UPIData upiData = UPIService.UPIData;
                        String locale = UPIService.Language;

                        // Build the query URL
                        homePageString = string.Format(homePageString, upiData.Productline, upiData.Release, locale);
                        // The formatted string is appended directly with no separator, so the
                        // server address and HomePageString must together supply any '/' or '?'
                        // between them.
                        mHomePageUrl = string.Format("{0}{1}", ServerUrl, homePageString);
                    }
                    else
                    {
                        // Without a HomePageString the home page is the server address itself.
                        mHomePageUrl = ServerUrl;
                    }
                }

                return mHomePageUrl;
            }
        }

        // All private methods/members below here...

        private static ExchangeSettings mInstance;

        private Uri mQueryUrl;
        private string mServerUrl;
        private string mHomePageUrl;
    }
}
