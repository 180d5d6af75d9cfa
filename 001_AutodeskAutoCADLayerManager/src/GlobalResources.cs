using System;
using System.Resources;
using System.Runtime.CompilerServices;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The assembly's images and icons (GlobalResources.resx). A themed request in a dark
    /// theme takes the "_dark" variant of an image when there is one.
    /// </summary>
    internal static class GlobalResources
    {
        private static ResourceManager resourceManager_;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager_ == null)
                    resourceManager_ = new ResourceManager("Autodesk.AutoCAD.LayerManager.GlobalResources", typeof(GlobalResources).Assembly);
                return resourceManager_;
            }
        }

        public static object GetObject(string name)
        {
            return ResourceManager.GetObject(name);
        }

        public static object GetObject(string name, bool themed)
        {
            if (themed && IsDarkTheme())
            {
                object dark = ResourceManager.GetObject(name + "_dark");
                if (dark != null)
                    return dark;
            }
            return ResourceManager.GetObject(name);
        }

        // kept apart so that an unthemed request never loads the theme library
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool IsDarkTheme()
        {
            return Autodesk.Windows.Themes.ThemeManager.PaletteSettings.CurrentTheme.IsDark;
        }
    }
}
