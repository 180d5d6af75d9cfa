using System;
using System.Resources;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The assembly's string table (LocalResources.resx): titles, prompts, message texts and
    /// the default width, position and visibility of each grid column.
    /// </summary>
    internal static class LocalResources
    {
        private static ResourceManager resourceManager_;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceManager_ == null)
                    resourceManager_ = new ResourceManager("Autodesk.AutoCAD.LayerManager.LocalResources", typeof(LocalResources).Assembly);
                return resourceManager_;
            }
        }

        // null when the table has no such string
        public static string GetString(string name)
        {
            return ResourceManager.GetString(name);
        }
    }
}
