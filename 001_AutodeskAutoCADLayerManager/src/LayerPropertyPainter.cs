/*
 * Measures and paints the cells of a layer grid. Each painter subclass maps a cell value to an
 * icon, text, a line weight swatch plus text, a color swatch plus text, or nothing at all. The
 * abstract base class supplies text measuring and drawing with one shared format: single line,
 * trimmed with an ellipsis, vertically centered. It also has a text-offset hook that subclasses
 * use to leave room for a swatch. Each painter treats null and DBNull.Value as special values, and
 * MeasureItem and Paint derive their text from the same GetText call so that size and drawing
 * agree. In most subclasses the seven-argument Paint forwards to the six-argument one;
 * TextPropertyPainter forwards the other way.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Resources;
using System.Windows.Forms;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal;

using Color = Autodesk.AutoCAD.Colors.Color;

namespace Autodesk.AutoCAD.LayerManager
{
    /// <summary>
    /// A class with relevant constants for painting layer cells.
    /// </summary>
    /// 

    internal abstract class LayerPropertyPainter
    {
        /// <summary>
        /// Pixels added to measured widths, and in the line weight painter, the gap between the
        /// swatch and its text.
        /// </summary>
        public const int Margin = 4;

        /// <summary>
        /// Returns the size needed to show the value. The bounds argument is used only where a
        /// subclass's text offset depends on the cell height.
        /// </summary>
        public abstract Size MeasureItem (object val,
                                 Graphics g,
                                 Rectangle bounds,
                                 Font font);

        public abstract void Paint (AbstractRecord ar,
                                    object val,
                                    Graphics g,
                                    Rectangle bounds,
                                    Font font,
                                    Brush foreBrush);

        /// <summary>
        /// Among the painters shown, only TextPropertyPainter uses readOnlyForeBrush; the others
        /// ignore it.
        /// </summary>
        public abstract void Paint (AbstractRecord ar,
                                    object val,
                                    Graphics g,
                                    Rectangle bounds,
                                    Font font,
                                    Brush foreBrush,
                                    Brush readOnlyForeBrush);

        protected Size MeasureString(Graphics g, String text, Font font)
        {
            // An unbounded layout area means the measurement reports the full natural size of the
            // text rather than a trimmed one.
            SizeF sz1 = new SizeF(float.MaxValue, float.MaxValue);

            SizeF sz2;
            using (StringFormat format = this.GetStringFormat(g))
                sz2 = g.MeasureString(text, font, sz1, format);

            // The casts truncate, so a measured width of 57.8 becomes 57.
            return new Size ((int)sz2.Width, (int) sz2.Height);
        }

        public void DrawString(Graphics g, String text, Rectangle bounds, Font font, Brush brush)
        {
            // A fresh StringFormat is built for each call and disposed afterward, so no format
            // object is shared between calls.
            using (StringFormat format = this.GetStringFormat(g))
                g.DrawString (text, 
                font, 
                brush, 
                bounds,
                format);
        }

        private StringFormat GetStringFormat(Graphics g)
        {
            // NoWrap together with EllipsisCharacter keeps overflowing text on one line and ends
            // it with an ellipsis instead of wrapping it.
            StringFormat format = new StringFormat(StringFormatFlags.NoWrap);
            format.Alignment = StringAlignment.Near;
            format.Trimming = StringTrimming.EllipsisCharacter;
            format.LineAlignment = StringAlignment.Center;
            // With no hotkey prefix, an '&' in a layer name is drawn as a literal character
            // instead of underlining the next one.
            format.HotkeyPrefix = HotkeyPrefix.None;
            // As a side effect, this sets the rendering hint on the caller's Graphics, and the
            // setting stays in force after the call returns.
            g.TextRenderingHint = TextRenderingHint.ClearTypeGridFit;
            return format;
        }

        /// <summary>
        /// The base painter has no text; the text-showing subclasses override this.
        /// </summary>
        public virtual String GetText(object val)
        {
            return null;
        }

        protected virtual int GetTextOffset(Rectangle bounds, Font font)
        {
            return 0;
        }

        /// <summary>
        /// Moves the left edge right by the offset and shrinks the width by the same amount, so the
        /// right edge stays put. For example, X=10 and Width=90 with an offset of 30 give X=40 and
        /// Width=60.
        /// </summary>
        public virtual Rectangle GetTextBounds(Rectangle bounds, Font font)
        {
            int iOffsetX = this.GetTextOffset(bounds, font);
            bounds.X += iOffsetX;
            bounds.Width -= iOffsetX;
            return bounds;
        }
    }

    /// <summary>
    /// Draws a single image from the ImageList, chosen by GetIcon. The icon is centered
    /// horizontally unless alignLeft_ is set, and it is always centered vertically.
    /// </summary>
    internal class IconPropertyPainter : LayerPropertyPainter
    {
        protected ImageList icons_;
        protected int usedIcon_;
        protected int unusedIcon_;
        protected int nullIcon_;
        protected bool alignLeft_;

        public IconPropertyPainter(ImageList icons, int usedIcon, int unusedIcon, int nullIcon)
        {
            this.icons_ = icons;
            this.usedIcon_ = usedIcon;
            this.unusedIcon_ = unusedIcon;
            this.nullIcon_ = nullIcon;
            this.alignLeft_ = false;
        }

        public IconPropertyPainter(ImageList icons, int usedIcon, int unusedIcon, int nullIcon, bool alignLeft)
        {
            this.icons_ = icons;
            this.usedIcon_ = usedIcon;
            this.unusedIcon_ = unusedIcon;
            this.nullIcon_ = nullIcon;
            this.alignLeft_ = alignLeft;
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush)
        {
            int iX = 0;
            if (this.alignLeft_ == false)
            {
                // A 30-pixel cell with a 16-pixel icon gives iX=7. Integer division truncates
                // toward zero, so a cell one pixel narrower than the icon gives 0 and still draws;
                // narrower cells give a negative value and draw nothing.
                iX = (bounds.Width - icons_.ImageSize.Width) / 2;
                if (iX < 0)
                    return; // me no draw
            }

            // This centers the icon vertically. Painting is skipped only when the resulting top
            // edge would fall above device coordinate zero.
            int iY = (bounds.Height - icons_.ImageSize.Height) / 2;
            if (bounds.Y + iY < 0)
                return; // me no draw

            // A negative index, which GetIcon returns for a null value, means nothing is drawn.
            int ii = this.GetIcon(ar, val);
            if (ii >= 0)
                g.DrawImage(icons_.Images[ii], bounds.X + iX, bounds.Y + iY);
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush,
                                   Brush readOnlyForeBrush)
        {
            // Icons have no read-only variant, so the read-only brush is dropped.
            Paint(ar, val, g, bounds, font, foreBrush);
        }

        // To be overridden for more complex icon handling
        protected virtual int GetIcon(AbstractRecord ar,object val)
        {
            if (val == null)
                return -1;

            if (val == System.DBNull.Value)
                return this.nullIcon_;

            // Any other value is unboxed as bool, so a value of another type throws
            // InvalidCastException here.
            if ( (bool) val == false)
                return this.unusedIcon_;

            return this.usedIcon_;
        }

        public override Size MeasureItem(object val,
                               Graphics g,
                               Rectangle bounds,
                               Font font)
        {
            Size sz = icons_.ImageSize;
            // The width is the icon width plus Margin plus 4; for example, a 16-pixel icon
            // measures 24 wide.
            return new Size (sz.Width + LayerPropertyPainter.Margin + 4, //BIG HACK
                              icons_.ImageSize.Height);
        }
    }

    /// <summary>
    /// A left-aligned icon painter that accepts either a bool or an AbstractRecord.StatusType. A
    /// bool picks the used or unused icon; a status adds the current, erased and viewport-override
    /// icons.
    /// </summary>
    internal class StatusIconPropertyPainter : IconPropertyPainter
    {
        // Additional icons for the 'hybrid' aspects of the field
        //
        private int erasedIcon_;
        private int currentIcon_;

        // Additional icons for VP layer overrides
        //
        private int vp_usedIcon_;
        private int vp_unusedIcon_;
        private int currentVPOverrideIcon_;

        public StatusIconPropertyPainter(ImageList icons,
                                         int usedIcon,
                                         int unusedIcon,
                                         int nullIcon,
                                         int erasedIcon,
                                         int currentIcon,
                                         int vp_usedIcon,
                                         int vp_unusedIcon,
                                         int currentVPOverrideIcon)
                             : base (icons, usedIcon, unusedIcon, nullIcon, true)
        {
            this.erasedIcon_ = erasedIcon;
            this.currentIcon_ = currentIcon;
            this.vp_usedIcon_ = vp_usedIcon;
            this.vp_unusedIcon_ = vp_unusedIcon;
            this.currentVPOverrideIcon_ = currentVPOverrideIcon;
        }

        protected override int GetIcon(AbstractRecord ar,object val)
        {
            if (val == null)
                return -1;

            if (val == System.DBNull.Value)
               return this.nullIcon_;

            bool b = false; // for type comparison
            // An exact type check: a boxed bool takes the plain used/unused route, and everything
            // else is treated as a status.
            if (val.GetType() == b.GetType())
            {
                b = (bool)val;
                if (b)
                    return this.usedIcon_;
                else
                    return this.unusedIcon_;
            }

            // A value that is neither a bool nor a StatusType throws InvalidCastException on this
            // unboxing.
            AbstractRecord.StatusType status =
                 (AbstractRecord.StatusType)val;

            switch (status)
            {
                // kNull maps to the unused icon, not to nullIcon_. Only DBNull and unrecognized
                // status values fall back to nullIcon_.
                case AbstractRecord.StatusType.kNull:
                    return this.unusedIcon_;
                case AbstractRecord.StatusType.kUsed:
                    return this.usedIcon_;
                case AbstractRecord.StatusType.kCurrent:
                    return this.currentIcon_;
                case AbstractRecord.StatusType.kVPUsed:
                    return this.vp_usedIcon_;
                case AbstractRecord.StatusType.kVPUnused:
                    return this.vp_unusedIcon_;
                case AbstractRecord.StatusType.kVPCurrent:
                    return this.currentVPOverrideIcon_;
                case AbstractRecord.StatusType.kErased:
                    return this.erasedIcon_;
                default:
                    return this.nullIcon_;
            }
        }
    }

    /// <summary>
    /// A centered icon painter in which the defpoints layer gets its own icon, whatever its value.
    /// </summary>
    internal class PlottablePropertyPainter : IconPropertyPainter
    {
        private int defLayerIcon_;       // defpoints layer
 
        public PlottablePropertyPainter(ImageList icons, int usedIcon, int unusedIcon, int nullIcon, int defLayerIcon)
            : base (icons, usedIcon, unusedIcon, nullIcon)
        {
                this.defLayerIcon_ = defLayerIcon;
        }

        protected override int GetIcon(AbstractRecord ar,object val)
        {
            LayerRecord lay = ar as LayerRecord;
    
            // If this is the defpoints layer
            if (lay != null && SymbolUtilityServices.GetLayerDefpointsId(lay.Database) == lay.ObjectId)
                return this.defLayerIcon_;

            return (base.GetIcon (ar, val));
        }
    }

    internal class TextPropertyPainter : LayerPropertyPainter
    {
        /// <summary>
        /// Both localized tokens are read once in the constructor and reused on every paint and
        /// measure.
        /// </summary>
        private String noLayersToken_;
        private String variesToken_;
        private bool readOnly_;

        public TextPropertyPainter (bool readOnly)
        {
            noLayersToken_ = LocalResources.GetString("NoLayers");
            variesToken_ = LocalResources.GetString("Varies");
            readOnly_ =readOnly;
        }

        /// <summary>
        /// Returns the text string that is displayed in textual views like
        /// List view or the Current Filter bar.
        /// </summary>
        /// <param name="val">The value to retrieve the text for.</param>
        /// <returns>Returns the text string that is displayed in text views.</returns>
        /// 
        public override String GetText(object val)
        {
            if (val == null)
                return noLayersToken_;

            if (val == System.DBNull.Value)
                return variesToken_;

            // Any other value is cast to String, so a value that is not a string throws
            // InvalidCastException.
            return (String) val;
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush)
        {
            // Passing no read-only brush makes a read-only painter fall back to a temporary gray
            // brush.
            Paint (ar, val, g, bounds, font, foreBrush, null);
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush,
                                   Brush readOnlyForeBrush)
        {
            // There are three cases. A read-only painter with no brush supplied gets a GrayText
            // brush created here and disposed after drawing. A read-only painter with a brush
            // supplied uses that brush. Otherwise foreBrush is used unchanged.
            bool bDisposeBrush = ( readOnly_ && readOnlyForeBrush == null ) ?
                true : false;
            if (bDisposeBrush)
                foreBrush = new SolidBrush(System.Drawing.Color.FromKnownColor(KnownColor.GrayText));
            else 
                if (readOnly_)
                    foreBrush = readOnlyForeBrush;

            String s = this.GetText(val);
            this.DrawString(g, s, bounds, font, foreBrush);

            if (bDisposeBrush)
                foreBrush.Dispose();
        }

        public override Size MeasureItem(object val,
                               Graphics g,
                               Rectangle bounds,
                               Font font)
        {
            String s = this.GetText(val);
            Size sz = MeasureString(g, s, font);
            // Only the width gets the margin; the height stays the measured text height.
            sz.Width += LayerPropertyPainter.Margin;
            return sz;
        }
    }

    /// <summary>
    /// Never read-only. Real LineWeight values show a filled swatch in the left third of the cell,
    /// followed by the converted text; null, DBNull and strings show text only.
    /// </summary>
    internal class LineWeightPropertyPainter : TextPropertyPainter
    {
        TypeConverter converter_;

        public LineWeightPropertyPainter () 
            : base (false)
        {
            this.converter_ = TypeDescriptor.GetConverter(typeof(LineWeight));
        }

        /// <summary>
        /// Returns the text string that is displayed in textual views like
        /// List view or the Current Filter bar.
        /// </summary>
        /// <param name="val">The value to retrieve the text for.</param>
        /// <returns>Returns the text string that is displayed in text views.</returns>
        /// 
        public override String GetText(object val)
        {
            // Null, DBNull and values that are already strings keep the base token or text.
            // Anything else is converted by the LineWeight type converter.
            if (val == null || 
                val == System.DBNull.Value || 
                val is string)
                return base.GetText(val);

            return this.converter_.ConvertToString(val);
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush)
        {
            String s = this.GetText(val);

            if (val != null &&
                val != System.DBNull.Value &&
                !(val is string))
            {
                // split the bounds into a preview area and a text area
                int swatchW = bounds.Width / 3;
                // The swatch thickness comes from the line weight's pixel height, clamped to the
                // cell height, and is vertically centered. For example, a 90x18 cell with a
                // 3-pixel weight gives a 30x3 swatch at Y+8.
                int swatchH = LayerUtilities.LineWeightToPixel ((LineWeight) val);
                if (swatchH > bounds.Height)
                    swatchH = bounds.Height;

                Rectangle swatch = new Rectangle(bounds.X,
                    bounds.Y + bounds.Height / 2 - swatchH / 2,
                    swatchW,
                    swatchH);

                g.FillRectangle(foreBrush, swatch);

                // The text starts past the swatch plus Margin; in a 90-wide cell, X advances by 34
                // and the width drops to 56.
                bounds.X += swatchW + LayerPropertyPainter.Margin;
                bounds.Width -= swatchW + LayerPropertyPainter.Margin;
            }
            this.DrawString(g, s, bounds, font, foreBrush);
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush,
                                   Brush readOnlyForeBrush)
        {
            // The read-only brush is ignored because this painter is never read-only.
            Paint (ar, val, g, bounds, font, foreBrush);
        }

        public override Size MeasureItem(object val,
                               Graphics g,
                               Rectangle bounds,
                               Font font)
        {
            String s = this.GetText (val);
            Size sz = MeasureString(g, s, font);
            if (val != null &&
                val != System.DBNull.Value &&
                !(val is string))
            {
                // The width is enlarged by half so that the text fits in about two thirds of the
                // cell, leaving the rest for the swatch. For example, text 40 wide becomes
                // (40+4)*3/2+1 = 67.
                sz.Width = (sz.Width + LayerPropertyPainter.Margin) * 3 / 2 + 1;
            }
            return sz;
        }

        protected override int GetTextOffset(Rectangle bounds, Font font)
        {
            // GetTextBounds shifts text by one third of the cell width, which matches the swatch
            // width.
            return bounds.Width / 3;
        }
    }

    /// <summary>
    /// Draws a 12-pixel color square followed by the color's text. For DBNull it draws an
    /// image-list icon instead of the square, and for null it draws nothing.
    /// </summary>
    internal class ColorPropertyPainter : LayerPropertyPainter
    {
        private const int kIconSide = 12;
        private int variesIcon_;
        private ImageList icons_;
        private String byLayerText_;

        public ColorPropertyPainter( ImageList imageList,
            int iconVaries)
        {
            this.variesIcon_ = iconVaries;
            this.icons_ = imageList;
            // The text used for DBNull is the string of a default-constructed Color, computed once
            // here. The temporary Color is disposed right after.
            using (Color col = new Color())
            {
                byLayerText_ = col.ToString();
            }
        }

        /// <summary>
        /// Returns the text string that is displayed in textual views like
        /// List view or the Current Filter bar.
        /// </summary>
        /// <param name="val">The value to retrieve the text for.</param>
        /// <returns>Returns the text string that is displayed in text views.</returns>
        /// 
        public override String GetText(object val)
        {
            // Null yields empty text, which Paint treats as nothing to draw and which MeasureItem
            // treats as needing no swatch width.
            if (val == null)
                return string.Empty;

            if (val == System.DBNull.Value)
                return this.byLayerText_;

            return ((Color)val).ToString();
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush)
        {
            // Header?
            String s = this.GetText(val); 
            if (s == String.Empty)
                return;

            Point offset;

            //Icon for "<varies>"
            if (val == System.DBNull.Value)
            {
                // For DBNull the icon is drawn at the cell's left edge, centered vertically by the
                // image height rather than by kIconSide.
                offset = this.GetSwatchOffset (bounds, true);
                icons_.Draw(g,
                            bounds.X + offset.X,
                            bounds.Y + offset.Y,
                            this.variesIcon_);
            }
            else
            {
                offset = this.GetSwatchOffset (bounds, false);
                Color col = (Color)val;
                Rectangle rect =
                    new Rectangle(bounds.X + offset.X,
                    bounds.Y + offset.Y,
                    kIconSide,
                    kIconSide);
                // The 12x12 square is filled black, then shrunk by one pixel on each side and
                // filled with the color. This leaves a 10x10 color patch with a one-pixel black
                // border.
                Brush brush = new SolidBrush(col.ColorValue);
                try
                {
                    g.FillRectangle(Brushes.Black, rect);
                    rect.Inflate(-1, -1);
                    g.FillRectangle(brush, rect);
                }
                finally
                {
                    if (brush != null)
                        brush.Dispose();
                }
            }

            // The text starts 16 pixels in: 12 for the swatch, 2 for its left offset and 2 for
            // spacing.
            int iOffsetX = GetTextOffset(bounds, font);
            bounds.X += iOffsetX;
            bounds.Width  -= iOffsetX;
                   
            DrawString(g, s, bounds, font, foreBrush);
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush,
                                   Brush readOnlyForeBrush)
        {
            Paint (ar, val, g, bounds, font, foreBrush);
        }

        public override Size MeasureItem(object val,
                                  Graphics g,
                                  Rectangle bounds,
                                  Font font)
        {
            String s = this.GetText(val);
            Size sz = MeasureString(g, s, font);
            if (s != string.Empty)
                sz.Width += GetTextOffset(bounds, font) + LayerPropertyPainter.Margin;
            return sz;
        }

        protected override int GetTextOffset(Rectangle bounds, Font font)
        {
            Point offset = GetSwatchOffset (bounds, false);
            // The offset is always based on the solid swatch position (X=2), even when the DBNull
            // icon is drawn at X=0.
            return kIconSide + offset.X + 2;
        }

        /// <summary>
        /// This gives two origins. A solid swatch sits at x=2, centered using kIconSide; an
        /// image-list icon sits at x=0, centered using the image height. In an 18-pixel row, the
        /// solid swatch's y is 3.
        /// </summary>
        private Point GetSwatchOffset(Rectangle bounds, bool useImageList)
        {
            if (useImageList == false)
                return new Point (2, (bounds.Height - kIconSide) / 2);

            return new Point(0, (bounds.Height - this.icons_.ImageSize.Height) / 2);
        }
    }

    /// <summary>
    /// A filler column: it has no text, paints nothing in either overload and measures as zero
    /// size.
    /// </summary>
    internal class FillColumnPropertyPainter : LayerPropertyPainter
    {
        public FillColumnPropertyPainter()
        {
        }

        public override String GetText(object val)
        {
            return "";
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush)
        {
        }

        public override void Paint(AbstractRecord ar,
                                   object val,
                                   Graphics g,
                                   Rectangle bounds,
                                   Font font,
                                   Brush foreBrush,
                                   Brush readOnlyForeBrush)
        {
        }

        public override Size MeasureItem(object val,
                               Graphics g,
                               Rectangle bounds,
                               Font font)
        {
            return new Size (0, 0);
        }

    }
}
