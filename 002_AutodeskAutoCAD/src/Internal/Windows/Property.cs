/*
 * Holder types that Property.Symbol and Property.FormattedValue use to represent a value: a WPF
 * color, an AutoCAD color paired with a display name, and a line weight turned into a numeric
 * height.
 */
using Autodesk.Windows;
using System.Windows.Media;
using Autodesk.AutoCAD.Colors;
using System.ComponentModel;
using Autodesk.AutoCAD.DatabaseServices;



namespace Autodesk.AutoCAD.Internal.Windows
{
    internal class ColorSymbol
    {
        private System.Windows.Media.Color mColor;

        public ColorSymbol(System.Windows.Media.Color clr)
        {
            mColor = clr;
        }

        public System.Windows.Media.Color Color
        {
            get { return mColor; }
            set { mColor = value; }
        }
    }

    /// <summary>
    /// The constructor does not set ColorName, so it stays null until assigned;
    /// Property.FormattedValue shows this name, while Property.Symbol converts SymbolColor to a WPF
    /// color.
    /// </summary>
    [TypeConverter(typeof(RolloverColorConverter))]
    public class RolloverColor
    {
        private Autodesk.AutoCAD.Colors.Color mColor;
        private string mColorName;

        public RolloverColor(Autodesk.AutoCAD.Colors.Color color)
        {
            mColor = color;
        }

        public Autodesk.AutoCAD.Colors.Color SymbolColor
        {
            get { return mColor; }
            set { mColor = value; }
        }

        public string ColorName
        {
            get { return mColorName; }
            set { mColorName = value; }
        }
    }

    internal class LineWeightSymbol
    {
        private Autodesk.AutoCAD.DatabaseServices.LineWeight mnLineWeight;

        public LineWeightSymbol(LineWeight lw)
        {
            mnLineWeight = lw;
        }

        public double SymbolHeight
        {
            // Casts the line-weight enum to its integer value and divides by 50.0, so a value of
            // 100 gives 2.0; negative enum values give negative heights.
            get { return ((int)mnLineWeight) / 50.0; }
        }
    }
}
