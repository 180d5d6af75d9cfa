/*
 * Init reads LAYLOCKFADECTL once: its sign sets the check box and its absolute value, capped at
 * 90, sets the slider. Apply writes the slider value back, negated when the box is unchecked, so
 * -40 read in comes out as -40 again. The text box mirrors the slider. A typed value takes effect
 * when the box loses focus, clamped to 0..90.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// How far the objects on locked layers fade (WPF, hosted in an ElementHost of the
    /// settings dialog): a check box that turns fading on and a slider of 0 to 90 percent,
    /// read from LAYLOCKFADECTL by Init and written back by Apply (a negative value keeps
    /// the percentage with fading off).
    /// </summary>
    internal class LockedLayerFadingSlider : UserControl
    {
        /// <summary>
        /// The upper bound for the slider, for the value Init reads and for typed input.
        /// </summary>
        private const int maxFading_ = 90;

        private CheckBox checkBox_;
        private Slider slider_;
        private TextBox valueBox_;

        public LockedLayerFadingSlider()
        {
            checkBox_ = new CheckBox();
            checkBox_.Content = LocalResources.GetString("LockedLayerFading");
            checkBox_.VerticalAlignment = VerticalAlignment.Center;
            checkBox_.Checked += new RoutedEventHandler(CheckBox_Changed);
            checkBox_.Unchecked += new RoutedEventHandler(CheckBox_Changed);

            slider_ = new Slider();
            slider_.Minimum = 0;
            slider_.Maximum = maxFading_;
            // Snapping to ticks of 1 keeps the value whole, so the int casts below lose nothing.
            slider_.IsSnapToTickEnabled = true;
            slider_.TickFrequency = 1;
            slider_.VerticalAlignment = VerticalAlignment.Center;
            slider_.ValueChanged += new RoutedPropertyChangedEventHandler<double>(Slider_ValueChanged);

            valueBox_ = new TextBox();
            valueBox_.Width = 32;
            valueBox_.VerticalAlignment = VerticalAlignment.Center;
            valueBox_.LostFocus += new RoutedEventHandler(ValueBox_LostFocus);

            // A DockPanel's last child fills the remaining space, so the slider stretches between
            // the check box and the text box.
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(checkBox_, Dock.Left);
            DockPanel.SetDock(valueBox_, Dock.Right);
            panel.Children.Add(checkBox_);
            panel.Children.Add(valueBox_);
            panel.Children.Add(slider_);
            Content = panel;
        }

        public void Init()
        {
            int value = 0;
            // Any failure reading the variable leaves 0, which shows fading off with the slider at
            // 0.
            try
            {
                value = Convert.ToInt32(Application.GetSystemVariable("LAYLOCKFADECTL"));
            }
            catch (System.Exception)
            {
            }
            checkBox_.IsChecked = value > 0;
            // For example -40 gives 40 and 120 gives 90.
            slider_.Value = Math.Min(Math.Abs(value), maxFading_);
            // Called directly because setting IsChecked to the value it already has raises no
            // Checked or Unchecked event.
            UpdateControls();
        }

        public void Apply()
        {
            int value = (int)slider_.Value;
            if (checkBox_.IsChecked != true)
                value = -value;
            // The value lies in -90..90, so the cast to short cannot overflow. Zero is written as
            // 0 whether or not the box is checked.
            Application.SetSystemVariable("LAYLOCKFADECTL", (short)value);
        }

        void UpdateControls()
        {
            bool bFading = checkBox_.IsChecked == true;
            // Unchecking disables the controls but keeps their value, so Apply can write it
            // negated.
            slider_.IsEnabled = bFading;
            valueBox_.IsEnabled = bFading;
            valueBox_.Text = ((int)slider_.Value).ToString();
        }

        void CheckBox_Changed(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (valueBox_ != null)
                valueBox_.Text = ((int)slider_.Value).ToString();
        }

        void ValueBox_LostFocus(object sender, RoutedEventArgs e)
        {
            int value;
            // "120" becomes 90 and "-5" becomes 0. Text that is not a number leaves the slider as
            // it was, and the box is reset to the slider's value.
            if (int.TryParse(valueBox_.Text, out value))
                slider_.Value = Math.Max(0, Math.Min(value, maxFading_));
            valueBox_.Text = ((int)slider_.Value).ToString();
        }
    }
}
