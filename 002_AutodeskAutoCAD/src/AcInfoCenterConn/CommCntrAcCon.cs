/*
 * Answers the communication center's requests for product data: registry root keys, a product
 * profile, the UI culture and a per-profile key. The profile comes from the machine product root
 * key string, cut at ':' and '-' for locale and version parts, plus values read under that key
 * through ReadProperty. CurrentProfileKey parses a version number from the user root key and
 * returns a Profiles path only for a fixed set of numbers. Sub-aware members forward to the
 * application's InfoCenter object, and OnCurrentProfileChanged raises the interface's
 * CurrentProfileChanged event.
 */
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows;
using Autodesk.Internal.InfoCenter;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ExchangeServices;
using Autodesk.AutoCAD.ApplicationServices;
namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    class CommCntrAcCon : ICommunicationCenterConnector
    {
        /// <summary>
        /// Gets the registry root key
        /// </summary>
        private string GetRegProdRootKey()
        {
            // Per-user root key; the profile below uses the machine key instead.
            return HostApplicationServices.Current.UserRegistryProductRootKey;
        }

        /// <summary>
        /// Gets the product profile 
        /// </summary>
        private ProductProfile GetProdProfile()
        {
            ProductProfile prodProfile = new ProductProfile();

            string adeskRegLMKey = HostApplicationServices.Current.MachineRegistryProductRootKey;

            //
            // Get the local root folder
            prodProfile.UserDataFilePath = HostApplicationServices.Current.LocalRootFolder;
            // Both the HKCU and HKLM paths take the machine key string.
            prodProfile.ProductHKCUPath = adeskRegLMKey;
            prodProfile.ProductHKLMPath = adeskRegLMKey;

            //
            //Get the localeid from the registry root key
            prodProfile.Locale = adeskRegLMKey.Substring(adeskRegLMKey.LastIndexOf(":") + 1);


            //
            //Get the product name and version
            string productNameVersion = "ACAD";
            string strProduct = HostApplicationServices.Current.Program;
            // Text after the last '-'; only its part before the first ':' is appended below, so a
            // key ending '-B1:C' contributes "B1". If that part holds no ':', IndexOf gives -1 and
            // Substring throws.
            string strKeyNameAfterProdName = adeskRegLMKey.Substring(adeskRegLMKey.LastIndexOf("-") + 1);
            // Fallback release, used only when the registry has no Release value.
            string strShortVersion = Autodesk.AutoCAD.ApplicationServices.Core.Application.Version.ToString();


            // The result takes the shape ACAD:<Program>:<segment>:<release>, with the release
            // appended after the registry reads.
            productNameVersion += ":";
            productNameVersion += strProduct;
            productNameVersion += ":";
            productNameVersion += strKeyNameAfterProdName.Substring(0, strKeyNameAfterProdName.IndexOf(":"));
            productNameVersion += ":";


            //
            //Get the product release - ValueType of "LPWSTR"
            Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(adeskRegLMKey);

            //
            // Since we know the type of data for serial number is String, there is no need to specify that explicitly
            prodProfile.SerialNumber = ((string)this.ReadProperty(rk, null, "SerialNumber", ""));
            prodProfile.ProductPath = ((string)this.ReadProperty(rk, null, "Location", ""));
            prodProfile.ProductMsiGuid = ((string)this.ReadProperty(rk, null, "ProductCode", ""));
            strShortVersion = ((string)this.ReadProperty(rk, null, "Release", strShortVersion));
            // Adds a leading 'R' when missing, so "5.1" becomes "R5.1" while "R5.1" stays; an
            // empty release string makes the index throw.
            if (!strShortVersion[0].Equals('R'))
                strShortVersion = 'R' + strShortVersion;
            productNameVersion += strShortVersion;
            prodProfile.ProductNameVersion = productNameVersion;

            prodProfile.ProductName = HostApplicationServices.Current.Product;
            // Product line and release come from the UPI service rather than the registry.
            UPIData upiData = UPIService.UPIData;
            prodProfile.ProductLine = upiData.Productline;
            prodProfile.Release = upiData.Release;

            return prodProfile;
        }

        /// <summary>
        /// Utility method to read a value directly from registry
        /// Note, this method closes the subkey opened
        /// </summary>
        public object ReadProperty(Microsoft.Win32.RegistryKey rootKey, string subKey, string name, object value)
        {
            // Returns the value converted to the type of the default: a stored string is parsed
            // with that type's invariant converter, so default 0 and stored "12" give int 12; a
            // non-string value comes back as is; a missing key or value gives the default. With a
            // null default the raw value, or null, is returned.
            Microsoft.Win32.RegistryKey rk = rootKey;
            object obj;

            try
            {
                if ((subKey != null) && (rk != null))
                {
                    rk = rootKey.OpenSubKey(subKey);
                }

                obj = null;
                if (rk != null)
                {
                    obj = rk.GetValue(name, value);
                }

                if (value == null)
                {
                    return obj;
                }

                string str = obj as string;
                if (str == null)
                {
                    if (obj != null)
                        return obj;
                    else
                        return value;
                }
                return System.ComponentModel.TypeDescriptor.GetConverter(value.GetType()).ConvertFromInvariantString(str);
            }
            finally
            {
                // Comparing with rootKey means only a subkey opened here is closed, leaving the
                // caller's key open.
                if ((rk != rootKey) && (rk != null))
                {
                    rk.Close();
                }
            }
        }

        internal void OnCurrentProfileChanged()
        {
            // Raises only when a handler is attached, avoiding a call on a null delegate.
            if (CurrentProfileChanged != null)
            {
                CurrentProfileChanged(this, new EventArgs());
            }
        }

        #region ICommunicationCenterConnector Members

        /// <summary>
        /// Gets the product profile
        /// </summary>
        public Autodesk.Internal.InfoCenter.ProductProfile GetProductProfile()
        {
            return GetProdProfile();
        }

        /// <summary>
        /// Gets the product's registry path
        /// </summary>
        public String ProductRootKey
        {
            get { return GetRegProdRootKey(); }
        }

        /// <summary>
        /// Both sub-aware members only forward to the application's InfoCenter object.
        /// </summary>
        public string SubAwareClientInfo
        {
            get
            {
                return Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter.SubAwareClientInfo;
            }
        }
        public void LaunchSubAwareModule(short resReqId, string CourseId, string ModuleId)
        {
            Autodesk.AutoCAD.ApplicationServices.Application.InfoCenter.LaunchSubAwareModule(resReqId, CourseId, ModuleId);
        }

        /// <summary>
        /// Get the current UI Culture
        /// </summary>
        public System.Globalization.CultureInfo CurrentUICulture()
        {
            // Builds the culture from the product LCID; passing true lets the user's overrides of
            // that culture's settings apply.
            return new System.Globalization.CultureInfo(Autodesk.AutoCAD.Runtime.SystemObjects.DynamicLinker.ProductLcid, true);
        }

        /// <summary>
        /// Get the current profile key
        /// </summary>
        public string CurrentProfileKey
        {
            get
            {
                string productRootKey = HostApplicationServices.Current.UserRegistryProductRootKey;

                // Same parse as the profile's version segment; then the first character is dropped
                // and the rest read as an int, so "X13:..." gives 13, and non-numeric text makes
                // Convert.ToInt32 throw.
                string strShortVersion = productRootKey.Substring(productRootKey.LastIndexOf("-") + 1);
                strShortVersion = strShortVersion.Substring(0, strShortVersion.IndexOf(":"));

                int currentAcadVersion = Convert.ToInt32(strShortVersion.Remove(0, 1));
                
                // For allowed versions the key becomes <root>\Profiles\<CPROFILE value>; otherwise
                // an empty string is returned.
                if(EnableProfileBasedInfoCenter(currentAcadVersion))
                {
                    productRootKey = productRootKey + "\\Profiles\\" + Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("CPROFILE");
                    return productRootKey;
                }
                
                return string.Empty;

            }
        }

        public string SubAwareServiceUrl
        {
            get 
            { 
                return null;
            }
        }

        public string SearchServiceUrl
        {
            get 
            { 
                return null;
            }
        }

        /// <summary>
        /// Profile-based info center is on only for the version numbers listed; any other number
        /// returns false.
        /// </summary>
        private bool EnableProfileBasedInfoCenter(int currentVersion)
        {
            switch (currentVersion)
            {
                case 3:
                case 5:
                case 13:
                case 14:
                case 15:
                    return true;
                default:
                    return false;
            }
        }

        public event EventHandler<System.EventArgs> CurrentProfileChanged;

        #endregion
    }
}
