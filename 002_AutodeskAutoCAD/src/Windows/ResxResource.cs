namespace Autodesk.AutoCAD.Windows
{
// ResxResource.cs
using System;
using System.Resources;
using System.Reflection;
using System.Windows;


  /// <summary>
  /// Resource Object.
  /// </summary>
  /// <remarks>
  /// This class is used by other classes in this file to load the precompiled 
  /// resources. Preconfigured to work with the .resx desiger tool.
  /// </remarks>
  sealed class ResxResource
  {
    private static ResourceManager resourceManager = new ResourceManager("Autodesk.AutoCAD.Windows.Resources.StringResource", typeof(ResxResource).Assembly);

    /// <summary>
    /// Return a string from the String Resources
    /// </summary>
    /// <param name="strID">string ID in the string resource file (.resx)</param>
    /// <returns>Return a String.</returns>
    public static string GetString(String strID)
    {
      return resourceManager.GetString(strID);
    }
    
    public static object GetObject (string strID)
    {
      return resourceManager.GetObject(strID);
    }
  }
}
