using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ViewModel.DocumentSwitch;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Internal;
using System.Resources;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.AcInfoCenterConn;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.ViewModel.CommandLine;
using System.ComponentModel;
using System.Collections.Generic;
using AcadApp = Autodesk.AutoCAD.ApplicationServices.Core.Application;

// The classes of this assembly that hold commands, for the host's command loader.
[assembly: CommandClass(typeof(Autodesk.AutoCAD.Ribbon.Commands))]
[assembly: CommandClass(typeof(Autodesk.AutoCAD.ExchangeServices.Commands))]
[assembly: CommandClass(typeof(Autodesk.AutoCAD.AcInfoCenterConn.AcInfoCenterConn))]

namespace Autodesk.AutoCAD.Ribbon
{
  /// <summary>
  /// This class defines a set of AutoCAD commands related to ribbon.
  /// </summary>
  public class Commands
  {
    //The unique reference to a QuickViewManger instance currently active
    static QuickViewManager mQuickViewManager=null;

    static ResourceManager resourceMan;

    /// <summary>
    /// The 'Ribbon' AutoCAD command which opens the ribbon.
    /// </summary>
    [CommandMethod ("Ribbon", "Ribbon", "Ribbon", CommandFlags.Modal, "Ribbon")]
    public static void Ribbon ()
    {
      RibbonServices.CreateRibbonPaletteSet();

      if (RibbonServices.RibbonPaletteSet != null)
      {
        RibbonServices.RibbonPaletteSet.Visible = true;
      }

      // Place document switching control when showing up ribbon.
      // 
      DocumentSwitchServices.PlaceDocumentSwitchControl();
    }

    /// <summary>
    /// Get PlusRibbonPrompt string. 
    /// </summary>
    internal static string PlusRibbonPrompt
    {
      get
      {
        return ResourceManager.GetString("PlusRibbonPrompt");
      }
    }

    /// <summary>
    /// Get Error_Specified_Tab_Cannot_Be_Found string. 
    /// </summary>
    internal static string Error_Specified_Tab_Cannot_Be_Found
    {
      get
      {
        return ResourceManager.GetString("Error_Specified_Tab_Cannot_Be_Found");
      }
    }

    /// <summary>
    /// The '+Ribbon' AutoCAD command which takes the tab name from user input
    /// and activate the tab in ribbon.
    /// </summary>
    [CommandMethod("Ribbon", "+Ribbon", "+Ribbon", CommandFlags.Modal, "Ribbon")]
    public static void PlusRibbon()
    {
      Editor ed = AcadApp.DocumentManager.MdiActiveDocument.Editor;

      // Get tab name from user.
      // 
      PromptResult pr = ed.GetString(PlusRibbonPrompt);
      if (pr.Status != PromptStatus.OK)
      {
        return;
      }

      RibbonServices.CreateRibbonPaletteSet();
      if (RibbonServices.RibbonPaletteSet != null)
      {
        RibbonServices.RibbonPaletteSet.Visible = true;
      }

      // Place document switching control when showing up ribbon.
      // 
      DocumentSwitchServices.PlaceDocumentSwitchControl();

      // Set tab if tab exists.
      // 
      Autodesk.Windows.RibbonControl ribbonControl = RibbonServices.RibbonPaletteSet.RibbonControl;
      
      Autodesk.Windows.RibbonTab tab = ribbonControl.FindTab(pr.StringResult);

      if (tab == null)
      {
        // Display the error message if tab cannot be found.
        // 
        ed.WriteMessage("\n" + Error_Specified_Tab_Cannot_Be_Found);
      }
      else
      {
        ribbonControl.ActiveTab = tab;
      }
    }

    /// <summary>
    /// The 'RibbonClose' AutoCAD command which closes up the ribbon.
    /// </summary>
    [CommandMethod ("Ribbon", "RibbonClose", "RibbonClose", CommandFlags.Modal, "Ribbon")]
    public static void RibbonClose ()
    {
      if (RibbonServices.RibbonPaletteSet != null)
      {
        RibbonServices.RibbonPaletteSet.Visible = false;
        // Place document switching control when collapsing up ribbon.
        // 
        DocumentSwitchServices.PlaceDocumentSwitchControl();

      }
    }

    /// <summary>
    /// The QVDrawing command opens a new QuickView Drawings pane
    /// </summary>
    [CommandMethod("QuickView", "QVDrawing", "QVDrawing", CommandFlags.Session, "QuickView")]
    public static void QVDrawing()
    {
      bool singledocdisplay = (short)AcadApp.GetSystemVariable("*SDI") == 1;
      if (singledocdisplay == true)
      {
        string msg = Autodesk.AutoCAD.Windows.ResxResource.GetString("QV_CommandSDINotAllowed");
        AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg);
        return; 
      }
      
      //Only shutdown the QuickView if it is already invoked
      if (mQuickViewManager != null && ( mQuickViewManager != DocumentsQuickViewManager.GetInstance()))
      {
        mQuickViewManager.CloseQVCtrl();
        mQuickViewManager = null;
      }

      //Only get a new manager if there no other active
      if (mQuickViewManager == null)
      {
        mQuickViewManager = DocumentsQuickViewManager.GetInstance();
      }

      //Get the QuickView dock panel      
      if (mQuickViewManager.QVFrame == null)
      {
        mQuickViewManager.InvokeQVCtrl();
      }

      //Checing the CIP is operator and firing the waypoint

      if (CipUtils.Instance().IsOperational())
      {
        CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_DRAWING_OPENED"),
                                                         CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_DRAWING_OPENED"),
                                                         CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_OPENED_MODE"),
                                                         "MODE_CLI");
      }
    }

    /// <summary>
    /// The QVDrawingClose command closes a  QuickView Drawings pane
    /// </summary>
    [CommandMethod("QuickView", "QVDrawingClose", "QVDrawingClose", CommandFlags.Session, "QuickView")]
    public static void QVDrawingClose()
    {
      if (mQuickViewManager != null && mQuickViewManager is DocumentsQuickViewManager)
      {
        mQuickViewManager.CloseQVCtrl();
        mQuickViewManager = null;
      }
    }

    /// <summary>
    /// The QVLayout command opens a new QuickView Layout pane
    /// </summary>
    /// 
    [CommandMethod("QuickView", "QVLayout", "QVLayout", CommandFlags.Session, "QuickView")]
    public static void QVLayout()
    {
      //Only shutdown the QuickView if it is already invoked
      if (mQuickViewManager != null && mQuickViewManager!=LayoutsQuickViewManager.GetInstance())
      {
        mQuickViewManager.CloseQVCtrl();
        mQuickViewManager = null;
      }

      //Only get a new manager if there no other active
      if (mQuickViewManager == null)
      {
        mQuickViewManager = LayoutsQuickViewManager.GetInstance();
      }

      //Get the QuickView dock panel      
      if (mQuickViewManager.QVFrame == null)
      {
        mQuickViewManager.InvokeQVCtrl();
      }

      //Checing the CIP is operator and firing the waypoint

      if (CipUtils.Instance().IsOperational())
      {
        CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_QUICKVIEW_LAYOUT_OPENED"),
                                                         CipUtils.Instance().getMacroString("ACCIP_STATE_QUICKVIEW_LAYOUT_OPENED"),
                                                         CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_QUICKVIEW_OPENED_MODE"),
                                                         "MODE_CLI");
      }
    }

    /// <summary>
    /// The QVLayoutClose command closes a  QuickView Layout pane
    /// </summary>
    [CommandMethod("QuickView", "QVLayoutClose", "QVLayoutClose", CommandFlags.Session, "QuickView")]
    public static void QVLayoutClose()
    {
      if (mQuickViewManager != null && mQuickViewManager is LayoutsQuickViewManager)
      {
        mQuickViewManager.CloseQVCtrl();
        mQuickViewManager = null;
      }
    }

    // 
    // NAVSMOTION command opens the Show Motion pannel
    //
    [CommandMethod("NAVSMOTION", "NAVSMOTION", "NAVSMOTION", CommandFlags.Session, "NAVSMOTION")]
    public static void NAVSMOTION()
    {
      //Only shutdown the QuickView if it is already invoked
      if (mQuickViewManager != null && mQuickViewManager!=ShowMotionManager.GetInstance())
      {
        mQuickViewManager.CloseQVCtrl();
        mQuickViewManager = null;
      }

      //Only get a new manager if there no other active
      if (mQuickViewManager == null)
      {
        mQuickViewManager = ShowMotionManager.GetInstance();
      }

      //Get the QuickView dock panel      
      if (mQuickViewManager.QVFrame == null)
      {
        mQuickViewManager.InvokeQVCtrl();
      }

      //Checing the CIP is operator and firing the waypoint

      if (CipUtils.Instance().IsOperational())
      {
        CipUtils.Instance().WaypointReachedWithStringAtt(CipUtils.Instance().getMacroString("ACCIP_WAYPOINT_SHOWMOTION_OPENED"),
                                                         CipUtils.Instance().getMacroString("ACCIP_STATE_SHOWMOTION_OPENED"),
                                                         CipUtils.Instance().getMacroString("ACCIP_ATTRIBUTE_SHOWMOTION_MODE"),
                                                         "MODE_AUTHORING");
      }
    }

    
    [CommandMethod("NAVSMOTION", "NAVSMOTIONCLOSE", "NAVSMOTIONCLOSE", CommandFlags.Session, "NAVSMOTIONCLOSE")]
    public static void NAVSMOTIONCLOSE()
    {
      DoCloseNavMotion();
    }

    /// <summary>
    /// The 'DownloadManager' AutoCAD command which opens the mlib download balloon window.
    /// </summary>
    [CommandMethod("DOWNLOADMANAGER", "DOWNLOADMANAGER", "DOWNLOADMANAGER", CommandFlags.Modal)]
    public static void DownloadManager()
    {
      if (MLibDownloadUtils.IsMLibDownloading() ||
          MLibDownloadUtils.IsMLibDownloadComplete() ||
          MLibDownloadUtils.IsMLibExtracting())
      {
        MLibDownloadStartBalloon.mDlg.Show();
      }
      else if(MLibDownloadUtils.IsMLibReadyToInstall())
      {
        AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ResxResource.GetString("MLibDownload_COMMAND_COMPLETE"));
      }
      else if(MLibDownloadUtils.IsMLibError())
      {
        //clicking on the error icon in the tray would bring up the auto cad error dialog
        MLibDownloadHelper.MLibDownloadErrorCallback(null, null);
      }
      else
      {
        AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(ResxResource.GetString("MLibDownload_COMMAND_NOJOB"));
      }
    }
   //This is the central point to remove Show Motion pannel
   public static void DoCloseNavMotion()
    {
      //Only shutdown the QuickView pannel if it is active
      if (mQuickViewManager != null && mQuickViewManager is ShowMotionManager)
      {
        mQuickViewManager.CloseQVCtrl();
        mQuickViewManager = null;
      }
      
    }
    /// <summary>
    /// Return whether a quick view manager is currently active
    /// </summary>
    /// <remarks>
    /// The mQuickViewManger instance is set within the QVDrawing command
    /// </remarks>
    public static bool IsQuickViewManagerActive
    {
      get { return mQuickViewManager!=null; }
    }

    /// <summary>
    /// Return the unique reference to the current quick view manager
    /// </summary>
    internal static QuickViewManager QuickViewManager
    {
      get { return mQuickViewManager; }
    }
    [CommandMethod("CutomizationSync", "ONLINESYNC", "ONLINESYNC", CommandFlags.Modal, "ONLINESYNC")]
    public static void SyncMySettings()
    {
      Autodesk.AutoCAD.Windows.Sync.SyncService.SyncMySettings();

    }

    [CommandMethod("CutomizationSync", "ONLINEDOCS", "ONLINEDOCS", CommandFlags.Modal, "ONLINEDOCS")]
    public static void ViewOnlineAccount()
    {
      Autodesk.AutoCAD.Windows.Sync.SyncService.ViewOnlineAccount();
    }

    [CommandMethod("CutomizationSync", "ONLINEOPTIONS", "ONLINEOPTIONS", CommandFlags.Modal, "OptionsDialog_OnlineTab")]
    public static void SyncOptions()
    {
      Autodesk.AutoCAD.Windows.Sync.SyncService.SyncOptions();
    }

    [CommandMethod("CutomizationSync", "ONLINESYNCSETTINGS", "ONLINESYNCSETTINGS", CommandFlags.Modal, "ONLINESYNCSETTINGS")]
    public static void SyncSettings()
    {
      Autodesk.AutoCAD.Windows.Sync.SyncService.SyncSettings();
    }

    //The fileTab command - only displayed when we are in mdi mode
    [CommandMethod("DocumentSwitching", "FileTab", "FileTab", CommandFlags.Modal)]
    public static void DisplayFileTab()
    {
      bool issdidisplay = (short)AcadApp.GetSystemVariable("*SDI") == 1;
      if (issdidisplay == true)
      {
        string msg = ResourceManager.GetString("FileTabNotAllowed");
        AcadApp.DocumentManager.MdiActiveDocument.Editor.WriteMessage(msg);
      }

      if (issdidisplay == false && (short)AcadApp.GetSystemVariable("FILETABSTATE")==0)
      {
         SystemObjects.Variables["FILETABSTATE"].Value = (short)1;
      }
      
    }

    [CommandMethod("DocumentSwitching", "FileTabClose", "FileTabClose", CommandFlags.Modal)]
    public static void CloseFileTab()
    {
      if ((short)AcadApp.GetSystemVariable("FILETABSTATE") == 1)
      {
        SystemObjects.Variables["FILETABSTATE"].Value = (short)0;
      }
      
    }

    [ System.ComponentModel.EditorBrowsable(EditorBrowsableState.Advanced)]
    internal static System.Resources.ResourceManager ResourceManager
    {
      get
      {
        if (object.ReferenceEquals(Commands.resourceMan, null))
        {
          System.Resources.ResourceManager temp = new System.Resources.ResourceManager("Autodesk.AutoCAD.Ribbon.Commands", typeof (Commands).Assembly);
          resourceMan = temp;
        }
        return resourceMan;
      }
    }

    [CommandMethod("InputSearchOptions", "InputSearchOptions", "InputSearchOptions", CommandFlags.Transparent, "InputSearchOptions")]
    public static void InputSearchOptions()
    {
      SearchOptionsDialog optionDialog = new SearchOptionsDialog();
      // Copy settings to dialog
      optionDialog.Options.AutoComplete = CommandLineSettings.Instance.AutoComplete;
      optionDialog.Options.AutoCorrect = CommandLineSettings.Instance.AutoCorrect;
      optionDialog.Options.SupportAutoCorrect = CommandLineSettings.Instance.SupportAutoCorrect;
      optionDialog.Options.DelayTime = CommandLineSettings.Instance.DelayTime;
      optionDialog.Options.MisTypeTimes = CommandLineSettings.Instance.MisTypeTimes;
      optionDialog.Options.RememberMisType = CommandLineSettings.Instance.RememberMisType;
      optionDialog.Options.SearchContent = CommandLineSettings.Instance.SearchContent;
      optionDialog.Options.MidString = CommandLineSettings.Instance.MidString;
      optionDialog.Options.DisplaySysvar = CommandLineSettings.Instance.DisplaySysvar;
      optionDialog.Options.SeparateSysvar = CommandLineSettings.Instance.SeparateSysvar;
      optionDialog.Options.SortByUsage = CommandLineSettings.Instance.SortByUsage;

      foreach (var item in CommandLineSettings.Instance.ContentOrderList)
      {
        optionDialog.Options.ContentItems.Add(new DlgSearchOptions.ContentItem(item.Name, item.Enabled));
      }

      if (AcadApp.ShowModalWindow(optionDialog) != true)
      {
        return;
      }

      // Copy back all settings
      CommandLineSettings.Instance.AutoComplete = optionDialog.Options.AutoComplete;
      CommandLineSettings.Instance.AutoCorrect = optionDialog.Options.AutoCorrect;
      CommandLineSettings.Instance.DelayTime = optionDialog.Options.DelayTime;
      CommandLineSettings.Instance.MisTypeTimes = optionDialog.Options.MisTypeTimes;
      CommandLineSettings.Instance.RememberMisType = optionDialog.Options.RememberMisType;
      CommandLineSettings.Instance.SearchContent = optionDialog.Options.SearchContent;
      CommandLineSettings.Instance.MidString = optionDialog.Options.MidString;
      CommandLineSettings.Instance.DisplaySysvar = optionDialog.Options.DisplaySysvar;
      CommandLineSettings.Instance.SeparateSysvar = optionDialog.Options.SeparateSysvar;
      CommandLineSettings.Instance.SortByUsage = optionDialog.Options.SortByUsage;
      var items = new List<CommandLineSettings.ContentItem>();

      foreach (var item in optionDialog.Options.ContentItems)
      {
        items.Add(CommandLineSettings.ContentItem.CreateWithName(item.Name, item.Enabled));
      }

      CommandLineSettings.Instance.ContentOrderList = items;
    }
  }
}
