/*
 * A Grid that is one level of the quick view. It holds a ListBox of QuickViewData items and
 * exposes ActiveIndex, ScrollOffset and ImageHeight as dependency properties. OnPropertyChanged
 * turns an ActiveIndex change into an ActiveIndexChanged event with the old and new index, and a
 * ScrollOffset change into horizontal scrolling of the list's ScrollViewer. Width and margin
 * animations run on the items and the grid; when one completes, the animation is removed and its
 * end value is set as a local value. After a margin animation, an active level asks its
 * QuickViewControl to show the child level.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.Windows
{
    internal class QuickViewLevel : Grid
    {
        /// <summary>
        /// Carries the previous and new ActiveIndex values for ActiveIndexChanged.
        /// </summary>
        public class ActiveIndexChangedArgs : EventArgs
        {
            private int mNew;
            private int mOld;

            public ActiveIndexChangedArgs(int oldIndex, int newIndex)
            {
                mOld = oldIndex;
                mNew = newIndex;
            }

            public int New
            {
                get { return mNew; }
            }

            public int Old
            {
                get { return mOld; }
            }
        };

        public delegate void
          ActiveIndexChangedEventHandler(
          object sender,
          ActiveIndexChangedArgs e);

        public event ActiveIndexChangedEventHandler ActiveIndexChanged;

        /// <summary>
        /// Registered without metadata, so the default is 0.0.
        /// </summary>
        public static readonly DependencyProperty
            mImageHeightProperty = DependencyProperty.RegisterAttached(
                "ImageHeight",
                typeof(Double),
                typeof(QuickViewLevel));

        public double ImageHeight
        {
            get { return (double)GetValue(mImageHeightProperty); }
            set { SetValue(mImageHeightProperty, value); }
        }

        /// <summary>
        /// Each change of ScrollOffset is applied in OnPropertyChanged as a horizontal offset on
        /// the list's ScrollViewer.
        /// </summary>
        public static readonly DependencyProperty
            mScrollOffsetProperty = DependencyProperty.RegisterAttached(
                "ScrollOffset",
                typeof(Double),
                typeof(QuickViewLevel));

        public double ScrollOffset
        {
            get { return (double)GetValue(mScrollOffsetProperty); }
            set { SetValue(mScrollOffsetProperty, value); }
        }

        /// <summary>
        /// Stays -1 until a level number is assigned.
        /// </summary>
        private int mLevel = -1;

        public int Level
        {
            get { return mLevel; }
            set { mLevel = value; }
        }

        private bool mActive;

        public bool Active
        {
            get { return mActive; }
            set { mActive = value; }
        }

        public static readonly DependencyProperty
            mActiveIndexProperty = DependencyProperty.RegisterAttached(
                "ActiveIndex",
                typeof(Int32),
                typeof(QuickViewLevel));

        public int ActiveIndex
        {
            get { return (int)GetValue(mActiveIndexProperty); }
            // The old value is captured before SetValue because OnPropertyChanged runs inside
            // SetValue and reports mOldIndex as Old. For example, going from 2 to 5 raises Old 2,
            // New 5; setting an equal value raises nothing.
            set
            {
                mOldIndex = (int)GetValue(mActiveIndexProperty);
                SetValue(mActiveIndexProperty, value);
            }
        }

        private int mOldIndex = -1;

        /// <summary>
        /// Set when a margin animation starts and applied as the left margin when it completes.
        /// </summary>
        private double mFinalMargin;

        public double FinalMargin
        {
            get { return mFinalMargin; }
            set { mFinalMargin = value; }
        }

        /// <summary>
        /// The target width, remembered for WidthAnimation_Completed.
        /// </summary>
        private double mFinalWidth;

        /// <summary>
        /// Cached on the first successful GetTopParent call.
        /// </summary>
        private QuickViewControl mTopParent;

        protected override void
            OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);

            if (e.Property == mActiveIndexProperty)
            {
                if (ActiveIndexChanged != null)
                {
                    ActiveIndexChanged(this,
                      new ActiveIndexChangedArgs(mOldIndex, ActiveIndex));
                }
            }
            else if (e.Property == mScrollOffsetProperty)
            {
                ListBox listBox = GetListBox();
                if (listBox == null)
                {
                    return;
                }

                ScrollViewer sv = Util.FindVisualChild<ScrollViewer>(listBox);
                if (sv == null)
                {
                    return;
                }

                sv.ScrollToHorizontalOffset(ScrollOffset);
            }
        }

        /// <summary>
        /// Returns the first child that is a ListBox, or null; children that are not Controls are
        /// skipped.
        /// </summary>
        public ListBox GetListBox()
        {
            var childEnum = Children.GetEnumerator();
            while (childEnum.MoveNext())
            {
                var child = childEnum.Current as Control;
                if (child is ListBox)
                {
                    return (ListBox)child;
                }
            }

            return null;
        }

        /// <summary>
        /// The control is reached through the parent StackPanel's TemplatedParent. With no parent
        /// it returns null and caches nothing, so a later call tries again.
        /// </summary>
        private QuickViewControl GetTopParent()
        {
            if (mTopParent == null)
            {
                StackPanel stackPanel = (StackPanel)Parent;
                if (stackPanel == null)
                {
                    return null;
                }

                mTopParent = (QuickViewControl)stackPanel.TemplatedParent;
            }

            return mTopParent;
        }

        private DoubleAnimation mDAXLast;

        public void BeginWidthAnimation(double finalWidth, Duration duration)
        {
            // The superseded animation is detached so that its Completed handler cannot clear the
            // newer animation running on the items.
            if (mDAXLast != null)
            {
                mDAXLast.Completed -= WidthAnimation_Completed;
            }

            DoubleAnimation dax = new DoubleAnimation();
            mDAXLast = dax;

            dax.Duration = duration;
            dax.To = finalWidth;
            dax.Completed += WidthAnimation_Completed;

            ListBox listBox = GetListBox();
            if (listBox == null)
            {
                return;
            }

            // ItemsSource must be a List<QuickViewData>. With no list the method returns before
            // mFinalWidth is updated, although mDAXLast has already been replaced.
            List<QuickViewData> lbd = (List<QuickViewData>)listBox.ItemsSource;
            if (lbd == null)
            {
                return;
            }

            foreach (QuickViewData d in lbd)
            {
                // One animation instance is shared by all items, so their widths change in step.
                d.BeginAnimation(QuickViewData.mImageWidthProperty, dax);
            }

            mFinalWidth = finalWidth;
        }

        private void WidthAnimation_Completed(object sender, EventArgs e)
        {
            ListBox listBox = GetListBox();
            if (listBox == null)
            {
                return;
            }

            List<QuickViewData> lbd = (List<QuickViewData>)listBox.ItemsSource;

            foreach (QuickViewData d in lbd)
            {
                // Removing the animation brings back the base value, so the final width is then
                // set as a local value to keep it from snapping back.
                d.BeginAnimation(QuickViewData.mImageWidthProperty, null);
                d.ImageWidth = mFinalWidth;
            }
        }

        private ThicknessAnimation mTAXLast;

        public void BeginMarginAnimation(double xFinalMargin, Duration duration)
        {
            if (mTAXLast != null)
            {
                mTAXLast.Completed -= MarginAnimation_Completed;
            }

            ThicknessAnimation tax = new ThicknessAnimation();
            mTAXLast = tax;

            tax.Duration = duration;
            // Only the left margin is animated; top, right and bottom end at 0.
            tax.To = new Thickness(xFinalMargin, 0, 0, 0);
            tax.Completed += MarginAnimation_Completed;

            BeginAnimation(MarginProperty, tax);

            FinalMargin = xFinalMargin;
        }

        private void MarginAnimation_Completed(object sender, EventArgs e)
        {
            // The animation is cleared and the final margin is set locally, so the grid keeps the
            // end position.
            BeginAnimation(MarginProperty, null);
            Margin = new Thickness(mFinalMargin, 0, 0, 0);

            QuickViewControl topParent = GetTopParent();
            if (topParent == null)
            {
                return;
            }

            // Only the active level opens the child level for the active list item, using the
            // parent cached by GetTopParent.
            if (mActive)
            {
                mTopParent.ShowChildLevelForActiveLBI();
            }
        }
    }
}
