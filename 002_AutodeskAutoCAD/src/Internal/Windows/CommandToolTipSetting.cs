using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
  /// <summary>
  /// CommandToolTipSetting.
  /// </summary>
  /// <remarks>Ribbon Command tooltip setting.</remarks>
  public class CommandToolTipSetting
  {
    #region Members

    private static readonly CommandToolTipSetting mInstance;

    static CommandToolTipSetting()
    {
      mInstance = new CommandToolTipSetting();
      Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged += Application_SystemVariableChanged;
    }

    static void Application_SystemVariableChanged(object sender, SystemVariableChangedEventArgs e)
    {
      if ("TOOLTIPS" == e.Name)
      {
        Instance.ShowToolTip = ("1" == Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TOOLTIPS").ToString());
      }
    }

    #region private members
    private bool mbShowCLICommand = true;
    private bool mbShowUserTag = true;
    #endregion
    #endregion

    #region constructor
    private CommandToolTipSetting()
    {
     
      try
      {
        IConfigurationSection sec = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenCurrentProfile();
        sec = sec.OpenSubsection("Toolbars");
        ShowToolTip = ("yes").CompareTo( sec.ReadProperty("ToolTips", "yes") ) == 0 ;
        ShowShortcut = ("yes").CompareTo( sec.ReadProperty("ShowShortcuts", "yes")) == 0;
        ShowCLICommand = ("yes").CompareTo( sec.ReadProperty("ShowCommandLine", "yes")) == 0;
        ShowUserTag = ("yes").CompareTo( sec.ReadProperty("ShowUserTags", "yes")) == 0;
        ShowExtendedContent = ("yes").CompareTo( sec.ReadProperty("ShowExtended", "yes")) == 0;        
        ExtendedContentDelay = Int32.Parse(sec.ReadProperty("ExtendAfter", "2").ToString()) * 1000;
      }
      catch
      {
          //Default setting.
      }

      ComponentManager.ToolTipSettings.InitialShowDelay = 500;
      ComponentManager.ToolTipSettings.IsVideoToolClipAutoPlayEnabled = true;
      try
      {
        IConfigurationSection sec = null;

        if (Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager != null)
          sec = Autodesk.AutoCAD.ApplicationServices.Core.Application.UserConfigurationManager.OpenGlobalSection();

        if (sec != null)
        {
          sec = sec.OpenSubsection("FixedProfile");
          sec = sec.OpenSubsection("General");
          ComponentManager.ToolTipSettings.InitialShowDelay = Int32.Parse(sec.ReadProperty("ToolTipInitialDelay", "500").ToString());
        }
      }
      catch
      {
        //Default setting.
      }
    }

    
    #endregion

    #region properities

    /// <summary>
    /// Singleton instance of this setting class.
    /// </summary>
    public static CommandToolTipSetting Instance
    {
      get
      {
        return mInstance;
      }
    }

    /// <summary>
    /// Global tooltip setting.  Override the per-control tooltip setting
    /// </summary>
    public bool ShowToolTip
    {
      get
      {
        return ComponentManager.ToolTipSettings.IsEnabled;
      }
      set
      {
        ComponentManager.ToolTipSettings.IsEnabled = value;
      }
    }

    /// <summary>
    /// Show Shortcut in tooltip.
    /// </summary>
    /// <value><b>True</b> if shows shortcut in tooltip; <b>False</b> otherwise.</value>
    public bool ShowShortcut
    {
      get { return ComponentManager.ToolTipSettings.ShowShortcut; }
      set { ComponentManager.ToolTipSettings.ShowShortcut = value; }
    }

    /// <summary>
    /// Show CLI Command in tooltip.
    /// </summary>
    /// <value><b>True</b> if shows CLI Command in tooltip; <b>False</b> otherwise.</value>
    public bool ShowCLICommand
    {
      get
      {
        return mbShowCLICommand;
      }
      set
      {
        mbShowCLICommand = value;
      }
    }

    /// <summary>
    /// Show User tag in tooltip.
    /// </summary>
    /// <value><b>True</b> if shows User tag in tooltip; <b>False</b> otherwise.</value>
    public bool ShowUserTag
    {
      get
      {
        return mbShowUserTag;
      }
      set
      {
        mbShowUserTag = value;
      }
    }

    /// <summary>
    /// Show extended tooltips.
    /// </summary>
    /// <value><b>True</b> if shows extended tooltips; <b>False</b> otherwise.</value>
    public bool ShowExtendedContent
    {
      get
      {
        return ComponentManager.ToolTipSettings.IsProgressiveDisplayEnabled;
      }
      set
      {
        ComponentManager.ToolTipSettings.IsProgressiveDisplayEnabled = value;
      }
    }
    /// <summary>
    /// Delay before the show the extended tooltip.
    /// </summary>    
    public int ExtendedContentDelay
    {
      get
      {
        return ComponentManager.ToolTipSettings.ProgressiveDisplayDelay;
      }
      set
      {
        ComponentManager.ToolTipSettings.ProgressiveDisplayDelay = value;
      }
    }
    #endregion
  }
}
