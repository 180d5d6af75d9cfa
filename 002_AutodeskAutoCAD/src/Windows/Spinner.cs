/*
 * Implements a numeric up/down control whose look comes from a template that supplies a text box
 * and two repeat buttons. Value is a dependency property clamped by coercion to Minimum and
 * Maximum, and the buttons step it by Increment. Pressing Enter in the text box parses its
 * contents into Value, while losing focus puts the Text property back into the box. Text changes
 * are pushed into the text box through SetText, so Text and Value are separate properties that the
 * control itself never syncs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.Windows
{
    class Spinner : Control
    {
        static Spinner()
        {
            // Points the control at its default style so the template holding the named parts is
            // applied.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Spinner),
                new FrameworkPropertyMetadata(typeof(Spinner)));

            MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(Spinner),
                new PropertyMetadata(0d, OnLimitChanged));
            MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(Spinner),
                new PropertyMetadata(0d, OnLimitChanged));
            // Every write to Value passes through OnCoerceValue. Because Minimum and Maximum both
            // default to 0, Value stays 0 until the limits are set.
            ValueProperty = DependencyProperty.Register("Value", typeof(double), typeof(Spinner),
                new PropertyMetadata(0d, null, OnCoerceValue));
            IncrementProperty = DependencyProperty.Register("Increment", typeof(double), typeof(Spinner),
                new PropertyMetadata(0d));
            // A new Text reruns layout and rendering, and OnTextChanged copies it into the
            // template's text box.
            TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(Spinner),
                new FrameworkPropertyMetadata(string.Empty,
                    FrameworkPropertyMetadataOptions.AffectsMeasure |
                    FrameworkPropertyMetadataOptions.AffectsArrange |
                    FrameworkPropertyMetadataOptions.AffectsRender, OnTextChanged));
            ImageProperty = DependencyProperty.Register("Image", typeof(ImageSource), typeof(Spinner),
                new PropertyMetadata(null));
        }

        static void OnTextChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Before a template is applied there is no text box, so SetText does nothing.
            if ((sender as Spinner) is Spinner spinner && e.NewValue is string text)
                spinner.SetText(text);
        }

        static void OnLimitChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            (sender as Spinner)?.CoerceValue(ValueProperty);
        }

        static object OnCoerceValue(DependencyObject sender, object value)
        {
            if ((sender as Spinner) is not Spinner spinner || value == null)
                return null;

            // Maximum is checked first. With Minimum 0 and Maximum 10, a value of 12 becomes 10,
            // -3 becomes 0 and 4 is kept. If Minimum exceeds Maximum, any value at or above
            // Maximum becomes Maximum.
            if ((double)value >= spinner.Maximum)
                return spinner.Maximum;

            if ((double)value <= spinner.Minimum)
                return spinner.Minimum;

            return value;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // Each named part is optional, and a part that is missing from the template is simply
            // not wired.
            mUpButton = Template.FindName("buttonSpinUp", this) as RepeatButton;
            if (mUpButton != null)
            {
                mUpButton.Click += OnUpButtonClicked;
                // Makes the button square with a side of half the control's Height, so a Height of
                // 24 gives 12 by 12.
                mUpButton.Width = mUpButton.Height = Height / 2d;
            }

            mDownButton = Template.FindName("buttonSpinDown", this) as RepeatButton;
            if (mDownButton != null)
            {
                mDownButton.Click += OnDownButtonClicked;
                mDownButton.Width = mDownButton.Height = Height / 2d;
            }

            mTextBox = Template.FindName("textBox", this) as TextBox;
            if (mTextBox != null)
            {
                // Enter commits the typed text, and leaving the box restores the Text property.
                mTextBox.PreviewKeyDown += OnPreviewKeyDown;
                mTextBox.LostFocus += OnLostFocus;
            }
        }

        public void SetText(string text)
        {
            if(mTextBox != null)
                mTextBox.Text = text;
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public ImageSource Image
        {
            get { return (ImageSource)GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        void OnUpButtonClicked(object sender, RoutedEventArgs e)
        {
            // The sum passes through coercion, so Value 9 with Increment 2 and Maximum 10 gives
            // 10. A RepeatButton raises Click again while held.
            Value = Value + Increment;
        }

        void OnDownButtonClicked(object sender, RoutedEventArgs e)
        {
            Value = Value - Increment;
        }

        void OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Text that does not parse as a double is ignored and Value keeps its old value. Any
            // number that does parse is then clamped by coercion.
            if (e.Key == Key.Return && double.TryParse(mTextBox.Text, out double newValue))
                Value = newValue;
        }

        void OnLostFocus(object sender, RoutedEventArgs e)
        {
            // Replaces the typed contents with Text, not with Value, so unparsed typing is
            // discarded.
            mTextBox.Text = Text;
        }

        /// <summary>
        /// These are assigned once, in the static constructor.
        /// </summary>
        public static DependencyProperty MaximumProperty;
        public static DependencyProperty MinimumProperty;
        public static DependencyProperty IncrementProperty;
        public static DependencyProperty ValueProperty;
        public static DependencyProperty TextProperty;
        public static DependencyProperty ImageProperty;

        TextBox mTextBox;
        RepeatButton mUpButton;
        RepeatButton mDownButton;
    }
}
