/*
 * Label that paints its own text on one unwrapped line at the top left of the client area,
 * trimming it with an ellipsis character when it does not fit.
 */
namespace Autodesk.AutoCAD.Internal.Forms
{
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class LabelEllipsis : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Near;
            // NoWrap keeps the text on a single line, so overflow is trimmed at the right edge
            // instead of wrapping.
            format.FormatFlags = StringFormatFlags.NoWrap;
            format.Trimming = StringTrimming.EllipsisCharacter;
            Brush brush = new SolidBrush(this.ForeColor);
            e.Graphics.DrawString(this.Text, this.Font, brush, this.ClientRectangle, format);
            // The brush and format are created on every paint and disposed once drawing is done.
            brush.Dispose();
            format.Dispose();
        }
    }
}
