using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Input;
using System.Windows.Controls;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Windows.InfoCenterAcconn
{
  /// <summary>
  /// Interaction logic for ShorelineNotificationDialog.xaml
  /// Enables displaying a simple, sizebale window with a webbrowser user control
  /// added that can be used to render html. Note that the Close button hides
  /// the window, and closing the window sets the Cancel parameter true so that
  /// the window is just hidden. This allows us to easily redisplay it if it's closed
  /// by the user. A client defined windowtitle is supported via the WindowTitle
  /// dependency property. A client defined url is supported via the DisplayUrl dependency property.
  /// </summary>
  public partial class ShorelineNotificationDialog : System.Windows.Window
  {
    // Property to enable clients to change WindowTitle.
    // Designers recommend that these be public static, readonly, and end in 'Property'
    // See http://msdn.microsoft.com/en-us/library/ms743707.aspx
    public static readonly DependencyProperty WindowTitleProperty =
      DependencyProperty.Register("WindowTitle", typeof(string), typeof(ShorelineNotificationDialog),
      new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty DisplayUrlProperty =
      DependencyProperty.Register("DisplayUrl", typeof(string), typeof(ShorelineNotificationDialog),
      new PropertyMetadata(string.Empty));

    // Property to provide proper close button text
    public static readonly DependencyProperty CloseButtonProperty =
      DependencyProperty.Register("CloseButton", typeof(string), typeof(ShorelineNotificationDialog),
      new PropertyMetadata(string.Empty));

    /// <summary>
    /// Default constructor will display the web browser 
    /// of system default size, hides the window on Escape
    /// and sets the close button text.
    /// </summary>
    public ShorelineNotificationDialog()
    {
      InitializeComponent();
      PreviewKeyDown += new KeyEventHandler(HideOnEscape);
      CloseButton = ResxResource.GetString("RibbonMenuClose");
    }

    /// <summary>
    /// Gets and sets the window title.
    /// </summary>
    public string WindowTitle
    {
      get { return (string)GetValue(WindowTitleProperty); }
      set { SetValue(WindowTitleProperty, value); }
    }

    /// <summary>
    /// Accesses the Url to be displayed in the window
    /// </summary>
    public string DisplayUrl
    {
      get
      {
        return (string)GetValue(DisplayUrlProperty);
      }
      set
      {
        SetValue(DisplayUrlProperty, value);
        webBrowser1.Navigate(DisplayUrl);
      }
    }

    /// <summary>
    /// Sets the close button text from a resource.
    /// </summary>
    public string CloseButton
    {
      get { return (string)GetValue(CloseButtonProperty); }
      set { SetValue(CloseButtonProperty, value); }
    }

    /// <summary>
    /// OnSourceInitized handler to remove icon, size menu when opened.
    /// This event is fired after the managed window to be set as owner
    /// is created, it is safe to use for this purpose.
    /// </summary>
    /// <param name="e"></param>
    protected override void OnSourceInitialized(System.EventArgs e)
    {
      base.OnSourceInitialized(e);
      Win32.RemoveIcon(this);
      Win32.RemoveSizeContextMenu(this);
    }

    ///<summary>
    /// Handle preview escape and hide the window.
    ///</summary>
    private void HideOnEscape(object sender, KeyEventArgs e)
    {
      if (e.Key == Key.Escape)
      {
        Hide();
      }
    }

    private void webBrowser1_MouseUp(object sender, MouseButtonEventArgs e)
    {
    }

    /// <summary>
    /// Event handler. Treat this as a Cancel and hide the window
    /// Reference: http://msdn.microsoft.com/en-US/library/19a6fs3s.aspx
    /// Client can easily reopen a cancelled window.
    /// </summary>
    /// <param name="sender">Close Button</param>
    /// <param name="e">Click Event</param>
    private void OnClose(object sender, RoutedEventArgs e)
    {
      Hide();
    }

    /// <summary>
    /// Treat this as a Cancel and hide the window
    /// </summary>
    /// <param name="sender">Window with a close box</param>
    /// <param name="e">Close event xargs with cancel property</param>
    private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
    {
      e.Cancel = true;
      Hide();
    }
  }

}
