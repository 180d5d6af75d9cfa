/*
 * Lays out children like a WrapPanel, then arranges the final child a second time so it fills the
 * space from its position to the panel's right and bottom edges. Measuring checks whether the last
 * visible, non-empty TextBlock would be wider than the available width on one line. The result is
 * kept in a flag that the arrange pass reads, so arrange depends on a measure pass having run
 * first. When the flag is set, the last child starts a new row at the left edge, below that
 * TextBlock.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public class LastFillWrapPanel : WrapPanel
    {
        private bool mMultiline;

        protected override Size MeasureOverride(Size constraint)
        {
            mMultiline = false;

            UIElement last = GetLastVisibleTextBlock();
            if (last != null)
            {
                // Measuring with unbounded space gives the text's natural one-line width; a text
                // 400 wide under a 300-wide constraint sets the flag.
                last.Measure(new Size(double.MaxValue, double.MaxValue));
                mMultiline = last.DesiredSize.Width > constraint.Width;
            }

            Size measuredSize = base.MeasureOverride(constraint);
            // The extra height reserves a row for the last child under the overflowing text.
            if (mMultiline)
            {
                UIElement child = Children[Children.Count-1];
                measuredSize = new Size(measuredSize.Width, measuredSize.Height + child.DesiredSize.Height);
            }

            return measuredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            Size arrangedSize = base.ArrangeOverride(finalSize);

            if (Children.Count != 0)
            {
                // This second Arrange overrides the slot WrapPanel gave the last child.
                Rect rcChild = GetSpaceForLastChild(finalSize, mMultiline);
                UIElement child = Children[Children.Count-1];
                child.Arrange(rcChild);
            }

            return arrangedSize;
        }

        private Rect GetSpaceForLastChild(Size panelSize, bool newLine)
        {
            if (Children.Count < 1)
                return Rect.Empty;

            Point rcOrigin;
            TextBlock last = GetLastVisibleTextBlock();

            if (newLine && Children.Count >= 2 && (last != null))
            {
                // The round trip through screen coordinates gives the TextBlock's origin in panel
                // coordinates; a TextBlock at (120, 20) with ActualHeight 16 gives an origin of
                // (0, 36).
                rcOrigin = PointFromScreen(last.PointToScreen(new Point(0.0, 0.0)));
                rcOrigin.X = 0.0;
                rcOrigin.Y += last.ActualHeight;
            }
            else
            {
                UIElement child = Children[Children.Count-1];
                rcOrigin = PointFromScreen(child.PointToScreen(new Point(0.0, 0.0)));
            }

            // Make sure the size is not negative.
            Size size = new Size( Math.Max(0.0, panelSize.Width - rcOrigin.X), Math.Max(0.0, panelSize.Height - rcOrigin.Y));

            // The rectangle runs from the origin to the panel's bottom-right corner; a 300 by 40
            // panel with origin (0, 36) gives 300 by 4.
            return new Rect(rcOrigin, size);
        }

        private TextBlock GetLastVisibleTextBlock()
        {
            // Scans from the end, skipping non-TextBlocks, empty text and hidden blocks; returns
            // null if none qualify.
            for (int i = Children.Count - 1; i >= 0; i--)
            {
                TextBlock textBlock = Children[i] as TextBlock;
                if ((textBlock != null) && !string.IsNullOrEmpty(textBlock.Text) && textBlock.IsVisible)
                {
                    return Children[i] as TextBlock;
                }
            }

            return null;
        }
    }
}
