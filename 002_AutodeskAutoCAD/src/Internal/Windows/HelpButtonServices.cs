using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Windows;
using System.Security.Principal;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Autodesk.AutoCAD.Windows;
using System.Windows.Controls;
using System.Web;
using Autodesk.AutoCAD.Internal;
using System.Windows.Input;

namespace Autodesk.AutoCAD.Internal.Windows
{
   /// <summary>
   /// 
   ///  This class updates the Help Button dropdown.  When the Help Button is clicked
   ///  we modify the display based on whether the user has zero or nonzero documents opened.
   /// 
   /// </summary>
   internal static class HelpButtonServices
   {
      static bool mbIsZeroDoc;
      static bool mbPurchaseOrActivateTrial_Added;

      public class POATCommand : ICommand
      {
         public bool CanExecute(object parameter)
         {
            return true;
         }
         event EventHandler _canExecuteChanged;
         public event EventHandler CanExecuteChanged
         {
            add { _canExecuteChanged += value; }
            remove { _canExecuteChanged -= value; }
         }
         public void Execute(object parameter)
         {
            Utils.ShowPADialog();
         }
      }

      /// <summary>
      /// 
      /// Called at application startup time after the RibbonContent
      /// has been set up.
      /// Loads up the appropriate Help Button based on number of documents
      ///
      /// </summary>
      public static void Initialize()
      {
         mbIsZeroDoc = (Application.DocumentManager.Count == 0);
         LoadHelpButton(mbIsZeroDoc);
         Autodesk.Windows.ComponentManager.HelpButton.DropDownOpened += HelpButton_DropDownOpened;
         Application.DocumentManager.DocumentActivated += DocumentManager_DocumentActivated;
         Application.DocumentManager.DocumentToBeDestroyed += DocumentManager_DocumentToBeDestroyed;
      }

     
      /// <summary>
      /// 
      /// Code modified from the Qat button.  Module level flag mbIsZeroDoc keeps track of what state the
      /// Help Button is in. Method can be called with the same state over and over again.
      /// Live help button state changes are accomplished by calling this method and passing
      /// in the flag that causes the Help button to show its state 
      /// 
      /// </summary>
      private static void LoadHelpButton(bool bZeroDoc)
      {
         //Remove previous state content in Help Button
         ComponentManager.HelpButton.Items.Clear();
         mbPurchaseOrActivateTrial_Added = false;

         //Add appropriate list of commands
         //(menu items, command handlers, and commandnames accessibles through Help Button).
         RibbonItemCollection cgHelpButtonItems = bZeroDoc
            ? RibbonContent.ZeroDocHelpButton
            : RibbonContent.NonZeroDocHelpButton;
         foreach (RibbonItem riItem in cgHelpButtonItems)
         {
            ComponentManager.HelpButton.Items.Add(riItem);
         }

         //Add additional commands from third party apps
         if (!bZeroDoc)
            AppMenuUtilities.LoadThirdPartyMenuItems(ComponentManager.HelpButton.Items, GetHelpButtonKey());
      }

      /// <summary>
      /// 
      /// Called when the user activates a dwg in a multiple doc environment. This will only happen
      /// when there are one or more open docs because the Document Manager does not send this
      /// notification when the newly activated doc is the previously activated doc
      ///
      /// </summary>
      private static void DocumentManager_DocumentActivated(object sender, DocumentCollectionEventArgs e)
      {
         //Load up the nonzero Help Button when we're coming from a zero state
         //This covers a new dwg created from acadtlb.dwt

         if (Application.DocumentManager.Count == 1 && mbIsZeroDoc)
         {
            mbIsZeroDoc = false;
            LoadHelpButton(false);
         }
      }

      /// <summary>
      /// 
      /// We want to replace the Help button with the "zero doc" Help button when the user closes
      /// the last dwg to the acad0 state.
      /// This is also called when the application is shutting down. We need to pass in the 
      /// "zero state" Help button because the Help button enumerators have lost their data,
      /// so have to record this info in the startup event so the correct Help button will
      /// be loaded at shutdown time for profile settings.
      /// 
      /// </summary>
      private static void DocumentManager_DocumentToBeDestroyed(object sender, DocumentCollectionEventArgs e)
      {
         //Exiting the application is one situation where the document level is 1 when we reach this event .
         if (Application.DocumentManager.Count == 1)
         {
            mbIsZeroDoc = true;
            LoadHelpButton(true);
         }

      }

      public static Microsoft.Win32.RegistryKey GetHelpButtonKey()
      {
         string cs = HostApplicationServices.Current.UserRegistryProductRootKey;
         string csCurProfile = (string)(System.Object)Application.GetSystemVariable("CPROFILE");

         cs += "\\Profiles\\" + csCurProfile + "\\Help Button";
         return Microsoft.Win32.Registry.CurrentUser.OpenSubKey(cs);
      }

      static int HelpButton_findItem(string csMenuItem)
      {
          RibbonItemCollection csColItems = ComponentManager.HelpButton.Items;
          for (int i = 0; i < csColItems.Count; i++)
          {
              if (csColItems[i].Id == csMenuItem)
                  return i;
          }
          return -1;
      }

      static void HelpButton_DropDownOpened(object sender, EventArgs e)
      {
         RibbonItemCollection ri = mbIsZeroDoc
            ? RibbonContent.ZeroDocHelpButton
            : RibbonContent.NonZeroDocHelpButton;

         // Remove "Language Packs" link in Help button when language packs are not supported
         // We do the RemoveAt() dynamically because we don't want to allocate a second collection at 
         // load time and the OS language does not change while we are running.
         RibbonItemCollection cgHBItems = (ComponentManager.HelpButton).Items;
         if (!Utils.IsLangPackSupported())
         {
             for (int i=0; i< cgHBItems.Count; i++)
             {
                 if (cgHBItems[i].Id == "AcHelpLanguagePacksDownload")
                     {
                         cgHBItems.RemoveAt(i);
                         break;
                     }
             }
         }

         int nPos = HelpButton_findItem("AcHelpAnalytics");
         if (nPos >= 0)
         {
             int nCIP = HelpButton_findItem("AcHelpCIP");
             if (Utils.IsEduOrEmrLicense())
             {
                 if (nCIP >= 0)
                 {
                     cgHBItems.RemoveAt(nCIP);
                 }
             }
             else
             {
                 cgHBItems.RemoveAt(nPos);
             }
         }

         // Insert Purchase Button
         if (Utils.IsT2P())
         {
             if (mbPurchaseOrActivateTrial_Added == false)
             {

                 ApplicationMenuItem miPOAT = new ApplicationMenuItem();
                 miPOAT.Text = Autodesk.AutoCAD.Windows.ResxResource.GetString("PurchaseOrActivateTrial");
                 miPOAT.ToolTip = "";
                 miPOAT.Id = "AcHelpPurchaseOrActivateTrial";
                 miPOAT.CommandHandler = new POATCommand();

                 for (int pos = 0; pos < cgHBItems.Count; pos++)
                 {
                     if (cgHBItems[pos].Id == "AcHelpSendFeedback")
                     {
                         cgHBItems.Insert(pos + 1, miPOAT);
                         mbPurchaseOrActivateTrial_Added = true;
                         break;
                     }
                 }

                 if (mbPurchaseOrActivateTrial_Added == false) // If add after "Send Feedback" is fail, insert before "About AutoCAD"
                 {
                     for(int pos = 0; pos < cgHBItems.Count; pos++)
                     {
                         if (cgHBItems[pos].Id == "AcHelpAbout")
                         {
                             cgHBItems.Insert(pos, miPOAT);
                             mbPurchaseOrActivateTrial_Added = true;
                             break;
                         }
                     }
                 }

                 if (mbPurchaseOrActivateTrial_Added == false) // Neither button is in the list, insert miPOAT at the bottom 
                 {
                     cgHBItems.Add(miPOAT);
                     mbPurchaseOrActivateTrial_Added = true;
                 }
             }
         }
         else
         {
             if(mbPurchaseOrActivateTrial_Added)
             {
                 for (int i = 0; i < cgHBItems.Count; i++)
                 {
                     if (cgHBItems[i].Id == "AcHelpPurchaseOrActivateTrial")
                     {
                         cgHBItems.RemoveAt(i);
                         break;
                     }
                 }
             }
         }
      }

   }

}
