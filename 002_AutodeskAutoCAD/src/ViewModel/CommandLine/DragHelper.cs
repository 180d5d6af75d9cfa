/*
 * Tracks a mouse drag on one element by capturing the mouse and raising start, move and completion
 * events. BeginDrag captures and subscribes handlers. Releasing the left button releases capture.
 * The lost-capture handler then unhooks everything and raises DragCompleted, so completion also
 * fires when capture is taken away by other code.
 */
using System;
using System.Windows;
using System.Windows.Input;

using Autodesk.AutoCAD.Ribbon;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    internal class DragHelper
    {
        private readonly UIElement mTarget;

        public DragHelper(UIElement target)
        {
            Util.VerifyNullArguments(target);

            mTarget = target;
        }

        public bool BeginDrag()
        {
            // If capture fails, nothing is raised or subscribed and the caller gets false.
            if (!mTarget.CaptureMouse())
                return false;

            if( DragStarted != null )
                DragStarted(mTarget, EventArgs.Empty );

            mTarget.MouseMove += this.Target_MouseMove;
            mTarget.MouseLeftButtonUp += this.Target_MouseLeftButtonUp;
            mTarget.LostMouseCapture += this.Target_LostMouseCapture;

            return true;
        }

        private void Target_MouseMove(object sender, MouseEventArgs e)
        {
            // DragDelta carries no position; handlers read the mouse state themselves.
            if( DragDelta != null )
                DragDelta(mTarget, EventArgs.Empty);
        }

        private void Target_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The drag does not end here; releasing capture raises LostMouseCapture, which leads
            // to EndDrag, so all endings take one path.
            mTarget.ReleaseMouseCapture();
        }

        private void Target_LostMouseCapture(object sender, MouseEventArgs e)
        {
            EndDrag();
        }

        private void EndDrag()
        {
            // Unsubscribing stops later mouse moves from raising DragDelta once the drag is over.
            mTarget.MouseMove -= this.Target_MouseMove;
            mTarget.MouseLeftButtonUp -= this.Target_MouseLeftButtonUp;
            mTarget.LostMouseCapture -= this.Target_LostMouseCapture;

            if( DragCompleted != null )
                DragCompleted(mTarget, EventArgs.Empty );
        }

        public event EventHandler DragStarted;

        public event EventHandler DragDelta;

        public event EventHandler DragCompleted;
    }
}
