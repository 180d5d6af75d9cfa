/*
 * Offers one hatch or gradient pattern as a suggestion. The constructor snapshots the pattern name
 * and the current fill system variables into HatchSettings. Both the icon and the tooltip
 * thumbnail pass those settings to the same image converter. Choosing the item yields a command
 * string that selects the pattern and starts the hatch or gradient command.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.GraphicsSystem;
using Autodesk.Windows.ToolBars;
using Util = Autodesk.AutoCAD.Ribbon.Util;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
  internal class HatchContentHintItem : DwgContentHintItem
  {
    #region Public constructors

    public HatchContentHintItem(string patternName)
    {
      this.Name = this.GenerateName(patternName);
      this.Value = patternName;
      // Settings are read once here, so later system-variable changes do not refresh an existing
      // item's previews.
      this.HatchSettings = this.GetHatchItemContentData(patternName);
    }

    #endregion

    #region Public properties

    /// <summary>
    /// Six slots hold the name, HPDOUBLE, GFANG, GFSHIFT and two colors; slots 2 to 5 stay null for
    /// non-gradient patterns.
    /// </summary>
    public object[] HatchSettings { get; set; }

    #endregion

    #region Methods

    protected override ImageSource GetObjectThumbnail()
    {
      HatchAllPatternImageConverter converter = new HatchAllPatternImageConverter();
      // Differs from CreateItemIcon only in the converter parameter, 160 here against 28.
      return converter.Convert(this.HatchSettings, null, 160, (System.Globalization.CultureInfo)null) as ImageSource;
    }
    
    protected override ImageSource CreateItemIcon()
    {
      HatchAllPatternImageConverter converter = new HatchAllPatternImageConverter();
      return converter.Convert(this.HatchSettings, null, 28, null) as ImageSource;
    }

    private object[] GetHatchItemContentData(string name)
    {
      object[] data = new object[6];

      // Hatch pattern name.
      data[0] = name;
      // "HPDOUBLE"
      data[1] = Util.GetSysVarSafely<short>("HPDOUBLE", 0) != 0;

      if (HatchPatterns.Instance.GradientPatterns.Contains(name))
      {
        // "GFANG"
        data[2] = Util.GetSysVarSafely<double>("GFANG", 0.0);
        // "GFSHIFT"
        data[3] = (Util.GetSysVarSafely<short>("GFSHIFT", 0) == 0) ? false : true;
        // "GFCLR1"
        Autodesk.AutoCAD.Colors.Color firstColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
        // Falls back to black when the variable can't be read or holds no color; GFCLR2 below
        // falls back to white the same way.
        if (!CMLContentSearchPreviews.GetColorFromSysvarSettings("GFCLR1", ref firstColor) || firstColor.IsNone)
          firstColor = Autodesk.AutoCAD.Colors.Color.FromRgb(0, 0, 0);
        data[4] = firstColor;

        // "GFCLR2"
        Autodesk.AutoCAD.Colors.Color secondColor = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255);
        if (!CMLContentSearchPreviews.GetColorFromSysvarSettings("GFCLR2", ref secondColor) || secondColor.IsNone)
          secondColor = Autodesk.AutoCAD.Colors.Color.FromRgb(255, 255, 255);
        data[5] = secondColor;
      }

      return data;
    }
    
    protected override string ToolTipFooter
    {
      get { return ResxResource.GetString("Cml_ContentSearch_ToolTipFooter_Hatch"); }
    }

    protected override string NamePrefix
    {
      get { return ResxResource.GetString("Cml_ContentSearch_NamePrefix_Hatch"); }
    }

    public override string GetCommandExecutableString()
    {
      // IndexOf is zero-based while GFNAME counts from 1, so the first gradient pattern gives
      // "_GFNAME 1\n_GRADIENT".
      int gradientIndex = HatchPatterns.Instance.GradientPatterns.IndexOf(this.Value);
      if (gradientIndex >= 0)
        return String.Format("\u0003\u0003_GFNAME {0}\n_GRADIENT", gradientIndex + 1);

      // Any other pattern is chosen by name: ANSI31 gives "_HPNAME ANSI31\n_HATCH" after the two
      // Ctrl+C characters.
      return String.Format("\u0003\u0003_HPNAME {0}\n_HATCH", this.Value);
    }

    #endregion
  }
}
