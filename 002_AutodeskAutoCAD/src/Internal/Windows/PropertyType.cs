using System;

namespace Autodesk.AutoCAD.Internal.Windows
{
    /// <summary>
    /// Known types of information that can be associated with a value displayed
    /// on the command line
    /// </summary>
    public enum PropertyType
    {
        /// <summary>
        /// Numerics are displayes as whole numbers with decimals shown as necessary.
        /// Non-numeric values cause the information to simply be displayed as text.
        /// </summary>
        Auto = 0,

        /// <summary>
        /// Double values are displayed with 4 decimal places always shown
        /// </summary>
        Distance,

        /// <summary>
        /// Double values are displayed with the degrees symbol and 1 decimal place always shown
        /// </summary>
        Angle,

        /// <summary>
        /// Colors are displayed with small color swatches and color names
        /// </summary>
        Color,

        /// <summary>
        /// Linetypes are displayed with line samples and linetype names.
        /// </summary>
        LineType,

        /// <summary>
        /// integer values are displayed with weight in mm units.
        /// </summary>
        LineWeight
    }

}
