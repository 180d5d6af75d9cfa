/*
 * Loads with the layer manager extension and reopens the palette at startup when the user profile
 * records that it was open at the last quit. It subscribes to system variable changes and to quit.
 * At quit it writes to the profile whether LAYERMANAGERSTATE is 1 and then lets PaletteHost save
 * its own state. TILEMODE is tracked so the quit handler can pass its current value.
 */
using System;
using Runtime = Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Internal;
using System.Resources;
using System.Windows.Forms;
using System.Globalization;

[assembly: Autodesk.AutoCAD.Runtime.ExtensionApplication(typeof(Autodesk.AutoCAD.LayerManager.MyApplication))]

namespace Autodesk.AutoCAD.LayerManager
{
  public class MyApplication : Autodesk.AutoCAD.Runtime.IExtensionApplication
  {
    private const string sShowModeless_ = "ShowModeless";
    private const string sDialogs_ = "Dialogs";
    private const string sLayerManager_ = "LayerManager";
    private bool bTilemode = true;

    public void Terminate()
    {
    }
    public void Initialize()
    {
      using (Form form = new Form())
      {
      }
      // make sure these resources default to english so
      // we can do string comparisons with them
      ResourceManager rm = new ResourceManager(typeof(MainForm));
      string stemp = rm.GetString("panSplitArea_.AccessibleDescription",
        new CultureInfo(Runtime.SystemObjects.DynamicLinker.ProductLcid, true));
      Utils utils = new Utils();
      Autodesk.AutoCAD.ApplicationServices.Core.Application.SystemVariableChanged +=
        new SystemVariableChangedEventHandler(sysvarChanged);
      Autodesk.AutoCAD.ApplicationServices.Core.Application.QuitWillStart +=
        new System.EventHandler(quitWillStart);
      Document docTmp = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
      // A stored ShowModeless of true reissues the LAYER command in the active document; with no
      // active document nothing is sent.
      if (PersistenceStart(false) && docTmp != null)
      {
        docTmp.SendStringToExecute("layer\n", true, false, true);
      }
      try
      {
        // On a runtime exception bTilemode keeps its previous value, which is true at startup.
        bTilemode = (int.Parse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TILEMODE").ToString()) == 1);
      }
      catch (Runtime.Exception ex)
      {
        ex.GetType();
      }
    }

    private void quitWillStart(object sender, System.EventArgs e)
    {
      // The profile flag is written before the palette saves its own state.
      PersistenceStart(true);
      PaletteHost.QuitWillStart(bTilemode);
    }

    /// <summary>
    /// Opens Dialogs/LayerManager under the current profile, creating the LayerManager subsection
    /// if it is absent. Writing stores whether LAYERMANAGERSTATE equals 1, and reading returns the
    /// stored flag, which is false when missing. Any exception is swallowed and false is returned,
    /// so a write always returns false.
    /// </summary>
    private bool PersistenceStart(bool bWrite)
    {
      bool sysVarBol = false;
      try
      {
        using (IConfigurationSection systemRoot = Autodesk.AutoCAD.ApplicationServices.Core.
          Application.UserConfigurationManager.OpenCurrentProfile())
        {
          using (IConfigurationSection dialogRoot = systemRoot.OpenSubsection(sDialogs_))
          {
            IConfigurationSection configLM = null;
            if (dialogRoot.ContainsSubsection(sLayerManager_))
            {
              configLM = dialogRoot.OpenSubsection(sLayerManager_);
            }
            else
            {
              configLM = dialogRoot.CreateSubsection(sLayerManager_);
            }
            // The using covers the whole if/else below, so the subsection is disposed after either
            // branch.
            using (configLM)
            if (bWrite)
            {
              bool bShowModeless = false;
              if (int.Parse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable(
                "LAYERMANAGERSTATE").ToString()) == 1)
              {
                bShowModeless = true;
              }
              configLM.WriteProperty(sShowModeless_, bShowModeless);
            }
            else
            {
              sysVarBol = (bool)configLM.ReadProperty(sShowModeless_, false);
            }
          }
        }
      }
      catch (System.Exception)
      { }
      return sysVarBol;
    }

    private void sysvarChanged(object sender, Autodesk.AutoCAD.ApplicationServices.SystemVariableChangedEventArgs e)
    {
      // Only completed changes are handled, and variables other than these two are ignored.
      if (e.Changed)
      {
        switch (e.Name)
        {
          case "CLEANSCREENSTATE":
            PaletteHost.SendCleanScreen();
            break;
          case "TILEMODE":
            bTilemode = (int.Parse(Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TILEMODE").ToString()) == 1);
            break;
          default:
            break;
        }
      }
    }
  }
}
