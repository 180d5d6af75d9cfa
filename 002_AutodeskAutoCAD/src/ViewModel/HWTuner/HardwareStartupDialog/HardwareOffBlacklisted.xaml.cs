/*
 * Code-behind for the dialog shown when the graphics hardware is blacklisted. The constructor
 * closes the window when the base view model raises ViewShouldClose. On load, it fills the product
 * and company names into the title, the heading, the supplemental text and the hyperlink text.
 */
using System.Windows;

namespace Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog
{
    /// <summary>
    /// Interaction logic for HardwareOffBlacklisted.xaml
    /// </summary>
    public partial class HardwareBlacklisted : Window
    {
        /// <summary>
        /// Constructor for dialog.
        /// </summary>
        public HardwareBlacklisted()
        {
            InitializeComponent();

			// Attach event handler inside code-behind  
			if ( DataContext != null )
			{
				// The XAML creates the view model as the DataContext inside InitializeComponent,
				// so it is available here.
				var model = this.DataContext as HardwareDialogViewModel;
				model.ViewShouldClose += new System.EventHandler(ViewModel_ViewShouldClose);
			}
        }

		/// <summary>
		/// The view model is telling the window to close itself, so we do it.
		/// </summary>
		void ViewModel_ViewShouldClose(object sender, System.EventArgs e)
		{
			Close();
		}

        /// <summary>
        /// Final loading step for setting up the view stuff
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            
			string product = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.Product;
			string CompanyName = Autodesk.AutoCAD.DatabaseServices.HostApplicationServices.Current.CompanyName;
			CompanyName = CompanyName.Replace( Autodesk.AutoCAD.Windows.ResxResource.GetString("AdskCompanyType"), "");

			// Supplemental - "Preview only. You get limited functionality, and can't save views."
			this.mSupplementalText.Text = Autodesk.AutoCAD.Ribbon.HideableDialogSettingsDialog.HideableNonTaskDialogStrings.GetString( "HWOff_Preview" );
			// Setting Text above replaces the inlines with a single Run, so ReplaceText finds the
			// localized text in it.
			Dialogs.ReplaceText( this.mSupplementalText, new string[] { "%PRODUCTNAME%", "%COMPANYNAME%" }, new string[] { product, CompanyName} );

			// Title
			this.mTitleText.Text = this.mTitleText.Text.Replace("%PRODUCTNAME%", product);
			this.Title = this.Title.Replace("%PRODUCTNAME%", product);

			// Info
			this.mAGXHyperlinkText.Text = this.mAGXHyperlinkText.Text.Replace("%COMPANYNAME%", CompanyName);
        }
    }
}
