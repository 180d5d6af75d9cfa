#pragma warning disable 1591
using System.Windows;
using Autodesk.Windows;
using System.Windows.Controls;
using Autodesk.AutoCAD.Ribbon;
using System.Resources;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Autodesk.AutoCAD.Windows;
using Autodesk.AutoCAD.Internal.Windows;
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.Internal.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
  /// <summary>
  /// To convert CUI tooltip stings into tooltip UI
  /// </summary>
  public class ToolTipContentSource
  {
    /// <summary>
    /// The xaml file path that contains the tooltip resources.
    /// </summary>
    private Uri mUriSource;

    /// <summary>
    /// The secondary locations where to search for tooltip resources.
    /// The URIs are searched based on the order in this collection.
    /// </summary>
    private Collection<Uri> mAdditionalUriSources;

    /// <summary>
    /// The name of the Xaml resource containing the tooltip content.
    /// </summary>
    private string mSourceKey;

    /// <summary>
    /// A dictionary mapping a specific URI to Resource Dictionary (XAML).
    /// </summary>
    private static Dictionary<Uri, ResourceDictionary> mUriToResourceDictionaryMap;

    /// <summary>
    /// The xaml file path that contains the tooltip resources.
    /// </summary>
    public Uri UriSource { get { return mUriSource; } set { mUriSource = value; } }

    /// <summary>
    /// The secondary locations where to search for tooltip resources.
    /// The URIs are searched based on the order in this collection.
    /// </summary>
    public Collection<Uri> AdditionalUriSources
    {
      get { return mAdditionalUriSources; }
      set { mAdditionalUriSources = value;}
    }

    /// <summary>
    /// The name of the Xaml resource containing the tooltip content.
    /// </summary>
    public string SourceKey { get { return mSourceKey; } set { mSourceKey = value; } }

    /// <summary>
    /// Loads the tooltip content from XAML that defines the tooltip UI content
    /// </summary>
    /// <returns>The content from XAML</returns>
    public object LoadContent()
    {
      // try reading from primary location
      object result = null;
      result = LoadContent(UriSource);
      if (result != null)
        return result;

      // try reading from secondary locations
      Collection<Uri> alternativeUris = AdditionalUriSources;
      if (alternativeUris != null)
      {
        foreach (var alternativeUri in alternativeUris)
        {
          result = LoadContent(alternativeUri);
          if (result != null)
            return result;
        }
      }
      return null;
    }

    /// <summary>
    /// Loads the tooltip content from XAML that defines the tooltip UI content
    /// </summary>
    /// <returns>The content from XAML</returns>
    private object LoadContent(Uri source)
    {
      if (source == null)
        return null;

      ResourceDictionary xamlResource = null;

      // try lookup
      if (mUriToResourceDictionaryMap != null)
        mUriToResourceDictionaryMap.TryGetValue(source, out xamlResource);

      // load if not available
      if (xamlResource == null)
      {
        try
        {
          object xamlObject = null;
          // if the uri is absoluted to the file system, load from fullpath, otherwise, load as resource
          if (source.IsAbsoluteUri && source.IsFile)
          {
            // use non-cached loading for the xaml content file to allow content to be updatable.
            using (System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(source.AbsoluteUri))
            {
              reader.XmlResolver = null;
              xamlObject = System.Windows.Markup.XamlReader.Load(reader);
            }
          }
          else
          {
            xamlObject = System.Windows.Application.LoadComponent(source);
          }
          
          // the source xaml must be a resource dictionary
          xamlResource = xamlObject as ResourceDictionary;

          if (xamlResource == null)
            return null;

          // create lookup map as apropos
          if (mUriToResourceDictionaryMap == null)
            mUriToResourceDictionaryMap = new Dictionary<Uri, ResourceDictionary>();

          mUriToResourceDictionaryMap.Add(source, xamlResource);
        }
        catch
        {
          // XAML may fail to load caused by file not found, malformed Uri/XAML
        }
      }

      if (xamlResource == null)
        return null;

      // fetch content based on key
      if (!string.IsNullOrEmpty(SourceKey) && xamlResource.Contains(SourceKey))
        return xamlResource[SourceKey];

      return null;
    }
  }

  /// <summary>
  /// Utility methods for tooltip
  /// </summary>
  public class ToolTipUtil
  {
    /// <summary>
    /// Load the extenddToolTip from XAML key
    /// </summary>
    /// <param name="uriSource">The source xaml file name. If null or empty, use the default AdditionalUriSources</param>
    /// <param name="uriKey">The key for the object in resource dictionary loaded from the xaml</param>
    /// <returns>Loaded object from the uri key. null if failed to load.  </returns>
    public static object LoadToolTipFromUriKey(string uriSource, string uriKey)
    {
      if (string.IsNullOrEmpty(uriKey))
        return null;

      var toolTipContentSource = new ToolTipContentSource();

      // take care of the extended tooltip content initialized within RibbonData
      toolTipContentSource.AdditionalUriSources = RibbonData.GetDefaultToolTipContentSources();
      if (!string.IsNullOrEmpty(uriSource))
        toolTipContentSource.UriSource = new Uri(uriSource, UriKind.RelativeOrAbsolute);
      toolTipContentSource.SourceKey = uriKey;
      return toolTipContentSource.LoadContent(); ;
    }

    /// <summary>
    /// Creates a RibbonTooltip object and populate its data with information from a CommandItem.
    /// </summary>
    /// <param name="toolTipData">The command item that contains the command properties (CLI, Tag, ExtendedContent</param>
    /// <returns>RibbonTooltip object</returns>
    public static RibbonToolTip CreateToolTip(CommandToolTipData toolTipData)
    {
      if (toolTipData == null)
        return null;

      object extendedContent = null;
      try
      {
        extendedContent = LoadToolTipFromUriKey(toolTipData.ExtendedContentSource, toolTipData.ExtendedContentKey);
      }
      catch (Exception)
      {
      }


      // Create the tooltip from the command item
      // Setup the tooltip's Content
      RibbonToolTip toolTip = extendedContent as RibbonToolTip;
      if (toolTip == null)
      {
        toolTip = new RibbonToolTip();
        // Add the custom UIElement(s) provided by the command item to the tooltip
        toolTip.ExpandedContent = extendedContent;
      }

      SetToolTipData(toolTip, toolTipData);
      return toolTip;
    }

    /// <summary>
    /// Populate the Ribbon tooltip with the data in CommandItem
    /// </summary>
    public static void SetToolTipData(RibbonToolTip tooltip, CommandToolTipData toolTipData)
    {
      if (tooltip == null || toolTipData == null)
        return;

      tooltip.Title = toolTipData.Title;
      tooltip.Command = string.IsNullOrEmpty(toolTipData.CLICommand) ? null : toolTipData.CLICommand;
      tooltip.Content = string.IsNullOrEmpty(toolTipData.BasicContent) ? null : toolTipData.BasicContent;
      tooltip.Shortcut = string.IsNullOrEmpty(toolTipData.Shortcut) ? null : toolTipData.Shortcut;
      tooltip.CustomContent = string.IsNullOrEmpty(toolTipData.UserTag) ? null : toolTipData.UserTag;
      tooltip.IsHelpEnabled = toolTipData.EnableHelp;
      if (!string.IsNullOrEmpty(toolTipData.HelpSource))
        tooltip.HelpSource = new Uri(toolTipData.HelpSource, UriKind.RelativeOrAbsolute);
      tooltip.HelpTopic = toolTipData.HelpTopic;

      // If topic is empty, try to extract help topic from macro
      if (string.IsNullOrEmpty(tooltip.HelpTopic))
      {
        tooltip.HelpTopic = Autodesk.AutoCAD.Windows.HelpInformation.GetTopicFromMacro(toolTipData.Macro);
      }
    }

    /// <summary>
    /// Returns the data for the tooltip of this command item
    /// </summary>
    public static CommandToolTipData GetToolTipData(RibbonCommandItem cmdItem)
    {
      if (cmdItem == null)
        return null;

      if (cmdItem.Tag is RibbonMenuMacro)
        return (cmdItem.Tag as RibbonMenuMacro).ToolTipData;
      else
        return cmdItem.Tag as CommandToolTipData;
    }

    // Create an UriKey from data within a ToolTipData
    public static Autodesk.Windows.UriKey CreateUriKey(CommandToolTipData tooltipData)
    {
      if (tooltipData == null)
        return null;

      if (string.IsNullOrEmpty(tooltipData.ExtendedContentKey))
        return null;

      Uri extendedContentSource = null;
      if (!string.IsNullOrEmpty(tooltipData.ExtendedContentSource))
        extendedContentSource = new Uri(tooltipData.ExtendedContentSource, UriKind.RelativeOrAbsolute);

      return new UriKey(extendedContentSource, tooltipData.ExtendedContentKey);
    }
  }
}
