/*
 * Settings for searching typed input live in a DlgSearchOptions dependency object, whose property
 * names the XAML binds two-way to check boxes, two text boxes and a reorderable list of content
 * items. The window exposes that object through Options. The Up and Down buttons reorder its
 * ContentItems in place. OK closes with a true DialogResult only after the mistype count and the
 * delay text both parse as shorts within their ranges. Help and F1 open the same help topic, and
 * MultiBooleanOrConverter ORs bound boolean values, skipping unset ones.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.AutoCAD.ViewModel.CommandLine;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public partial class SearchOptionsDialog : Window
    {
        /// <summary>
        /// Created once per dialog and never replaced, so bindings and callers reading Options all
        /// see the same instance.
        /// </summary>
        private DlgSearchOptions mOptions = new DlgSearchOptions();

        public SearchOptionsDialog()
        {
            InitializeComponent();
            DataContext = mOptions;

            // A preview (tunneling) handler sees F1 before the focused child does, so help opens
            // wherever focus is; the key is not marked handled.
            this.PreviewKeyDown += new KeyEventHandler(OnPreviewKeyDown);
        }

        public DlgSearchOptions Options
        {
            get { return mOptions; }
        }

        private void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            if( e.Key == Key.F1 )
            {
                // Passes null sender and args, which the help handler never reads.
                Button_Click_Help(null, null);
            }
        }

        private void Button_Click_Help( object sender, RoutedEventArgs e )
        {
            Internal.Utils.DoHelpForCommand( "InputSearchOptionsDialog" );
        }

        private void Button_Click_OK( object sender, RoutedEventArgs e )
        {
            // Shared by both checks; if the first check fails the method returns, so the flag is
            // still true when the second parse starts.
            bool conversionOK = true;
            short mistypeTimes = 0;
            try
            { mistypeTimes = Int16.Parse( mTypeCountTextBox.Text ); } catch { conversionOK = false; }
            // Accepts 1 to 50 inclusive: "0" and "51" show the error, "50" passes.
            if( !conversionOK || (mistypeTimes < 1 || mistypeTimes > 50) )
            {
                MessageBox.Show( Windows.ResxResource.GetString("CML_Mistypes_Error") );
                mTypeCountTextBox.Focus();
                // Returning leaves the dialog open with DialogResult unset, so the user can
                // correct the value.
                return;
            }

            short delayTime = 0;
            try
            { delayTime = Int16.Parse( mDelayTimeTextBox.Text ); } catch { conversionOK = false; }
            // Accepts 100 to 10000 inclusive: "99" is rejected, "10000" passes.
            if( !conversionOK || (delayTime < 100 || delayTime > 10000) )
            {
                MessageBox.Show( Windows.ResxResource.GetString("CML_Delay_Time_Error") );
                mDelayTimeTextBox.Focus();
                return;
            }

            // Only reached when both values pass; the parsed numbers are only checked here and are
            // not assigned to Options.
            this.DialogResult = true;
            Close();
        }

        private void Button_Click_Up( object sender, RoutedEventArgs e )
        {
            // The cast yields null when nothing is selected or the selection is another type, and
            // the next line returns then.
            DlgSearchOptions.ContentItem itemSelected = mContentListBox.SelectedItem as DlgSearchOptions.ContentItem;
            if( itemSelected == null ) return;
            // Without this guard, IndexOf would return -1 for an item outside this collection.
            if( !Options.ContentItems.Contains( itemSelected ) ) return;

            int index = Options.ContentItems.IndexOf( itemSelected );
            // Index 0 is already the top, so there is nothing to move.
            if( index <= 0 ) return;
            // Move raises a single move notification, so the bound ListBox reorders in place; an
            // item at index 2 goes to 1 and the item at 1 shifts to 2.
            Options.ContentItems.Move( index, index - 1 );
        }

        private void Button_Click_Down( object sender, RoutedEventArgs e )
        {
            DlgSearchOptions.ContentItem itemSelected = mContentListBox.SelectedItem as DlgSearchOptions.ContentItem;
            if( itemSelected == null ) return;
            if( !Options.ContentItems.Contains( itemSelected ) ) return;

            int index = Options.ContentItems.IndexOf( itemSelected );
            // The last item cannot go lower; with 4 items, index 3 returns here.
            if( index >= Options.ContentItems.Count - 1 ) return;
            Options.ContentItems.Move( index, index + 1 );
        }
    }

    /// <summary>
    /// Holds the settings as dependency properties so bindings get change notification. None is
    /// registered with metadata, so booleans start false and shorts start 0 until set.
    /// </summary>
    public class DlgSearchOptions : DependencyObject
    {
        static public readonly DependencyProperty AutoCompleteProperty =
            DependencyProperty.Register( "AutoComplete",
                                         typeof(Boolean),
                                         typeof(DlgSearchOptions) );
      public bool AutoComplete
      {
          get { return (bool)GetValue( AutoCompleteProperty ); }
          set { SetValue( AutoCompleteProperty, value ); }
      }
      static public readonly DependencyProperty AutoCorrectProperty =
          DependencyProperty.Register( "AutoCorrect",
                                       typeof( Boolean ),
                                       typeof( DlgSearchOptions ) );
      public bool AutoCorrect
      {
          get { return (bool)GetValue( AutoCorrectProperty ); }
          set { SetValue( AutoCorrectProperty, value ); }
      }
      static public readonly DependencyProperty SupportAutoCorrectProperty =
          DependencyProperty.Register( "SupportAutoCorrect",
                                       typeof( Boolean ),
                                       typeof(DlgSearchOptions ) );
      public bool SupportAutoCorrect
      {
          get { return (bool)GetValue( SupportAutoCorrectProperty ); }
          set { SetValue( SupportAutoCorrectProperty, value ); }
      }

      static public readonly DependencyProperty RememberMisTypeProperty =
          DependencyProperty.Register( "RememberMisType",
                                       typeof( Boolean ),
                                       typeof(DlgSearchOptions ) );
        public bool RememberMisType
        {
            get { return (bool)GetValue( RememberMisTypeProperty ); }
            set { SetValue( RememberMisTypeProperty, value ); }
        }
        /// <summary>
        /// The TextBox for this value is checked as 1 to 50 when OK is pressed.
        /// </summary>
        static public readonly DependencyProperty MisTypeTimesProperty =
            DependencyProperty.Register( "MisTypeTimes",
                                         typeof( short ),
                                         typeof( DlgSearchOptions ) );
        public short MisTypeTimes
        {
            get { return (short)GetValue( MisTypeTimesProperty ); }
            set { SetValue( MisTypeTimesProperty, value ); }
        }
        static public readonly DependencyProperty DisplaySysvarProperty =
            DependencyProperty.Register( "DisplaySysvar",
                                         typeof( Boolean ),
                                         typeof( DlgSearchOptions ) );
        public bool DisplaySysvar
        {
            get { return (bool)GetValue( DisplaySysvarProperty ); }
            set { SetValue( DisplaySysvarProperty, value ); }
        }
        static public readonly DependencyProperty SeparateSysvarProperty =
            DependencyProperty.Register( "SeparateSysvar",
                                         typeof( Boolean ),
                                         typeof(DlgSearchOptions ) );
        public bool SeparateSysvar
        {
            get { return (bool)GetValue( SeparateSysvarProperty ); }
            set { SetValue( SeparateSysvarProperty, value ); }
        }

        static public readonly DependencyProperty MidStringProperty =
            DependencyProperty.Register( "MidString",
                                         typeof(Boolean),
                                         typeof(DlgSearchOptions) );
        public bool MidString
        {
            get { return (bool)GetValue( MidStringProperty ); }
            set { SetValue( MidStringProperty, value ); }
        }

        /// <summary>
        /// The TextBox for this value is checked as 100 to 10000 when OK is pressed.
        /// </summary>
        static public readonly DependencyProperty DelayTimeProperty =
            DependencyProperty.Register( "DelayTime",
                                         typeof( short ),
                                         typeof( DlgSearchOptions ) );
        public short DelayTime
        {
            get { return (short)GetValue( DelayTimeProperty ); }
            set { SetValue( DelayTimeProperty, value ); }
        }
        static public readonly DependencyProperty SortByUsageProperty =
            DependencyProperty.Register( "SortByUsage",
                                         typeof( Boolean ),
                                         typeof( DlgSearchOptions ) );
        public bool SortByUsage
        {
            get { return (bool)GetValue( SortByUsageProperty ); }
            set { SetValue( SortByUsageProperty, value ); }
        }
        static public readonly DependencyProperty SearchContentProperty =
            DependencyProperty.Register( "SearchContent",
                                         typeof( Boolean ),
                                         typeof( DlgSearchOptions ) );
        public bool SearchContent
        {
            get { return (bool)GetValue( SearchContentProperty ); }
            set { SetValue( SearchContentProperty, value ); }
        }
        /// <summary>
        /// Read-only reference: callers fill or clear this one collection rather than replace it,
        /// since the ListBox binds to it and its order is the content order shown.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ContentItem>
            mContentItems = new System.Collections.ObjectModel.ObservableCollection<ContentItem>();
        public System.Collections.ObjectModel.ObservableCollection<ContentItem> ContentItems
        {
            get { return mContentItems; }
        }

        /// <summary>
        /// Plain properties without change notification: the check box writes Enabled back, but
        /// changes made in code after display are not pushed to the list.
        /// </summary>
        public class ContentItem
        {
            public ContentItem( string name, bool enabled )
            {
                Name = name;
                Enabled = enabled;
            }
            public string Name { get; set; }
            public bool Enabled { get; set; }
        }
    }

    /// <summary>
    /// Returns true as soon as any bound value is true; null and DependencyProperty.UnsetValue
    /// (unresolved bindings) are skipped. A null array, an empty one or all false gives false; for
    /// example {false, Unset, true} gives true. Any other value must be a bool, since the cast
    /// throws otherwise.
    /// </summary>
    class MultiBooleanOrConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if( values == null )
            {
                return false;
            }

            foreach( object b in values )
            {
                if( b == null || b == DependencyProperty.UnsetValue )
                    continue;

                if( (bool)b )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Only usable in one-way bindings, because converting back always throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
