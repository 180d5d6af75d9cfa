/*
 * Supplies a resource dictionary that merges two shared XAML dictionaries. They are loaded once
 * into static fields on the first construction and reused by every later instance. The base
 * dictionary is merged before the tooltip one, so a key defined in both resolves to the tooltip
 * value.
 */
using System;
using System.Windows;

namespace Autodesk.AutoCAD.Windows
{
    public class AcResourceDictionary : ResourceDictionary
    {
        internal static ResourceDictionary mBaseDictionary = null;
        internal static ResourceDictionary mControlToolTipsDictionary = null;

        public AcResourceDictionary()
        {
            // Loads only on first construction; later instances skip the load and merge the cached
            // objects.
            if (mBaseDictionary == null)
            {
                Uri uri = new Uri("/AcWindows;component/Ribbon/Controls/Base.xaml", UriKind.Relative);
                mBaseDictionary = (ResourceDictionary)Application.LoadComponent(uri);
            }
            if (mControlToolTipsDictionary == null)
            {
                Uri uriTooltip = new Uri("/AcWindows;component/Ribbon/Controls/ControlTooltips.xaml", UriKind.Relative);
                mControlToolTipsDictionary = (ResourceDictionary)Application.LoadComponent(uriTooltip);
            }

            if (mBaseDictionary != null)
            {
                this.MergedDictionaries.Add(mBaseDictionary);
            }

            if (mControlToolTipsDictionary != null)
            {
                this.MergedDictionaries.Add(mControlToolTipsDictionary);
            }
        }
    }
}
