/*
 * Parses the product identification XML from InfoCenter once, in a static constructor, into a
 * UPIData record and derives a two-letter language code from the product's locale ID; both are
 * then exposed read-only.
 */
using System;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Runtime;
using System.Xml;

namespace Autodesk.AutoCAD.ExchangeServices
{
  class UPIData
  {
    public string Productline
    {
      get;
      set;
    }

    public string Release
    {
      get;
      set;
    }

    public string Master
    {
      get;
      set;
    }

    public string Build
    {
      get;
      set;
    }
  }

  static class UPIService
  {
    static UPIData mUPIdata = null;
    static string mLanguage = null;

    internal static UPIData UPIData
    {
      get
      {
        return mUPIdata;
      }
    }

    internal static string Language
    {
      get
      {
        return mLanguage;
      }
    }

    static UPIService()
    {
      string xml = Application.InfoCenter.UPIXMLData;

      XmlDocument doc = new XmlDocument();
      // A null resolver keeps LoadXml from fetching any external DTD or entity.
      doc.XmlResolver = null;
      UPIData d = new UPIData();

      try
      {
        doc.LoadXml(xml);

        XmlNode upi = doc.SelectSingleNode("upivalue");

        // Walks downward, not across siblings: each step takes the first child of the current
        // element. Only a nested chain of elements under upivalue is read, and names other than
        // the four known ones are skipped.
        for (XmlElement i = (XmlElement)upi.FirstChild;
          i != null; i = (XmlElement)i.FirstChild)
        {
          String name = i.GetAttribute("name");

          if (name == "productline")
          {
            d.Productline = i.GetAttribute("id");
          }
          else
          {
            if (name == "release")
            {
              d.Release = i.GetAttribute("id");
            }
            else
            {
              if (name == "master")
              {
                d.Master = i.GetAttribute("id");
              }
              else
              {
                if (name == "build")
                {
                  d.Build = i.GetAttribute("id");
                }
              }
            }
          }
        }
      }
      catch (XmlException)
      {
      }

      // Assigned even when the XML is malformed, so values read before the failure are kept and
      // the rest stay null.
      mUPIdata = d;

      CultureInfo ci = new CultureInfo(SystemObjects.DynamicLinker.ProductLcid, true);
      mLanguage = ci.TwoLetterISOLanguageName;
    }
  }
}
