using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// A ToolTip used to display Name, Description, and Detailed Description properties.
    /// 
    /// Example:
    /// <local:NameDescriptionToolTip Title="Window" Preview="window.png" Details="Creates a window on a selected wall. Rotate To define the rotation of the window in the plan view of the model." ShowPreview="true" ShowDetails="true" >
    /// </summary>
    public class NameDescriptionToolTip : AcadToolTip
    {
        /// <summary>
        /// Identifies the Title dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleProperty;

        /// <summary>
        /// Identifies the TitleIsBold dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleIsBoldProperty;

        /// <summary>
        /// Identifies the TitleAlignment dependency property.
        /// </summary>
        public static readonly DependencyProperty TitleAlignmentProperty;

        /// <summary>
        /// Identifies the Preview dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewProperty;

        /// <summary>
        /// Identifies the PreviewSize dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewSizeProperty;

        /// <summary>
        /// Identifies the PreviewStretchDirection dependency property.
        /// </summary>
        public static readonly DependencyProperty PreviewStretchDirectionProperty;

        /// <summary>
        /// Identifies the Details dependency property.
        /// </summary>
        public static readonly DependencyProperty DetailsProperty;

        /// <summary>
        /// Identifies the ShowPreview dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowPreviewProperty;

        /// <summary>
        /// Identifies the ShowDetails dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowDetailsProperty;

        /// <summary>
        /// Identifies the ShowSeparator dependency property.
        /// </summary>
        public static readonly DependencyProperty ShowSeparatorProperty;

        /// <summary>
        /// Identifies the AdjustPreviewSize dependency property.
        /// </summary>

        public static readonly DependencyProperty AdjustPreviewSizeProperty;

        //Overrides the default style key with our own.
        static NameDescriptionToolTip()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(NameDescriptionToolTip), new FrameworkPropertyMetadata(typeof(NameDescriptionToolTip)));


            FrameworkPropertyMetadata metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = "";
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            TitleProperty = DependencyProperty.Register("Title", typeof(string), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = false;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            TitleIsBoldProperty = DependencyProperty.Register("TitleIsBold", typeof(bool), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = TextAlignment.Center;
            metadata.AffectsArrange = true;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            TitleAlignmentProperty = DependencyProperty.Register("TitleAlignment", typeof(TextAlignment), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            PreviewProperty = DependencyProperty.Register("Preview", typeof(ImageSource), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = new Size(128, 128);
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            PreviewSizeProperty = DependencyProperty.Register("PreviewSize", typeof(Size), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = StretchDirection.Both;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            PreviewStretchDirectionProperty = DependencyProperty.Register("PreviewStretchDirection", typeof(StretchDirection), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = "";
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            DetailsProperty = DependencyProperty.Register("Details", typeof(string), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = false;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            ShowPreviewProperty = DependencyProperty.Register("ShowPreview", typeof(bool), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = false;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            ShowDetailsProperty = DependencyProperty.Register("ShowDetails", typeof(bool), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = true;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            ShowSeparatorProperty = DependencyProperty.Register("ShowSeparator", typeof(bool), typeof(NameDescriptionToolTip), metadata);

            metadata = new FrameworkPropertyMetadata();
            metadata.DefaultValue = true;
            metadata.AffectsMeasure = true;
            metadata.Inherits = false;
            AdjustPreviewSizeProperty = DependencyProperty.Register("AdjustPreviewSize", typeof(bool), typeof(NameDescriptionToolTip), metadata);
        }

        /// <summary>
        /// Gets or sets the Title for a ToolTip.
        /// </summary>
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to use Bold font for text in the title.
        /// </summary>
        public bool TitleIsBold
        {
            get { return (bool)GetValue(TitleIsBoldProperty); }
            set { SetValue(TitleIsBoldProperty, value); }
        }

        /// <summary>
        /// Gets or sets the alignment of text in the tool tip title (left, center, or right).
        /// </summary>
        public TextAlignment TitleAlignment
        {
            get { return (TextAlignment)GetValue(TitleAlignmentProperty); }
            set { SetValue(TitleAlignmentProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Preview.
        /// </summary>
        public ImageSource Preview
        {
            get { return (ImageSource)GetValue(PreviewProperty); }
            set { SetValue(PreviewProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PreviewSize for a ToolTip.
        /// </summary>
        public Size PreviewSize
        {
            get { return (Size)GetValue(PreviewSizeProperty); }
            set { SetValue(PreviewSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the PreviewStretchDirection for a ToolTip.
        /// </summary>
        public StretchDirection PreviewStretchDirection
        {
            get { return (StretchDirection)GetValue(PreviewStretchDirectionProperty); }
            set { SetValue(PreviewStretchDirectionProperty, value); }
        }

        /// <summary>
        /// Gets or sets the Details for a ToolTip.
        /// </summary>
        public string Details
        {
            get { return (string)GetValue(DetailsProperty); }
            set { SetValue(DetailsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to show the Preview.
        /// </summary>
        public bool ShowPreview
        {
            get { return (bool)GetValue(ShowPreviewProperty); }
            set { SetValue(ShowPreviewProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to show the Details.
        /// </summary>
        public bool ShowDetails
        {
            get { return (bool)GetValue(ShowDetailsProperty); }
            set { SetValue(ShowDetailsProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to show a separator line between Title and Details area.
        /// </summary>
        public bool ShowSeparator
        {
            get { return (bool)GetValue(ShowSeparatorProperty); }
            set { SetValue(ShowSeparatorProperty, value); }
        }

        /// <summary>
        /// Gets or sets whether to adjust the preview's size.
        /// </summary>
        public bool AdjustPreviewSize
        {
            get { return (bool)GetValue(AdjustPreviewSizeProperty); }
            set { SetValue(AdjustPreviewSizeProperty, value); }
        }
    }
}
