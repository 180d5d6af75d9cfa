using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Text;

namespace Autodesk.AutoCAD.ViewModel.DocumentSwitch
{
  public static class DocumentSwitchUtility
  {
    /// <summary>
    /// Store the extensions list.
    /// </summary>
    private static List<string> extensionList = new List<string>();

    public static int LockIconWidthPlusMargin
    {
      get { return 13; }
    }

    private static int mTabitemMaxWidthWithoutLock = 240;
    public static int TabitemMaxWidthWithLock
    {
      get {
        return TabitemMaxWidthWithoutLock - LockIconWidthPlusMargin; }
    }
    public static int TabitemMaxWidthWithoutLock
    {
      get { return mTabitemMaxWidthWithoutLock; }
      set
      {
        if (value > LockIconWidthPlusMargin &&
            value > TabitemMinWidthWithoutLock)
        {
          mTabitemMaxWidthWithoutLock = value;
        }
      }
    }

    private static int mTabitemMinWidthWithoutLock = 83;
    public static int TabitemMinWidthWithLock
    {
      get
      {
        return TabitemMinWidthWithoutLock - LockIconWidthPlusMargin;
      }
    }
    public static int TabitemMinWidthWithoutLock
    {
      get { return mTabitemMinWidthWithoutLock; }
      set
      {
        if (value > LockIconWidthPlusMargin &&
            value < TabitemMaxWidthWithoutLock)
        {
          mTabitemMinWidthWithoutLock = value;
        }
      }
    }

    public static int ComboboxItemMaxWidth
    {
      get { return 270; }
    }

    public static FontWeight FontWeightValue { get; set; }

    /// <summary>
    /// This function list the extensions that the Document Switch may remove.
    /// </summary>
    public static List<string> ExtensionsToRemoveList()
    {
      if (extensionList.Count == 0)
      {
        extensionList.Add(".dwg");
      }
      return extensionList;
    }

    public static double CalculateFormattedTextWidth(string text)
    {
      if (string.IsNullOrEmpty(text))
        return 0;
      System.Windows.Controls.TextBlock tb =
          new System.Windows.Controls.TextBlock();
      var ft = new FormattedText(
          text,
          System.Globalization.CultureInfo.CurrentCulture,
          tb.FlowDirection,
          new System.Windows.Media.Typeface(tb.FontFamily, tb.FontStyle,
              FontWeightValue, tb.FontStretch),
          tb.FontSize,
          System.Windows.Media.Brushes.White);
      return Math.Ceiling(ft.Width);
    }

    /// <summary>
    /// Truncation of names for a better visual feeling
    /// </summary>
    public static string Truncate(string original, bool isModified,
      int maxWidth, bool isPartial)
    {
      if (string.IsNullOrEmpty(original))
        return "";

      // if the maximum width is negative then return the original.
      if (maxWidth < 0)
        return original;

      string filePath = original;
      // if the file is modified, adds an asterisk at the end.
      if (isModified)
        filePath = filePath + "*";

      string sPartial = "";
      if (isPartial)
      {
        sPartial = " " +
          Windows.ResxResource.GetString(
            "DocSwitch_Partial");
      }
      double partialWidth = CalculateFormattedTextWidth(sPartial);
      double width;
      // If the whole text fits, return it unchanged.
      if ((width = CalculateFormattedTextWidth(filePath + sPartial)) < 
        maxWidth)
      {
        return filePath + sPartial;
      }

      string ellipses = "...";
      // Calculate the number of pixels held in the string ellipses
      double ellipsesWidth =
          CalculateFormattedTextWidth(ellipses);
      int maxWidthMinusDots = maxWidth -
        (int)ellipsesWidth - (int)partialWidth - 8;

      int length1 = filePath.Length / 2;
      int length2 = length1;

      // When true add 1 to length2. Otherwise subtract 1 from length1.
      bool isLastIteration = true;

      string out1, out2;
      out1 = filePath.Substring(0, length1);
      out2 = filePath.Substring(length2, filePath.Length - length2);

      // Number of characters being tested and substracted from the string.
      for (int i = filePath.Length; i > 0; i--)
      {
        // split the string.
        if (isLastIteration)
        {
          if (length2 < (filePath.Length - 1))
            length2++;
          isLastIteration = false;
        }
        else
        {
          if (length1 > 1)
            length1--;
          isLastIteration = true;
        }
        out1 = filePath.Substring(0, length1);
        out2 = filePath.Substring(length2, filePath.Length - length2);
        string temp = out1 + out2;
        if ((width = 
          CalculateFormattedTextWidth(temp)) < maxWidthMinusDots)
          break;
      }

      // build the string
      filePath = string.Concat(out1, ellipses, out2, sPartial);
      return filePath;
    }

    /// <summary>
    /// Truncate with weight override. For tabs that use bold text
    /// </summary>
    public static string Truncate(string original, int maxWidth,
      FontWeight weight)
    {
      FontWeightValue = weight;
      string modifiedText = Truncate(original, false, maxWidth, false);
      // Write Default font style back
      System.Windows.Controls.Label label = new System.Windows.Controls.Label();
      FontWeightValue = label.FontWeight;

      return modifiedText;
    }
  }
}
