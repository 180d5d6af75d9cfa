/*
 * Holds the bindable state of one quick-view thumbnail item as WPF dependency properties: preview
 * image, name text, button images and tooltips, the active, current and has-child flags, and a
 * free payload in CustomData. Each CLR property forwards to GetValue or SetValue on its registered
 * property, so bindings and change notification work through the property system. Level and Index
 * are plain fields fixed by the public constructor. A change to Active is re-raised through the
 * ActiveChanged event from OnPropertyChanged, and setting ImageWidth also recomputes
 * TextBoxMaxWidth.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Animatable makes this a Freezable, so WPF clones it through CreateInstanceCore and copies
    /// only the dependency property values.
    /// </summary>
    internal class QuickViewData : System.Windows.Media.Animation.Animatable
    {
        /// <summary>
        /// No metadata is given here or in the other registrations, so each property starts at its
        /// type default: false for bool, 0.0 for double and null for references.
        /// </summary>
        static public readonly DependencyProperty mHasChildProperty =
            DependencyProperty.RegisterAttached("HasChild", typeof(bool), typeof(QuickViewData));

        public bool HasChild
        {
            get { return (bool)GetValue(mHasChildProperty); }
            set { SetValue(mHasChildProperty, value); }
        }

        static public readonly DependencyProperty mImageProperty =
            DependencyProperty.RegisterAttached("Image", typeof(BitmapSource), typeof(QuickViewData));

        public BitmapSource Image
        {
            get { return (BitmapSource)GetValue(mImageProperty); }
            set { SetValue(mImageProperty, value); }
        }

        static public readonly DependencyProperty mImageToolTipProperty =
            DependencyProperty.RegisterAttached("ImageToolTip", typeof(string), typeof(QuickViewData));

        public string ImageToolTip
        {
            get { return (string)GetValue(mImageToolTipProperty); }
            set { SetValue(mImageToolTipProperty, value); }
        }
        
        /// <summary>
        /// The registered name "Active" is what OnPropertyChanged compares against, so this string
        /// and that check must stay in step or ActiveChanged stops firing.
        /// </summary>
        static public readonly DependencyProperty mActive =
            DependencyProperty.RegisterAttached("Active", typeof(bool), typeof(QuickViewData));

        public bool Active
        {
            get { return (bool)GetValue(mActive); }
            set { SetValue(mActive, value); }
        }


        public delegate void ActiveChangedEventHandler(object sender, EventArgs e);
        /// <summary>
        /// Handlers accumulate in this one multicast delegate through Delegate.Combine; removing a
        /// handler that was never added leaves the delegate unchanged.
        /// </summary>
        private ActiveChangedEventHandler mActiveChangedHandler = null;
        public event ActiveChangedEventHandler ActiveChanged 
        {
            add { mActiveChangedHandler = (ActiveChangedEventHandler)Delegate.Combine(mActiveChangedHandler, value); }
            remove { mActiveChangedHandler = (ActiveChangedEventHandler)Delegate.Remove(mActiveChangedHandler, value); }
        }

        /// <summary>
        /// Runs after any dependency property on this object changes its effective value, so
        /// setting Active to the value it already holds raises nothing.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {           
            base.OnPropertyChanged(e);
            if (e.Property.Name == "Active")
            {
                // Handlers get empty EventArgs and must read Active themselves to learn the new
                // value, which is already stored by this point.
                if (mActiveChangedHandler != null)
                    mActiveChangedHandler(this, new EventArgs());
            }
        }

        static public readonly DependencyProperty mCurrent =
            DependencyProperty.RegisterAttached("Current", typeof(bool), typeof(QuickViewData));

        public bool Current
        {
            get { return (bool)GetValue(mCurrent); }
            set { SetValue(mCurrent, value); }
        }

        /// <summary>
        /// Typed as BitmapImage, unlike Image, which takes any BitmapSource; SetValue rejects a
        /// value of another BitmapSource type.
        /// </summary>
        static public readonly DependencyProperty mLeftButtonImageProperty =
            DependencyProperty.RegisterAttached("LeftButtonImage", typeof(BitmapImage)
                , typeof(QuickViewData));

        public BitmapImage LeftButtonImage
        {
            get { return (BitmapImage)GetValue(mLeftButtonImageProperty); }
            set { SetValue(mLeftButtonImageProperty, value); }
        }

        static public readonly DependencyProperty mRightButtonImageProperty =
            DependencyProperty.RegisterAttached("RightButtonImage", typeof(BitmapImage)
                , typeof(QuickViewData));

        public BitmapImage RightButtonImage
        {
            get { return (BitmapImage)GetValue(mRightButtonImageProperty); }
            set { SetValue(mRightButtonImageProperty, value); }
        }

        static public readonly DependencyProperty mFileTypeIconProperty =
            DependencyProperty.RegisterAttached("FileTypeIcon", typeof(BitmapImage)
                , typeof(QuickViewData));

        public BitmapImage FileTypeIcon
        {
            get { return (BitmapImage)GetValue(mFileTypeIconProperty); }
            set { SetValue(mFileTypeIconProperty, value); }
        }

        static public readonly DependencyProperty mImageNameProperty =
            DependencyProperty.RegisterAttached("ImageName", typeof(string)
                , typeof(QuickViewData));

        public string ImageName
        {
            get { return (string)GetValue(mImageNameProperty); }
            set { SetValue(mImageNameProperty, value); }
        }


        static public readonly DependencyProperty mIsImageNameEditableProperty =
            DependencyProperty.RegisterAttached("IsImageNameEditable", typeof(bool)
                , typeof(QuickViewData));

        public bool IsImageNameEditable
        {
            get { return (bool)GetValue(mIsImageNameEditableProperty); }
            set { SetValue(mIsImageNameEditableProperty, value); }
        }

        /// <summary>
        /// QuickViewDocumentsControl reads this back as a Document for level-1 items.
        /// </summary>
        static public readonly DependencyProperty mCustomDataProperty =
            DependencyProperty.RegisterAttached("CustomData", typeof(object)
                , typeof(QuickViewData));
        public object CustomData
        {
            get { return GetValue(mCustomDataProperty); }
            set { SetValue(mCustomDataProperty, value); }
        }

        static public readonly DependencyProperty mLeftButtonToolTipProperty =
            DependencyProperty.RegisterAttached("LeftButtonToolTip", typeof(string)
                , typeof(QuickViewData));

        public string LeftButtonToolTip
        {
            get { return (string)GetValue(mLeftButtonToolTipProperty); }
            set { SetValue(mLeftButtonToolTipProperty, value); }
        }

        static public readonly DependencyProperty mRightButtonToolTipProperty =
            DependencyProperty.RegisterAttached("RightButtonToolTip", typeof(string)
                , typeof(QuickViewData));

        public string RightButtonToolTip
        {
            get { return (string)GetValue(mRightButtonToolTipProperty); }
            set { SetValue(mRightButtonToolTipProperty, value); }
        }

        static public readonly DependencyProperty mImageWidthProperty =
            DependencyProperty.RegisterAttached("ImageWidth", typeof(double)
                , typeof(QuickViewData));

        public double ImageWidth
        {
            get { return (double)GetValue(mImageWidthProperty); }
            // TextBoxMaxWidth is derived only when the width goes through this setter; a binding
            // or a direct SetValue on mImageWidthProperty skips it. FileTypeIcon must be set
            // first, because a later icon change does not recompute the width. Example: width 160
            // with a 16-wide icon gives 144; with no icon it gives 160.
            set { 
                SetValue(mImageWidthProperty, value);
                if (FileTypeIcon == null)
                    TextBoxMaxWidth = ImageWidth;
                else 
                    TextBoxMaxWidth = ImageWidth - FileTypeIcon.Width;
            }
        }

        static public readonly DependencyProperty mTextBoxMaxWidthProperty = DependencyProperty.RegisterAttached("TextBoxMaxWidth", typeof(double)
                , typeof(QuickViewData));

        public double TextBoxMaxWidth
        {
            get { return (double)GetValue(mTextBoxMaxWidthProperty); }
            set { SetValue(mTextBoxMaxWidthProperty, value); }
        }
        
        /// <summary>
        /// Stays -1 only on instances made by the private constructor.
        /// </summary>
        private int mLevel = -1;
        public int Level
        {
            get { return mLevel; }
        }

        private int mIndex = -1;
        public int Index
        {
            get { return mIndex; }
        }

        /// <summary>
        /// Used only by CreateInstanceCore, for Freezable cloning.
        /// </summary>
        private QuickViewData() 
        {
        }
        public QuickViewData(int level, int index)
        {
            mLevel = level;
            mIndex = index;          
        }

        /// <summary>
        /// Because Level and Index are not dependency properties, a clone made this way keeps -1
        /// for both.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new QuickViewData();
        }
    }
}
