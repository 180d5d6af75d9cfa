using System;
using System.Windows;
using Autodesk.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.Internal.Windows;

namespace Autodesk.AutoCAD.Windows
{
  /// <summary>
  /// Represents the Help information of a particular command/control.
  /// </summary>
  /// <remarks>
  /// Associating help information to a command has the following priorty ranking:
  /// 1. Help customization in tooltip content
  /// 2. RibbonItem
  /// 3. First item of Split buttons
  /// </remarks>
  internal class HelpInformation
  {
    string mHelpSource;
    string mHelpTopic;

    /// <summary>
    /// Initializes a new instance of the HelpInformation class.
    /// </summary>
    public HelpInformation(object sender)
    {
      Parse(sender);
    }

    public string Source { get { return mHelpSource; } }

    public string Topic { get { return mHelpTopic; } }

    private bool IsValid()
    {
      return !string.IsNullOrEmpty(mHelpSource) || !string.IsNullOrEmpty(mHelpTopic);
    }

    private void Parse (object sender)
    {
      RibbonItem ri = null;
      ToolTip rt = sender as ToolTip;
      if (rt != null)
      {
        ri = rt.DataContext as RibbonItem;
      }
      else
      {
        ri = sender as RibbonItem;
      }

      if (rt != null)
      {
        mHelpSource = (rt.HelpSource == null) ? string.Empty : rt.HelpSource.OriginalString;
        mHelpTopic = rt.HelpTopic;
        if (!IsValid() && (rt.Content is DependencyObject))
        {
          Uri oHelpSource = ((DependencyObject)rt.Content).GetValue(ToolTipHelpService.HelpSourceProperty) as Uri;
          if (oHelpSource != null)
          {
            mHelpSource = oHelpSource.OriginalString;
          }
          mHelpTopic = ((DependencyObject)rt.Content).GetValue(ToolTipHelpService.HelpTopicProperty) as string;
        }
      }
      if (!IsValid() && ri != null)
      {
        mHelpSource = (ri.HelpSource == null) ? string.Empty : ri.HelpSource.OriginalString;
        mHelpTopic = ri.HelpTopic;
      }

      if (!IsValid())
      {
        // Now do the split button case
        if (ri is RibbonSplitButton)
        {
          RibbonSplitButton rsb = ri as RibbonSplitButton;
          RibbonCommandButton rcb = (rsb.Current != null) ? rsb.Current as RibbonCommandButton : null;
          if (rcb == null && rsb.Items.Count >0)
          {
            rcb = rsb.Items[0] as RibbonCommandButton;
          }
          if (rcb != null && rcb.ToolTip != null)
          {
            var hi = new HelpInformation(rcb.ToolTip);
            mHelpSource = hi.Source;
            mHelpTopic = hi.Topic;
            return;
          }
        }
        else if (ri is ApplicationMenuItem)
        {
          mHelpSource = (ri.HelpSource == null) ? string.Empty : ri.HelpSource.OriginalString;
          mHelpTopic = GetTopicFromMacro(((ApplicationMenuItem)ri).CommandParameter as string);
        }
      }
    }

    public static string GetTopicFromMacro(string macro)
    {
      string mHelpTopic = string.Empty;

      // Parse help topic from macro
      // If the macro starts with '$', we need to get the return value of local macro
      if (!string.IsNullOrEmpty(macro) && macro.StartsWith("$"))
      {
        string localMacroResult = Autodesk.AutoCAD.ApplicationServices.Core.Application.EvaluateDiesel(macro);
        // the return string should be in the format of $M=ACVALUES
        if (localMacroResult != null && localMacroResult.StartsWith("$M="))
        {
          mHelpTopic = ExtractFirstWord(localMacroResult.Substring(3)); //skip "$M="
        }
      }
      else
      {
        mHelpTopic = ExtractFirstWord(macro);
      }
      return mHelpTopic;
    }

    /// <summary>
    /// Extract the first word within a string
    /// </summary>
    /// <param name="macro">the string to extract a word from</param>
    /// <returns>the first word in a string, null if a word couldnt be extracted</returns>
    private static string ExtractFirstWord(string macro)
    {
      if (string.IsNullOrEmpty(macro))
      {
        return null;
      }
      int iStart = -1;
      int iEnd = -1;
      for ( int i = 0; i < macro.Length; i++)
      {
        // A control code before the word, such as the ^C of "^C^C_line", is not part of it.
        if (macro[i] == '^' && iStart == -1)
        {
          i++;
          continue;
        }
        if (Char.IsLetterOrDigit(macro[i]) ||
            macro[i] == '-' ||
            (macro[i] == '_' && iStart != -1))
        {
          if (iStart == -1)
          {
            iStart = i;
          }
          iEnd = (i+1);
        }
        else if (iEnd != -1)
        {
          break;
        }
      }
      if (iStart ==- 1 || iEnd == -1)
      {
        return null;
      }
      return macro.Substring(iStart, iEnd - iStart);
    }
  }
}
