/*
 * A thumb on an edge or corner of a floating container. Dragging it resizes the window that holds
 * it from that edge; it raises BeginResize when the drag starts and EndResize when it ends, so that
 * the window keeps the opposite edge in place while it resizes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Autodesk.AutoCAD.Windows.Layout;

namespace Autodesk.AutoCAD.Windows
{
    class ResizeThumb : Thumb
    {
        public static readonly DependencyProperty DirectionProperty =
            DependencyProperty.Register("Direction", typeof(Direction), typeof(ResizeThumb),
                new FrameworkPropertyMetadata(Direction.None));

        public static readonly RoutedEvent BeginResizeEvent =
            EventManager.RegisterRoutedEvent("BeginResize", RoutingStrategy.Bubble,
                typeof(BeginResizeEventHandler), typeof(ResizeThumb));

        public static readonly RoutedEvent EndResizeEvent =
            EventManager.RegisterRoutedEvent("EndResize", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ResizeThumb));

        public ResizeThumb()
        {
            DragStarted += new DragStartedEventHandler(ResizeThumb_DragStarted);
            DragDelta += new DragDeltaEventHandler(ResizeThumb_DragDelta);
            DragCompleted += new DragCompletedEventHandler(ResizeThumb_DragCompleted);
        }

        public Direction Direction
        {
            get { return (Direction)GetValue(DirectionProperty); }
            set { SetValue(DirectionProperty, value); }
        }

        public event BeginResizeEventHandler BeginResize
        {
            add { AddHandler(BeginResizeEvent, value); }
            remove { RemoveHandler(BeginResizeEvent, value); }
        }

        public event RoutedEventHandler EndResize
        {
            add { AddHandler(EndResizeEvent, value); }
            remove { RemoveHandler(EndResizeEvent, value); }
        }

        private void ResizeThumb_DragStarted(object sender, DragStartedEventArgs e)
        {
            RaiseEvent(new BeginResizeEventArgs(Direction));
        }

        private void ResizeThumb_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(EndResizeEvent));
        }

        private void ResizeThumb_DragDelta(object sender, DragDeltaEventArgs e)
        {
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            if (window == null)
                return;

            double width = window.ActualWidth;
            double height = window.ActualHeight;
            if (Direction.HasFlag(Direction.Left))
                width -= e.HorizontalChange;
            else if (Direction.HasFlag(Direction.Right))
                width += e.HorizontalChange;
            if (Direction.HasFlag(Direction.Top))
                height -= e.VerticalChange;
            else if (Direction.HasFlag(Direction.Bottom))
                height += e.VerticalChange;

            width = Math.Max(width, window.MinWidth);
            height = Math.Max(height, window.MinHeight);

            // A window that sizes its content itself (the floating container) is given the new
            // size; any other window takes it directly.
            IResize resizable = window as IResize;
            if (resizable != null)
            {
                resizable.Resize(width, height);
            }
            else
            {
                window.SizeToContent = SizeToContent.Manual;
                window.Width = width;
                window.Height = height;
            }
        }
    }
}
