/*
 * Edits two opacities, general and rollover, as slider positions in percent, and exposes them to
 * callers as fractions. The constructor clamps the incoming fractions into each slider's range.
 * The value-change handlers keep rollover at least as high as general and forward general changes
 * through GeneralOpacityChanged. Pressing the preview button raises PreviewStart, and releasing it
 * or dragging off it raises PreviewEnd once, tracked by mInPreview.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    public partial class TransparencyDialog : Window
    {
        /// <summary>
        /// True between PreviewStart and its matching PreviewEnd; it keeps PreviewEnd from firing
        /// twice or without a start.
        /// </summary>
        private bool mInPreview;

        public TransparencyDialog(double generalOpacity, double rolloverOpacity)
        {
            InitializeComponent();

            mSliderGeneral.Value = CoerceOpacity(mSliderGeneral, generalOpacity);
            mSliderRollover.Value = CoerceOpacity(mSliderRollover, rolloverOpacity);
        }

        /// <summary>
        /// Clamps in percent and returns percent: for a 0 to 100 slider, 1.3 becomes 100 and 0.5
        /// becomes 50.
        /// </summary>
        private double CoerceOpacity(Slider slider, double opacity)
        {
            if (opacity * 100 > slider.Maximum)
            {
                opacity = slider.Maximum / 100;
            }
            if (opacity * 100 < slider.Minimum)
            {
                opacity = slider.Minimum / 100;
            }
            return opacity * 100;
        }

        private void OnGeneralOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Guards the case where this handler runs before the rollover slider field is
            // assigned.
            if (this.mSliderRollover == null)
                return;
            if (this.mSliderGeneral.Value > this.mSliderRollover.Value)
            {
                // Pushes rollover up to match, e.g. general 60 with rollover 40 makes rollover 60.
                // This raises rollover's own handler, which then finds nothing to change.
                this.mSliderRollover.Value = this.mSliderGeneral.Value;
            }
            if (this.GeneralOpacityChanged != null)
            {
                this.GeneralOpacityChanged(this, new EventArgs());
            }
        }

        private void OnRolloverOpacityChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Dragging rollover below general snaps it back; with general at 50, a drag to 30
            // leaves rollover at 50.
            if (this.mSliderGeneral.Value > this.mSliderRollover.Value)
            {
                this.mSliderRollover.Value = this.mSliderGeneral.Value;
            }
        }

        private void OnPreviewClicked(object sender, RoutedEventArgs e)
        {
            this.mInPreview = true;
            if (this.PreviewStart != null)
            {
                this.PreviewStart(this, new EventArgs());
            }
        }

        private void OnPreviewReleased(object sender, MouseEventArgs e)
        {
            if (this.mInPreview == false) return;

            this.mInPreview = false;
            if (this.PreviewEnd != null)
            {
                this.PreviewEnd(this, new EventArgs());
            }
        }

        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            if (this.mInPreview == false)
                return;

            // The position is relative to the button, so leaving its 0-to-size rectangle ends the
            // preview even while the mouse button is still held.
            Point point = e.GetPosition(this.mButtonPreview);
            Rect bounds = new Rect(0.0, 0.0, this.mButtonPreview.ActualWidth, this.mButtonPreview.ActualHeight);
            if (bounds.Contains(point))
                return;

            this.mInPreview = false;
            if (this.PreviewEnd != null)
            {
                this.PreviewEnd(this, new EventArgs());
            }
        }

        private void OnOK(object sender, EventArgs e)
        {
            this.DialogResult = true;
            Close();
        }

        public double GeneralOpacity
        {
            // Converts slider percent to a fraction, e.g. 75 becomes 0.75.
            get { return this.mSliderGeneral.Value / 100.0; }
        }

        public double RolloverOpacity
        {
            get { return this.mSliderRollover.Value / 100.0; }
        }

        #region Events

        public event EventHandler GeneralOpacityChanged;
        public event EventHandler PreviewStart; // Mouse button pressed on preview button
        public event EventHandler PreviewEnd; // Mouse button released on preview button or moved off the button

        #endregion
    }
}
