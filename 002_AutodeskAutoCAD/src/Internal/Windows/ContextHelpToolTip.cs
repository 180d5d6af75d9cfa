using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Windows.Data;
using Autodesk.Private.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
    public class ContextHelpToolTip : AcadToolTip
    {
        /// <summary>
        /// Identifies the BasicContent dependency property.
        /// </summary>
        public static readonly DependencyProperty BasicContentProperty;

        /// <summary>
        /// Identifies the HelpSource dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpSourceProperty;

        /// <summary>
        /// Identifies the HelpId dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpIdProperty;

        /// <summary>
        /// Identifies the HelpPrefix dependency property.
        /// </summary>
        public static readonly DependencyProperty HelpPrefixProperty;

        /// <summary>
        /// Identifies the ShowHelp dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowHelpProperty;

        /// <summary>
        /// Identifies the ShowF1HelpString dependency property.
        /// </summary>        
        public static readonly DependencyProperty ShowF1HelpStringProperty;

        /// <summary>
        /// Identifies the HelpContent dependency property.
        /// For internal use only.
        /// </summary>        
        internal static readonly DependencyProperty HelpContentProperty;

        /// <summary>
        /// Identifies the BasicContentMargin dependency property.
        /// For internal use only.
        /// </summary>        
        internal static readonly DependencyProperty BasicContentMarginProperty;

        //Overrides the default style key with our own.
        static ContextHelpToolTip()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ContextHelpToolTip), new FrameworkPropertyMetadata(typeof(ContextHelpToolTip)));

            FrameworkPropertyMetadata meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = null;
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            BasicContentProperty = DependencyProperty.Register("BasicContent", typeof(object), typeof(ContextHelpToolTip), meta);

            meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = null;
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            HelpIdProperty = DependencyProperty.Register("HelpId", typeof(string), typeof(ContextHelpToolTip), meta);

            meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = null;
            meta.AffectsMeasure = true;
            meta.Inherits = false;

            HelpPrefixProperty = DependencyProperty.Register("HelpPrefix", typeof(string), typeof(ContextHelpToolTip), meta, new ValidateValueCallback(IsValidHelpPrefix));


            meta = new FrameworkPropertyMetadata();
            try
            {
                meta.DefaultValue = new Uri("AcDialogToolTips;Component/DialogToolTips.xaml", UriKind.Relative);
            }
            catch
            {
                meta.DefaultValue = null;
            }
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            HelpSourceProperty = DependencyProperty.Register("HelpSource", typeof(Uri), typeof(ContextHelpToolTip), meta);

            meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = null;
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            HelpContentProperty = DependencyProperty.Register("HelpContent", typeof(object), typeof(ContextHelpToolTip), meta);

            meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = true;
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            ShowHelpProperty = DependencyProperty.Register("ShowHelp", typeof(bool), typeof(ContextHelpToolTip), meta);

            meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = true;
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            ShowF1HelpStringProperty = DependencyProperty.Register("ShowF1HelpString", typeof(bool), typeof(ContextHelpToolTip), meta);

            meta = new FrameworkPropertyMetadata();
            meta.DefaultValue = new Thickness(5);
            meta.AffectsMeasure = true;
            meta.Inherits = false;
            BasicContentMarginProperty = DependencyProperty.Register("BasicContentMargin", typeof(Thickness), typeof(ContextHelpToolTip), meta);
        }

        /// <summary>
        /// Callback method for HelpPrefix dependency property.
        /// </summary>

        private static bool IsValidHelpPrefix(object value)
        {
            string sPrefix = value as string;
            return ((!string.IsNullOrEmpty(sPrefix) && (sPrefix.Length == 4)) || true);
        }

        /// <summary>
        /// Create a new instance of ContextHelpToolTip
        /// </summary>
        public ContextHelpToolTip()
        {
            Binding binding = new Binding("IsEnabled");
            binding.Source = ComponentManager.ToolTipSettings;
            this.SetBinding(ContextHelpToolTip.ShowHelpProperty, binding);
            this.Loaded += new RoutedEventHandler(ContextHelpToolTip_Loaded);
        }

        /// <summary>
        /// Called when the content on the context help tool tip is loaded.
        /// </summary>
        private void ContextHelpToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            if (null == mParentToolTip)
                return;

            if ((this.BasicContent == null))
            {
                if (string.IsNullOrEmpty(HelpId) || !ShowHelp)
                {
                    mParentToolTip.IsOpen = false;
                    return;
                }
            }


            if (null == mHelpContent)
            {
                mHelpContent = new ContentSource();
            }

            mHelpContent.UriSource = this.HelpSource;

            mHelpContent.SourceKey = string.IsNullOrEmpty(HelpPrefix)
                    ? // create a key that looks like:   "DlgDiscardLocalChanges"
                      this.HelpId
                    : // create a key that looks like:   "XREF_DlgDiscardLocalChanges"
                      this.HelpPrefix + "_" + this.HelpId;

            mHelpContent.LoadContent();

            if ((this.BasicContent == null) && (mHelpContent.Content == null))
            {
                mParentToolTip.IsOpen = false;
                return;
            }
            this.HelpContent = mHelpContent.Content;


            // Use different value BasicContentMargin for the different situations
            // On OS lower than Vista, we need to show the tool tip with the original margin.
            // Otherwise, we'll narrow the margin to (5, 1, 5, 4) because the styles on OS which greater or equal to Vista has more space to use.

            if (Environment.OSVersion.Version.Major >= 6 && // Only care on OS that greater or equal to Vista(Vista's version code is 6)
                BasicContent != null && (BasicContent is string))
            {
                if (mHelpContent.Content == null || ShowHelp == false)
                {
                    this.BasicContentMargin = new Thickness(5, 1, 5, 4);
                    return;
                }
            }
            BasicContentMargin = new Thickness(5);
        }
        /// <summary>
        /// Called when the visual parent changes.
        /// </summary>
        /// <param name="oldParent">The old visual parent of this control.</param>
        protected override void OnVisualParentChanged(DependencyObject oldParent)
        {
            base.OnVisualParentChanged(oldParent);

            DependencyObject parent = this;
            ToolTip aToolTip = null;

            do
            {
                parent = VisualTreeHelper.GetParent(parent);
                aToolTip = parent as ToolTip;

            } while (null == aToolTip && null != parent);

            mParentToolTip = aToolTip;
        }

        /// <summary>
        /// Gets or sets the BasicContent of the ContextHelpToolTip.
        /// </summary>
        public object BasicContent
        {
            get { return (object)GetValue(BasicContentProperty); }
            set { SetValue(BasicContentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HelpPrefix for the help files.
        /// </summary>
        public string HelpPrefix
        {
            get { return (string)GetValue(HelpPrefixProperty); }
            set { SetValue(HelpPrefixProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HelpId for the help files.
        /// </summary>
        public string HelpId
        {
            get { return (string)GetValue(HelpIdProperty); }
            set { SetValue(HelpIdProperty, value); }
        }

        /// <summary>
        /// Gets or sets the HelpSource for the help files.
        /// </summary>
        public Uri HelpSource
        {
            get { return (Uri)GetValue(HelpSourceProperty); }
            set { SetValue(HelpSourceProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to enable Help on ContextHelpToolTip or not.
        /// </summary>
        public bool ShowHelp
        {
            get { return (bool)GetValue(ShowHelpProperty); }
            set
            {
                SetValue(ShowHelpProperty, value);
            }
        }

        /// <summary>
        /// Gets or sets whether to show the F1 help string on the ToolTip.
        /// </summary>
        public bool ShowF1HelpString
        {
            get { return (bool)GetValue(ShowF1HelpStringProperty); }
            set
            {
                SetValue(ShowF1HelpStringProperty, value);
            }
        }

        internal object HelpContent
        {
            get { return (object)GetValue(HelpContentProperty); }
            set { SetValue(HelpContentProperty, value); }
        }

        internal Thickness BasicContentMargin
        {
            get { return (Thickness)GetValue(BasicContentMarginProperty); }
            set { SetValue(BasicContentMarginProperty, value); }
        }

        private ToolTip mParentToolTip = null;
        private ContentSource mHelpContent = null;
    }
}
