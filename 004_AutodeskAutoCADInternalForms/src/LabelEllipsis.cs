namespace Autodesk.AutoCAD.Internal.Forms
{
    using System.Drawing;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    public class LabelEllipsis : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            StringFormat format1 = new StringFormat();
            format1.Alignment = StringAlignment.Near;
            format1.LineAlignment = StringAlignment.Near;
            format1.FormatFlags = StringFormatFlags.NoWrap;
            format1.Trimming = StringTrimming.EllipsisCharacter;
            Brush brush1 = new SolidBrush(this.ForeColor);
            e.Graphics.DrawString(this.Text, this.Font, brush1, this.ClientRectangle, format1);
            brush1.Dispose();
            format1.Dispose();
        }
    }
}
