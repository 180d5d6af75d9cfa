/*
 * Carries the data for one info balloon: an ID, an app name and a title. It also holds either a
 * main message, a detail message and an image, or a XAML fragment. The image comes as a URI or as
 * an ImageSource, depending on the constructor. The constructor chosen also sets UseXaml, and the
 * read-only properties expose whatever that constructor filled; fields it did not set stay null.
 */
using System;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows;
using Autodesk.AutoCAD.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal.Windows
{
  /// <summary>
  /// Default event args for all the events. Creates a message that has an xaml fragment
  /// in case XAML is sent in and also has abstracts the image parameter to use
  /// the app internal style or the image supplied.
  /// </summary>
  public class InfoBalloonEventArgs
  {
    /// <summary>
    /// Message form with the image as a URI; ImageSource and XamlFragment stay null.
    /// </summary>
    public InfoBalloonEventArgs(string messageId, string appName, string title, string mainMessage, string detailMessage, System.Uri image)
    {
      this.mMessageId = messageId;
      this.mAppName = appName;
      this.mTitle = title;
      this.mMainMessage = mainMessage;
      this.mDetailMessage = detailMessage;
      this.mImage = image;
      this.mUseXaml = false;
    }

    /// <summary>
    /// Same message form but with a ready ImageSource; Image and XamlFragment stay null.
    /// </summary>
    public InfoBalloonEventArgs(string messageId, string appName, string title, string mainMessage, string detailMessage, System.Windows.Media.ImageSource image)
    {
      this.mMessageId = messageId;
      this.mAppName = appName;
      this.mTitle = title;
      this.mMainMessage = mainMessage;
      this.mDetailMessage = detailMessage;
      this.mImageSource = image;
      this.mUseXaml = false;
    }

    /// <summary>
    /// XAML form: the only constructor that sets UseXaml to true, and MainMessage, DetailMessage
    /// and both image properties stay null.
    /// </summary>
    public InfoBalloonEventArgs(string messageId, string appName, string title, string xaml)
    {
      this.mMessageId = messageId;
      this.mAppName = appName;
      this.mTitle = title;
      this.mXamlFragment = xaml;
      this.mUseXaml = true;
    }

    private string mMessageId;
    private string mAppName;
    private string mTitle;
    private string mMainMessage;
    private string mDetailMessage;
    private string mXamlFragment;
    private System.Uri mImage;
    private System.Windows.Media.ImageSource mImageSource;
    private bool mUseXaml;

    public string MessageID
    {
      get
      {
        return mMessageId;
      }
    }

    public string AppName
    {
      get
      {
        return mAppName;
      }
    }

    public string Title
    {
      get
      {
        return mTitle;
      }
    }

    public string MainMessage
    {
      get
      {
        return mMainMessage;
      }
    }

    public string DetailMessage
    {
      get
      {
        return mDetailMessage;
      }
    }

    public string XamlFragment
    {
      get
      {
        return mXamlFragment;
      }
    }

    public System.Uri Image
    {
      get
      {
        return mImage;
      }
    }

    /// <summary>
    /// Tells a consumer which set of properties to read: true only for the XAML constructor, false
    /// for both message forms.
    /// </summary>
    public bool UseXaml
    {
      get
      {
        return mUseXaml;
      }
    }

    public ImageSource ImageSource
    {
      get
      {
        return mImageSource;
      }
    }
  }
}
