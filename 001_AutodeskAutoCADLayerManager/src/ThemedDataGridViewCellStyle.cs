/*
 * Derives the grid and tree colours from the palette theme that is current when the style is
 * built; a later theme change needs a new instance. WPF theme colours are converted to GDI+
 * colours, and dark themes get blended variants of the system highlight and hot-track colours. The
 * extra colours and brushes are exposed read-only for the owner-drawn grid and tree.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Autodesk.Windows.Palettes;
using Autodesk.Windows.Themes;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// The colors of the layer grid and the filter tree in the current palette theme:
    /// background and text, the selection with and without the focus, the text under the
    /// mouse, dimmed text and the column dividers.
    /// </summary>
    internal class ThemedDataGridViewCellStyle : DataGridViewCellStyle
    {
        private Color unfocusSelectBackgroundColor_;
        private Color unfocusSelectionTextColor_;
        private Color hoverTextColor_;
        private Brush disabledTextBrush_;
        private Brush columnDividerBrush_;

        public ThemedDataGridViewCellStyle()
        {
            PaletteTheme theme = ThemeManager.PaletteSettings.CurrentTheme;

            BackColor = FromMediaColor(theme.PaletteTabBackgroundColor);
            ForeColor = FromMediaColor(theme.PaletteTextActiveColor);
            // In dark themes the selection is the system highlight mixed into the background at
            // 160/255; light themes use the highlight unchanged.
            SelectionBackColor = theme.IsDark ? Blend(SystemColors.Highlight, BackColor, 160) : SystemColors.Highlight;
            SelectionForeColor = theme.IsDark ? ForeColor : SystemColors.HighlightText;
            // The unfocused selection is the focused selection pulled toward the background,
            // keeping only 96/255 of it.
            unfocusSelectBackgroundColor_ = Blend(SelectionBackColor, BackColor, 96);
            unfocusSelectionTextColor_ = ForeColor;
            hoverTextColor_ = theme.IsDark ? Blend(SystemColors.HotTrack, Color.White, 128) : SystemColors.HotTrack;
            disabledTextBrush_ = new SolidBrush(FromMediaColor(theme.PaletteTextInactiveColor));
            columnDividerBrush_ = new SolidBrush(FromMediaColor(theme.PaletteTabBorderColor));
        }

        public static Color FromMediaColor(System.Windows.Media.Color color)
        {
            // Keeps the alpha channel, unlike Blend, whose result is always opaque.
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        // fore over back, alpha 0..255
        static Color Blend(Color fore, Color back, int alpha)
        {
            // A weighted average per channel, so each result stays within 0..255. Example: fore R
            // 0, back R 255, alpha 160 gives (0·160 + 255·95) / 255 = 95.
            return Color.FromArgb(
                (fore.R * alpha + back.R * (255 - alpha)) / 255,
                (fore.G * alpha + back.G * (255 - alpha)) / 255,
                (fore.B * alpha + back.B * (255 - alpha)) / 255);
        }

        public Color UnfocusSelectBackgroundColor { get { return unfocusSelectBackgroundColor_; } }
        public Color UnfocusSelectionTextColor { get { return unfocusSelectionTextColor_; } }
        public Color HoverTextColor { get { return hoverTextColor_; } }
        public Brush DisabledTextBrush { get { return disabledTextBrush_; } }
        public Brush ColumnDividerBrush { get { return columnDividerBrush_; } }
    }
}
