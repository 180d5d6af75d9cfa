/*
 * Code-behind for the dialog shown when hardware acceleration is off but the hardware is not
 * blacklisted. The constructor links the view model's ViewShouldClose event to closing the window.
 * When the window loads, it fills the product and company placeholders in the title, the heading
 * and the supplemental text.
 */
using System.Windows;

namespace Autodesk.AutoCAD.ViewModel.HWTuner.HardwareStartupDialog
{

    /// <summary>
    /// Interaction logic for HardwareOffNotBlacklisted.xaml
    /// </summary>
    public partial class HardwareOffNotBlacklisted : Window
    {
        /// <summary>
        /// Constructor for the Window, registers the ViewShouldClose event 
        /// and waits for the ViewModel to raise it.
        /// </summary>
        public HardwareOffNotBlacklisted()
        {
            InitializeComponent();

            // Attach event handler inside code-behind  
            if (DataContext != null)
            {
                // The XAML creates the DataContext inside InitializeComponent, so the view model
                // exists by this point.
                var model = this.DataContext as HardwareNotBlacklistedDialogViewModel;
                model.ViewShouldClose += new System.EventHandler(ViewModel_ViewShouldClose);
            }
        }

        // Event triggered by the ViewModel to close this Window.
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
            // The resource string "AdskCompanyType" is removed from the company name, and the
            // shortened name is used for every %COMPANYNAME% placeholder.
            CompanyName = CompanyName.Replace(Autodesk.AutoCAD.Windows.ResxResource.GetString("AdskCompanyType"), "");

	    	// Supplemental - "Preview only. You get limited functionality, and can't save views."
            var run = this.mSupplementalText.Inlines.FirstInline as System.Windows.Documents.Run;
            // If the first inline is not a Run, the Run from the XAML keeps its text and only has
            // its placeholders replaced.
            if (run != null)
            {
				run.Text = Autodesk.AutoCAD.Ribbon.HideableDialogSettingsDialog.HideableNonTaskDialogStrings.GetString("HWOff_Preview");
            }
            // The localized text is put in place first, so any placeholders inside it are also
            // replaced by this call.
            Dialogs.ReplaceText(this.mSupplementalText, new string[] { "%PRODUCTNAME%", "%COMPANYNAME%" }, new string[] { product, CompanyName });
            this.mTitleText.Text = this.mTitleText.Text.Replace("%PRODUCTNAME%", product);
            this.Title = this.Title.Replace("%PRODUCTNAME%", product);
        }
    }
}
