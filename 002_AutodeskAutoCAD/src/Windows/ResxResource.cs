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

    private static ResxResource groupName = new ResxResource();

    /// <summary>
    /// The strings as properties of one object, for XAML bindings
    /// ({Binding Source={x:Static p:ResxResource.GroupName}, Path=key}).
    /// </summary>
    public static ResxResource GroupName
    {
      get { return groupName; }
    }

    public string AppLoader_AppLoaded_Link { get { return GetString("AppLoader_AppLoaded_Link"); } }
    public string MLibDownload_StartBalloon_Link { get { return GetString("MLibDownload_StartBalloon_Link"); } }
    public string MigrateRibbon_Balloon_Link { get { return GetString("MigrateRibbon_Balloon_Link"); } }
    public string MigrateRibbon_Balloon_Text { get { return GetString("MigrateRibbon_Balloon_Text"); } }
    public string MyAutoCAD_Balloon_Link { get { return GetString("MyAutoCAD_Balloon_Link"); } }
    public string MyAutoCAD_Balloon_Text { get { return GetString("MyAutoCAD_Balloon_Text"); } }
    public string CML_Autocomplete { get { return GetString("CML_Autocomplete"); } }
    public string CML_Autocorrect { get { return GetString("CML_Autocorrect"); } }
    public string CML_Btn_Down { get { return GetString("CML_Btn_Down"); } }
    public string CML_Btn_Up { get { return GetString("CML_Btn_Up"); } }
    public string CML_Display_Sysvar { get { return GetString("CML_Display_Sysvar"); } }
    public string CML_MidString_Search { get { return GetString("CML_MidString_Search"); } }
    public string CML_Remember_MS_Type { get { return GetString("CML_Remember_MS_Type"); } }
    public string CML_SeparateSystemVariable { get { return GetString("CML_SeparateSystemVariable"); } }
    public string CML_Sortby_Usage { get { return GetString("CML_Sortby_Usage"); } }
    public string CML_Tri_State_Command_Help { get { return GetString("CML_Tri_State_Command_Help"); } }
    public string CML_Tri_State_Command_OK { get { return GetString("CML_Tri_State_Command_OK"); } }
    public string Toyo_TransparencyDlg_LabelGeneral { get { return GetString("Toyo_TransparencyDlg_LabelGeneral"); } }
    public string Toyo_TransparencyDlg_LabelRollover { get { return GetString("Toyo_TransparencyDlg_LabelRollover"); } }
    public string Toyo_TransparencyDlg_Ok { get { return GetString("Toyo_TransparencyDlg_Ok"); } }
    public string Toyo_TransparencyDlg_Preview { get { return GetString("Toyo_TransparencyDlg_Preview"); } }
    public string Toyo_TransparencyDlg_Title { get { return GetString("Toyo_TransparencyDlg_Title"); } }
  }
}
