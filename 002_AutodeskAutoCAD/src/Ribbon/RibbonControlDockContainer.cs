/*
 * WPF control exposing a ribbon control and a palette background colour as dependency properties,
 * while keeping that colour in step with the active theme and its minimum width in step with the
 * host. The constructor stores the ribbon control, hooks host size changes when the host is a
 * RibbonPaletteSet, and hooks theme changes. Loaded re-hooks theme changes and applies the current
 * colour. Unloaded unhooks them.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Ribbon control docking container is the WPF control that hosts the ribbon control
    /// </summary>
    internal class RibbonControlDockContainer : System.Windows.Controls.Control
    {
        public static readonly DependencyProperty PaletteBackgroundProperty;
        public static readonly DependencyProperty RibbonControlProperty;

        private RibbonPaletteSet mPaletteSet;

        static RibbonControlDockContainer()
        {
            // The default background is computed once, when the type is first used, from the theme
            // colour at that moment; later theme changes reach instances only through
            // ColorThemeChanged.
            RibbonControlDockContainer.PaletteBackgroundProperty = DependencyProperty.Register("PaletteBackground", typeof(Color), typeof(RibbonControlDockContainer), new UIPropertyMetadata(SysColorToWPFColor(ActiveThemeColor.PaletteBackground)));
            RibbonControlDockContainer.RibbonControlProperty = DependencyProperty.Register("RibbonControl", typeof(RibbonControl), typeof(RibbonControlDockContainer), new UIPropertyMetadata(null));
            // Overriding DefaultStyleKey makes WPF look up a style keyed by this type rather than
            // by Control, so the control's template comes from that style.
            System.Windows.FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(RibbonControlDockContainer), new FrameworkPropertyMetadata(typeof(RibbonControlDockContainer)));
        }

        public RibbonControlDockContainer(RibbonControl ribbonControl)
        {
            RibbonControl = ribbonControl;

            if (RibbonControl != null)
            {
                // mPaletteSet stays null when there is no host window or the host is not a
                // RibbonPaletteSet, and then no width tracking is wired.
                mPaletteSet = RibbonControl.HostWindow as RibbonPaletteSet;
            }

            if (mPaletteSet != null)
            {
                mPaletteSet.HostSizeChanged += new System.EventHandler<Autodesk.Internal.Windows.RibbonHostWindowSizeEventArgs>(PaletteSet_HostSizeChanged);
            }

            ActiveThemeColor activeTheme = ActiveThemeColor.Instance();
            if (activeTheme != null)
            {
                activeTheme.ColorThemeChanged += ColorThemeChanged;
            }

            this.Loaded += DockContainer_Loaded;
            this.Unloaded += DockContainer_Unloaded;
        }

        private void DockContainer_Loaded(object sender, RoutedEventArgs e)
        {
            ActiveThemeColor activeTheme = ActiveThemeColor.Instance();
            if (activeTheme != null)
            {
                // Removing before adding keeps exactly one subscription, whether the constructor's
                // handler is still attached or Unloaded removed it earlier.
                activeTheme.ColorThemeChanged -= ColorThemeChanged;
                activeTheme.ColorThemeChanged += ColorThemeChanged;
            }
            // Applying the colour on every load picks up any theme change made while the control
            // was unloaded.
            ColorThemeChanged(this, System.EventArgs.Empty);
        }

        private void DockContainer_Unloaded(object sender, RoutedEventArgs e)
        {
            ActiveThemeColor activeTheme = ActiveThemeColor.Instance();
            if (activeTheme != null)
            {
                activeTheme.ColorThemeChanged -= ColorThemeChanged;
            }
        }

        private static Color SysColorToWPFColor(System.Drawing.Color sysColor)
        {
            // Only red, green and blue are copied; FromRgb sets alpha to 255, so the result is
            // always opaque.
            return Color.FromRgb(sysColor.R, sysColor.G, sysColor.B);
        }

        private void ColorThemeChanged(object sender, System.EventArgs e)
        {
            PaletteBackground = RibbonControlDockContainer.SysColorToWPFColor(ActiveThemeColor.PaletteBackground);
        }

        private void PaletteSet_HostSizeChanged(object sender, Autodesk.Internal.Windows.RibbonHostWindowSizeEventArgs e)
        {
            // Only MinWidth follows the host, so the control can still grow wider but not narrower
            // than the host size.
            this.MinWidth = e.Size.Width;
        }

        public Color PaletteBackground
        {
            get
            {
                return (Color)this.GetValue(PaletteBackgroundProperty);
            }
            set
            {
                this.SetValue(PaletteBackgroundProperty, value);
            }
        }

        public RibbonControl RibbonControl
        {
            get
            {
                return (RibbonControl)this.GetValue(RibbonControlProperty);
            }
            set
            {
                this.SetValue(RibbonControlProperty, value);
            }
        }
    }
}
