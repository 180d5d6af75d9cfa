/*
 * Chooses the pattern name to show from three bound values: [0] hatch type, [1] pattern name and
 * [2] gradient name. Convert returns the gradient name when the type is 1, and the pattern name
 * for any other type. ConvertBack writes the type plus only the matching name. The other slot
 * stays Binding.DoNothing, so that source keeps its value.
 */
using System;
using System.Globalization;
using System.Windows.Data;

using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// This class will return the pattern name of the current hatch based on the value of the HATCHTYPE system variable. 
    /// It will also set the hatch type and the pattern or gradient name based on the current selected pattern.
    /// </summary>
    public class HatchCurrentPatternConverter : System.Windows.Data.IMultiValueConverter 
    {
        public object Convert(object[] values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values == null || values.Length != 3)
                return System.Windows.Data.Binding.DoNothing;
            
            // A missing type yields null, which clears the display instead of leaving it
            // unchanged.
            if (values[0] == null)
                return null;

            // Example: a type of 1 selects values[2]; 0 or 2 selects values[1].
            bool isGradient = System.Convert.ToInt16(values[0]) == 1;

            string patternName = values[1] as string;
            string gradientPattern = values[2] as string;

            if (isGradient)
                return gradientPattern;
            else
                return patternName;
         }
        
        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Each slot left as DoNothing leaves its source unchanged. A null or non-string value
            // therefore changes nothing at all.
            object[] unsetValues = new object[] {System.Windows.Data.Binding.DoNothing, System.Windows.Data.Binding.DoNothing, System.Windows.Data.Binding.DoNothing};
            if (value == null)
                return unsetValues;
            
            string patternName = value as string;
            if (patternName == null)
                return unsetValues;

            if( Autodesk.AutoCAD.Windows.Data.HatchPatterns.Instance.GradientPatterns.Contains(patternName) )
            {
                // The type is boxed as Int16, the same width Convert reads it as. The name goes
                // only into the gradient slot and the pattern name is untouched; the else branch
                // mirrors this.
                unsetValues[0] = (Int16)1;
                unsetValues[2] = patternName;
            }
            else
            {
                unsetValues[0] = (Int16)0;
                unsetValues[1] = patternName;
            }

            return unsetValues;
        }
    }
}
