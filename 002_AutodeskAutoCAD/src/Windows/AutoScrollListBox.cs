/*
 * Scrolls a list box automatically while the mouse hovers near either end of it. Each mouse move
 * picks a direction from edge trigger regions, and StartScroll starts a WPF animation on the
 * ScrollOffset dependency property. OnPropertyChanged copies each animated value into the inner
 * ScrollViewer. The ScrollViewer's ScrollChanged event keeps the CanScroll properties current and
 * ends a left or right scroll at its edge. Moving into the middle or leaving the control ends any
 * scroll, and FILETABTHUMBHOVER is switched off for the length of a scroll and restored
 * afterwards.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Input;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Windows
{
    internal class AutoScrollListBox : ListBox
    {
        public AutoScrollListBox()
            : base()
        {
            // The ScrollViewer comes from the control template, so the ScrollChanged hookup waits
            // for Loaded.
            this.Loaded += new RoutedEventHandler(AutoScrollListBox_Loaded);
        }

        public Orientation ListBoxOrientation
        {
            get { return (Orientation)this.GetValue(ListBoxOrientationProperty); }
            set { this.SetValue(ListBoxOrientationProperty, value); }
        }

        /// <summary>
        /// Chooses the axis used for trigger regions, animation speed and which offset is driven;
        /// horizontal is the default.
        /// </summary>
        public static readonly DependencyProperty ListBoxOrientationProperty =
            DependencyProperty.Register("ListBoxOrientation",
            typeof(Orientation), typeof(AutoScrollListBox), new PropertyMetadata(Orientation.Horizontal));

        private bool IsHorizontalScrolling
        {
            get { return this.ListBoxOrientation == Orientation.Horizontal; }
        }


        /// <summary>
        /// Set between StartScroll and EndScroll. It blocks a second animation from starting and
        /// gates OnPropertyChanged, so ScrollOffset changes made outside a scroll never reach the
        /// ScrollViewer.
        /// </summary>
        private bool mIsScrolling = false;
        /// <summary>
        /// The left and right flags let UpdateScrollStatus stop a horizontal scroll once its edge
        /// is reached.
        /// </summary>
        private bool mIsScrollingLeft = false;
        private bool mIsScrollingRight = false;

        /// <summary>
        /// True only when StartScroll turned FILETABTHUMBHOVER from 1 to 0, so EndScroll writes 1
        /// back only in that case.
        /// </summary>
        private bool mIsFILETABTHUMBHOVERChanged = false;
        /// <summary>
        /// Speeds are in pixels per second, 256 horizontally and 128 vertically;
        /// CalculateScrollTotalTime turns them into milliseconds per pixel.
        /// </summary>
        private int mHorizontalSpeed = 256;
        private int mVerticalSpeed = 128;
        private enum ScrollDirection
        {
            NoScroll,
            Left,
            Right,
            Up,
            Down,
        }

        public double ScrollOffset
        {
            get { return (double)GetValue(ScrollOffsetProperty); }
            set { SetValue(ScrollOffsetProperty, value); }
        }

        public bool CanScrollLeft
        {
            get { return (bool)GetValue(CanScrollLeftProperty); }
            set { SetValue(CanScrollLeftProperty, value); }
        }

        public bool CanScrollRight
        {
            get { return (bool)GetValue(CanScrollRightProperty); }
            set { SetValue(CanScrollRightProperty, value); }
        }

        public bool CanScrollUp
        {
            get { return (bool)GetValue(CanScrollUpProperty); }
            set { SetValue(CanScrollUpProperty, value); }
        }

        public bool CanScrollDown
        {
            get { return (bool)GetValue(CanScrollDownProperty); }
            set { SetValue(CanScrollDownProperty, value); }
        }

        /// <summary>
        /// No metadata is given, so the offset defaults to 0.0.
        /// </summary>
        public static readonly DependencyProperty ScrollOffsetProperty =
            DependencyProperty.RegisterAttached("ScrollOffset", typeof(double), typeof(AutoScrollListBox));

        public static readonly DependencyProperty CanScrollLeftProperty =
             DependencyProperty.RegisterAttached("CanScrollLeft", typeof(bool), typeof(AutoScrollListBox),
                                                 new PropertyMetadata(false));
        public static readonly DependencyProperty CanScrollRightProperty =
            DependencyProperty.RegisterAttached("CanScrollRight", typeof(bool), typeof(AutoScrollListBox),
                                                new PropertyMetadata(false));
        public static readonly DependencyProperty CanScrollUpProperty =
             DependencyProperty.RegisterAttached("CanScrollUp", typeof(bool), typeof(AutoScrollListBox),
                                                 new PropertyMetadata(false));
        public static readonly DependencyProperty CanScrollDownProperty =
            DependencyProperty.RegisterAttached("CanScrollDown", typeof(bool), typeof(AutoScrollListBox),
                                                new PropertyMetadata(false));

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            // The animation drives this property, so every frame arrives here; the ScrollViewer is
            // looked up on each change rather than cached.
            if (e.Property == ScrollOffsetProperty)
            {
                if (mIsScrolling)
                {
                    ScrollViewer scrollViewer = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(this);
                    if (scrollViewer != null)
                    {
                        if (IsHorizontalScrolling)
                        {
                            scrollViewer.ScrollToHorizontalOffset((double)e.NewValue);
                        }
                        else
                        {
                            scrollViewer.ScrollToVerticalOffset((double)e.NewValue);
                        }
                    }
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Every mouse move re-evaluates the direction. StartScroll ignores calls while a
            // scroll runs, so staying inside a trigger region keeps the first animation going.
            ScrollDirection direction = CalculateScrollDirection(e.GetPosition(this));
            if (direction == ScrollDirection.NoScroll)
            {
                EndScroll();
            }
            else
            {
                StartScroll(direction);
            }
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            EndScroll();
        }

        /// <summary>
        /// Returns Left or Up within the trigger size of the start edge, and Right or Down within
        /// it of the far edge. With width 400 and trigger size 40, X = 30 gives Left, X = 200 gives
        /// NoScroll and X = 370 gives Right. X = 360 exactly gives NoScroll because the comparisons
        /// are strict.
        /// </summary>
        private ScrollDirection CalculateScrollDirection(Point pointRelatedToListBox)
        {
            double triggerRegionSize = CalculateTriggerRegionSize();
            if (IsHorizontalScrolling == true)
            {
                if (pointRelatedToListBox.X < triggerRegionSize)
                {
                    return ScrollDirection.Left;
                }
                else if (pointRelatedToListBox.X > (this.ActualWidth - triggerRegionSize))
                {
                    return ScrollDirection.Right;
                }
            }
            else
            {
                if (pointRelatedToListBox.Y < triggerRegionSize)
                {
                    return ScrollDirection.Up;
                }
                else if (pointRelatedToListBox.Y > (this.ActualHeight - triggerRegionSize))
                {
                    return ScrollDirection.Down;
                }
            }
            return ScrollDirection.NoScroll;
        }

        /// <summary>
        /// Size comes from the first item's container: half its width when horizontal, its full
        /// height when vertical. It is 50 pixels when no container exists, as in an empty list.
        /// </summary>
        private double CalculateTriggerRegionSize()
        {
            double unitSize = 50;
            if (this.ItemContainerGenerator != null)
            {
                ListBoxItem item = (ListBoxItem)this.ItemContainerGenerator.ContainerFromIndex(0);
                if (item != null)
                {
                    if(IsHorizontalScrolling == true)
                    {
                        unitSize = item.ActualWidth / 2;
                    }
                    else
                    {
                        unitSize = item.ActualHeight;
                    }
                }
            }
            return unitSize;
        }

        /// <summary>
        /// Time is the remaining distance to the target edge times milliseconds per pixel.
        /// Horizontally that is 1000 / 256 = 3.90625 ms per pixel, so scrolling left from offset
        /// 512 takes 2000 ms; vertically it is 1000 / 128 = 7.8125 ms per pixel. A result of 0
        /// means there is no room to move that way.
        /// </summary>
        private double CalculateScrollTotalTime(ScrollViewer scrollViewer, ScrollDirection direction)
        {
            const double k1000MiniSecondsInASecond = 1000;
            int speed = IsHorizontalScrolling ? mHorizontalSpeed : mVerticalSpeed;
            double miniSecondPerPixel = k1000MiniSecondsInASecond / speed;
            switch (direction)
            {
                case ScrollDirection.Left:
                    // Left and Up run back to offset 0, so their distance is the current offset.
                    return scrollViewer.HorizontalOffset * miniSecondPerPixel;
                case ScrollDirection.Right:
                    // At ScrollableWidth there is no distance left; the break falls through to
                    // return 0.
                    if (scrollViewer.HorizontalOffset < scrollViewer.ScrollableWidth)
                    {
                        return (scrollViewer.ScrollableWidth - scrollViewer.HorizontalOffset) * miniSecondPerPixel;
                    }
                    break;
                case ScrollDirection.Down:
                    if (scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight)
                    {
                        return (scrollViewer.ScrollableHeight - scrollViewer.VerticalOffset) * miniSecondPerPixel;
                    }
                    break;
                case ScrollDirection.Up:
                    return scrollViewer.VerticalOffset * miniSecondPerPixel;
            }
            return 0;
        }

        private void StartScroll(ScrollDirection direction)
        {
            // An animation that is already running is left alone, so repeated mouse moves don't
            // restart it from a new start point.
            if (mIsScrolling)
            {
                return;
            }

            ScrollViewer scrollViewer = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(this);
            if (scrollViewer == null)
            {
                return;
            }

            double totalTime = CalculateScrollTotalTime(scrollViewer, direction);
            // Zero time means the list already sits at the edge it would move toward, so no
            // animation starts and the system variable is untouched.
            if (totalTime <= 0)
            {
                return;
            }

            // Left and Up animate to offset 0; Right and Down animate to the far scrollable
            // extent.
            double toValue = 0;
            if (direction == ScrollDirection.Right)
            { 
                toValue = scrollViewer.ScrollableWidth; 
            }

            if (direction == ScrollDirection.Down)
            {
                toValue = scrollViewer.ScrollableHeight;
            }

            //disable selectability of preview image in multi-document environment
            if ((short)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("FILETABTHUMBHOVER") == 1)
            {
                mIsFILETABTHUMBHOVERChanged = true;
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILETABTHUMBHOVER", 0);
            }

            DoubleAnimation animation = null;
            if (IsHorizontalScrolling == true)
            {
                // The animation starts from the current offset so the motion is continuous.
                // Because the duration is scaled by distance, the speed is the same however far
                // the list has to go.
                animation = new DoubleAnimation(scrollViewer.HorizontalOffset, toValue, TimeSpan.FromMilliseconds(totalTime));
            }
            else
            {
                animation = new DoubleAnimation(scrollViewer.VerticalOffset, toValue, TimeSpan.FromMilliseconds(totalTime));
            }

            // Flags are set before BeginAnimation because animated values reach the ScrollViewer
            // only while mIsScrolling is true.
            mIsScrolling = true;
            if (direction == ScrollDirection.Right)
            {
                mIsScrollingRight = true;
            }
            else if(direction == ScrollDirection.Left)
            {
                mIsScrollingLeft = true;
            }

            if (animation != null)
            {
                // BeginAnimation with the default handoff replaces any animation still attached to
                // ScrollOffset.
                this.BeginAnimation(AutoScrollListBox.ScrollOffsetProperty, animation);
            }
        }

        private void EndScroll()
        {
            if (!mIsScrolling)
            {
                return;
            }

            // The system variable is restored before the ScrollViewer lookup, so it comes back
            // even when that lookup returns null.
            if(mIsFILETABTHUMBHOVERChanged)
            {
                Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("FILETABTHUMBHOVER", 1);
                mIsFILETABTHUMBHOVERChanged = false;
            }

            ScrollViewer scrollViewer = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(this);
            if (scrollViewer == null)
            {
                return;
            }

            mIsScrolling = false;
            mIsScrollingLeft = false;
            mIsScrollingRight = false;
            // Passing null removes the animation and ScrollOffset falls back to its base value.
            // The ScrollViewer keeps its last position because mIsScrolling is already false when
            // that change arrives.
            this.BeginAnimation(AutoScrollListBox.ScrollOffsetProperty, null);
        }

        private void UpdateScrollStatus()
        {
            ScrollViewer scrollViewer = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(this);
            // While the list is hidden, the CanScroll values are left as they were.
            if (scrollViewer == null || !IsVisible)
            {
                return;
            }
            if (IsHorizontalScrolling)
            {
                // At offset 0 nothing lies to the left, and at ScrollableWidth nothing lies to the
                // right.
                CanScrollLeft = scrollViewer.HorizontalOffset > 0;
                CanScrollRight = scrollViewer.HorizontalOffset < scrollViewer.ScrollableWidth;
            }
            else
            {
                CanScrollUp = scrollViewer.VerticalOffset > 0;
                CanScrollDown = scrollViewer.VerticalOffset < scrollViewer.ScrollableHeight;
            }

            // This ends a horizontal scroll when the animation reaches its edge, even if the mouse
            // stays in the trigger region.
            if (mIsScrollingLeft && !CanScrollLeft)
            {
                EndScroll();
            }
            if (mIsScrollingRight && !CanScrollRight)
            {
                EndScroll();
            }
        }

        void AutoScrollListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollViewer scrollViewer = Autodesk.AutoCAD.Ribbon.Util.FindVisualChild<ScrollViewer>(this);
            if (scrollViewer != null)
            {
                // Removing before adding keeps a single handler attached when Loaded fires more
                // than once.
                scrollViewer.ScrollChanged -= new ScrollChangedEventHandler(AutoScrollListBox_ScrollChanged);
                scrollViewer.ScrollChanged += new ScrollChangedEventHandler(AutoScrollListBox_ScrollChanged);
            }
            UpdateScrollStatus();
        }

        void AutoScrollListBox_ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateScrollStatus();
        }
    }
}
