/*
 * Checks that the ellipsis label keeps long text on one line. The label and a plain Label of the
 * same size are each rendered to a bitmap, and the pixel rows that hold ink are compared.
 */
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Autodesk.AutoCAD.Internal.Forms;
using Xunit;

namespace Tests.InternalForms
{
    public class LabelEllipsisTests
    {
        // Rows of the label's picture that hold any dark pixel.
        static bool[] InkRows(Label label)
        {
            using (var bitmap = new Bitmap(label.Width, label.Height))
            {
                label.DrawToBitmap(bitmap, new Rectangle(0, 0, label.Width, label.Height));
                var rows = new bool[label.Height];
                for (int y = 0; y < label.Height; y++)
                    for (int x = 0; x < label.Width; x++)
                        rows[y] |= bitmap.GetPixel(x, y).GetBrightness() < 0.5f;
                return rows;
            }
        }

        [Fact]
        public void LongTextStaysOnOneLine()
        {
            const string text = "a long text that a plain label wraps onto many lines";
            var label = new LabelEllipsis { Width = 60, Height = 80, Text = text, BackColor = Color.White, ForeColor = Color.Black };
            var plain = new Label { Width = 60, Height = 80, Text = text, BackColor = Color.White, ForeColor = Color.Black };
            // One line is allowed the font height plus 2 rows of slack; with a font height of 13,
            // ink below row 15 would count as a second line.
            int line = label.Font.Height + 2;

            bool[] rows = InkRows(label);
            Assert.Contains(true, rows.Take(line));
            Assert.DoesNotContain(true, rows.Skip(line));
            // The plain label does wrap at 60 pixels wide, so the single-line check above is not
            // true by default.
            Assert.Contains(true, InkRows(plain).Skip(line));
        }
    }
}
