/*
 * Value converters that link ribbon slider and text-box bindings to one stored number, plus plain
 * data classes that XAML can fill with contextual tab selection rules.
 * SliderItemToSliderControlConverter routes Convert and ConvertBack to four virtual hooks: text
 * when the binding wants a string, slider position otherwise. Subclasses override those hooks to
 * map lens length, field of view, step size, date and time onto their own slider scales. Rule,
 * AssemblyReference and TabSelectorRules only hold properties, and their parameterless
 * constructors create the lists XAML adds into.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Windows;
using System.Reflection;
using System.Windows.Markup;
using System.CodeDom.Compiler;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Ribbon;
using Microsoft.CSharp;
using Autodesk.Windows;
using System.Windows.Interop;
using Autodesk.AutoCAD.ApplicationServices.Core;
using AcRx = Autodesk.AutoCAD.Runtime;
using AcWin = Autodesk.Windows;
using Autodesk.AutoCAD.ApplicationServices;
using System.Windows.Controls.Primitives;
using System.Windows.Controls;
using System.Drawing;
using Autodesk.AutoCAD.Windows;
using Microsoft.Win32;
using Autodesk.AutoCAD.Internal;
using Image = System.Drawing.Image;
using AdWin = Autodesk.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.EditorInput;
namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// Base converter whose slider mapping is the identity and whose text uses FormatString;
    /// subclasses replace only the hooks they need.
    /// </summary>
    internal class SliderItemToSliderControlConverter : IValueConverter
    {
        /// <summary>
        /// Optional .NET numeric format string; when null or empty, ConvertToText falls back to
        /// plain ToString().
        /// </summary>
        private string msFormatString;

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a string target type gets text; every other target is treated as a slider, and
            // the value is unboxed as double, so it must be a boxed double.
            if (targetType.Equals(typeof(string)))
                return ConvertToText((double)value);
            return ConvertToSliderValue((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is string)
            {
                double dVal = ConvertFromText((string)value);
                // NaN from a failed parse becomes Binding.DoNothing, so bad text leaves the bound
                // source unchanged instead of writing NaN into it.
                return double.IsNaN(dVal) ? System.Windows.Data.Binding.DoNothing : dVal;
            }
            return ConvertFromSliderValue((double)value);
        }

        #endregion
        protected virtual double ConvertToSliderValue(double fVal)
        {
            return fVal;
        }

        protected virtual double ConvertFromSliderValue(double fVal)
        {
            return fVal;
        }

        protected virtual String ConvertToText(double fVal)
        {
            var text = (double)fVal;

            return !String.IsNullOrEmpty(msFormatString) ? text.ToString(msFormatString) : text.ToString();
        }

        protected virtual double ConvertFromText(String sText)
        {
            double dVal = 0;
            try
            {
                if (!String.IsNullOrEmpty(sText)) {
                    dVal = System.Convert.ToDouble(sText);
                }
            }
            catch (FormatException)
            {
                return double.NaN;
            }
            return dVal;
        }

        public String FormatString
        {
            set { msFormatString = value; }
            get { return msFormatString; }
        }
   
    }
    /// <summary>
    /// Maps a lens length onto slider positions 0 to 2500 in three pieces: 0.786 to 15, 15 to 200
    /// and 200 to 100000.
    /// </summary>
    internal class Nav3DLensLengthConverter : SliderItemToSliderControlConverter
    {
        public static bool TryParse(string sText, out double result)
        {
            if (string.IsNullOrEmpty(sText))
            {
                result = 0;
                return false;
            }
            sText = sText.Trim();
            // AllowDecimalPoint alone rejects signs, thousands separators and exponents, and it
            // does not skip whitespace, which is why the text is trimmed first.
            bool bSuccess = double.TryParse(sText, System.Globalization.NumberStyles.AllowDecimalPoint,
                                            System.Globalization.CultureInfo.CurrentCulture,
                                            out result);

            // Parsed values below 0.786 count as failures, which matches the bottom of the slider
            // range.
            if (result < 0.786)
                bSuccess = false;
            return bSuccess;
        }
        /// <summary>
        /// Uses half of the 36 mm width, so the angle is 2·atan(18/L) in radians; for example, 50
        /// gives 2·atan(0.36) ≈ 0.691.
        /// </summary>
        public static double LensLengthToFOV(double lenslength)
        {
            // Assumes a 36x24 sensor, the only sensor size used with lens length in default AutoCAD.

            double fov = Math.Atan(18.0 / lenslength);
            double dFov = fov * 2.0;
            return dFov;
        }

        protected override String ConvertToText(double fVal)
        {
            return fVal.ToString("F2");
        }
        protected override double ConvertFromText(String sText)
        {
            double dVal;
            return TryParse(sText, out dVal) ? dVal : double.NaN;
        }
        protected override double ConvertToSliderValue(double fVal)
        {
            double sliderPos;
            double pVal = fVal;

            sliderPos = 500;
            if (pVal > 100000)
                sliderPos = 2500;
            else if (pVal < 0.786)
                sliderPos = 0;
            else if (pVal < 15.0)
            {
                // 0.786 - 15, this is extrapolated somewhat from everything between 15-50
                // SliderPos between 0 - 150
                double divisor = 0.09476;
                // Lower piece: 0.786 maps to 0, and 15 maps to (15 − 0.786) / 0.09476 ≈ 150, where
                // the linear piece (value × 10) takes over.
                sliderPos = (pVal - 0.786) / divisor;
                
            }
            else if(pVal >= 15.0 && pVal <= 200)
            {
                // SliderPos between 150 - 2000
                // 15-200, linear, directly tied to SliderPos
                sliderPos = pVal * 10;
            }
            else
            {
                // SliderPos between 2000 - 2500
                double divisor = 199.6;
                // Upper piece: 200 maps to 2000, and 100000 maps to 2000 + 99800 / 199.6 = 2500.
                // Anything above 100000 was already pinned to 2500.
                sliderPos = 2000 + (pVal - 200) / divisor;
            }

            return sliderPos;
        }

        protected override double ConvertFromSliderValue(double fVal)
        {
            // Inverse of ConvertToSliderValue: 0 maps to 0.786, 150 to 15, 2000 to 200 and 2500 to
            // 100000. Positions below 0 give lengths under 0.786, and positions past 2500 give
            // lengths above 100000.
            double lVal = 50.0;

            if( fVal < 150)
            {
                // SliderPos between 0 - 150
                double divisor = 0.09476;
                lVal = 0.786 +  fVal * divisor;
            }
            else if(fVal >= 150 && fVal <= 2000)
            {
                // SliderPos between 150 - 2000, Linear
                // 15 - 200

                lVal = fVal / 10;
            }
            else
            {
                // SliderPos between 2000 - 2500
                // 200 - 100000

                double divisor = 199.6;
                lVal = 200 + (fVal - 2000) * divisor;
            }

            return lVal;
        }
    }
    /// <summary>
    /// The text shows a field-of-view angle while the bound value stays a lens length. The slider
    /// hooks are not overridden, so the slider uses the base identity mapping.
    /// </summary>
    internal class Nav3DFOVConverter : SliderItemToSliderControlConverter
    {
        public static bool TryParse(string sText, out double result)
        {
            if (string.IsNullOrEmpty(sText))
            {
                result = 0;
                return false;
            }

            try
            {
                sText = sText.Trim();
                // The text is read as an angle and turned into a lens length, so ConvertBack hands
                // the source a lens length like the other lens converter. Any exception makes the
                // parse fail.
                result = Converter.StringToAngle(sText, AngularUnitFormat.Degrees);
                result = FOVToLensLength(result);
            }
            catch (System.Exception)
            {
                result = 0;
                return false;
            }

            return true;
        }

        // From FOV in radians to lens length
        public static double FOVToLensLength(double fieldOfView)
        {
            // Inverse of LensLengthToFOV, 18 / tan(fov / 2): an angle of about 0.691 gives back
            // roughly 50.
            double angle = fieldOfView;
            double half = angle / 2;

            // distance between eye and side of 36mm vertically is 18mm
            // Find adjacent using tan(angle) = opposite / adjacent
            return 18.0 / Math.Tan(half);
        }

        protected override string ConvertToText(double fVal)
        {
            try
            {
                double dFov = Nav3DLensLengthConverter.LensLengthToFOV(fVal);
                // Any exception while formatting yields an empty string rather than propagating.
                return Converter.AngleToString(dFov, AngularUnitFormat.Current, -1);
            }
            catch (System.Exception)
            {
                return "";
            }
        }
        protected override double ConvertFromText(string sText)
        {
            double dDistance;
            return TryParse(sText, out dDistance) ? dDistance : double.NaN;
        }
    }
    /// <summary>
    /// Maps a step size onto the slider in three pieces: linear below 1, linear from 1 to 1000, and
    /// logarithmic above 1000.
    /// </summary>
    internal class Nav3DStepSizeConverter : SliderItemToSliderControlConverter
    {
        public static bool TryParse(string sText, out double result)
        {
            if (string.IsNullOrEmpty(sText))
            {
                result = 0;
                return false;
            }

            // Unlike the lens parser, this one does not trim, so surrounding whitespace makes the
            // parse fail. Signs are also rejected.
            bool bSuccess= double.TryParse(sText, System.Globalization.NumberStyles.AllowDecimalPoint,
                                            System.Globalization.CultureInfo.CurrentCulture,
                                            out result);
            return bSuccess;
        }

        protected override String ConvertToText(double fVal)
        {
            // Gives four to five decimals; for example, 2.5 gives "2.5000". The leading # means
            // there is no zero before the point, so 0.5 gives ".5000".
            return fVal.ToString("#.0000#");
        }
        protected override double ConvertFromText(String sText)
        {
            double dVal;
            return TryParse(sText, out dVal) ? dVal : double.NaN;
        }
        protected override double ConvertToSliderValue(double fVal)
        {
            //      Value	        Interpolation	    SliderValue
            //      0.001	        linear              1.0
            //      1.0             linear              150
            //      1000	        linear              880
            //      above 1000      logarithmic         (log10(stepsize) - 3) * 40 + 880

            double sliderValue;
            if (fVal < 1.0)
            {
                double div = 1.0 / 150.0;
                double div2 = fVal / div;
                // Below 1 the value is multiplied by 150 and then 1 is added, so 0.5 maps to 76.
                sliderValue = div2 + 1;
            }
            else if (fVal >= 1.0 && fVal <= 1000.0)
            {
                // the value 0.73 is the slope between 1 -> 1000 taken from playing around with slider value.
                 sliderValue = 150 + (fVal * 0.73);
            }
            else
            {
                double dLog = Math.Log10(fVal);
                // Above 1000 each power of ten adds 40: 10000 gives (4 − 3) × 40 + 880 = 920.
                sliderValue = ((dLog - 3.0) * 40) + 880;
            }

            return sliderValue;
        }

        protected override double ConvertFromSliderValue(double fVal)
        {
            double stepsize;

            if (fVal <= 150)
            {
                // Inverse pieces: 76 gives 0.5, 880 gives (880 − 150) × 1.36986 ≈ 1000, and 920
                // gives 10^4 = 10000.
                stepsize = (fVal - 1) / 150.0;
            }
            else if (fVal > 150 && fVal <= 880)
            {
                // the value 1.36986301369863 is the slope between 1 -> 1000 taken from playing around with slider value.
                stepsize = (fVal - 150) * 1.36986301369863;
            }
            else
            {
                stepsize = Math.Pow(10.0, ((fVal - 880) / 40.0) + 3);
            }
            return stepsize;
        }

    }

    /// <summary>
    /// Changes only the text to two decimals; the slider value equals the bound value.
    /// </summary>
    internal class LightsMidTonesConverter : SliderItemToSliderControlConverter
    {
        protected override string ConvertToText(double fVal)
        {
            return fVal.ToString("F2");
        }
    }
    /// <summary>
    /// The bound value is a DateTime tick count, and the slider position is the day of the year.
    /// </summary>
    internal class LightsDateConverter : SliderItemToSliderControlConverter
    {
        protected override string ConvertToText(double fVal)
        {
            var time = new DateTime((long)fVal);
            // Takes the first short-date ('d') pattern of the current culture.
            return time.GetDateTimeFormats('d')[0];
        }

        protected override double ConvertToSliderValue(double fVal)
        {
            var dateTime = new DateTime((long)fVal);
            // DayOfYear runs from 1 to 366 and discards the year.
            return dateTime.DayOfYear;
        }

        protected override double ConvertFromSliderValue(double fVal)
        {

            var dateTime = new DateTime(DateTime.Today.Year,1,1,0,0,0,DateTimeKind.Local);
            // Rebuilds the date in the current year at local midnight; for example, 32 gives 1
            // February. A fractional position is truncated.
            dateTime = dateTime.AddDays((int)fVal - 1);
            return dateTime.Ticks;
        }
    }
    /// <summary>
    /// The bound value is ticks, and the slider position is minutes since midnight.
    /// </summary>
    internal class LightsTimeConverter : SliderItemToSliderControlConverter
    {
        protected override string ConvertToText(double fVal)
        {
            var time = new DateTime((long)fVal);
            return time.GetDateTimeFormats('t')[0];
        }

        protected override double ConvertToSliderValue(double fVal)
        {
            var dateTime = new DateTime((long)fVal);
            // For example, 13:30 gives 810.
            return dateTime.TimeOfDay.TotalMinutes;
        }

        protected override double ConvertFromSliderValue(double fVal)
        {

            var dateTime = new DateTime(DateTime.Today.Year, 1, 1, 0, 0, 0, DateTimeKind.Local);
            // Position 810 gives 13:30 on 1 January of the current year, so the original date part
            // is not kept.
            dateTime = dateTime.AddMinutes((int)fVal);
            return dateTime.Ticks;
        }
    }

    /// <summary>
    /// Element content written in XAML goes into Content.
    /// </summary>
    [ContentProperty("Content")]
    public class Rule
    {
        public Rule()
        {
            Tabs = new List<string>();
            Activate = false;
            // By default a rule has both trigger flags set.
            Trigger = TriggerCondition.Selection | TriggerCondition.SystemVariable;
        }
        public Rule(string uid, string displayName, bool activate, string theme, int trigger)
        {
            Tabs = new List<string>();
            Uid = uid;
            DisplayName = displayName;
            Activate = activate;
            Theme = theme;
            // The integer is cast to the flags enum without any check.
            Trigger = (TriggerCondition)trigger;
        }
        [Flags]
        public enum TriggerCondition
        {
            Selection = 1,
            SystemVariable = 2
        };
        public string DisplayName { get; set; }
        public List<string> Tabs { get; private set; }
        public string Content { get; set; }

        public string Uid { get; set; }
        public TriggerCondition Trigger
        {
            get;
            set;
        }
        public bool Activate { get; set; }
        public String Theme { get; set; }
    }
    public class AssemblyReference
    {
        public AssemblyReference()
        {
        }
        public String Namespace { get; set; }
        public String Assembly { get; set; }
    }
    /// <summary>
    /// Its XAML element content fills Rules, and Ordering decides precedence when several rule sets
    /// are merged.
    /// </summary>
    [ContentProperty("Rules")]
    public class TabSelectorRules
    {
        private List<AssemblyReference> m_refs;
        public TabSelectorRules()
        {
            Rules= new List<Rule>();
            m_refs = new List<AssemblyReference>();
        }
        /// <summary>
        /// Has only a getter, so XAML adds to the list created in the constructor.
        /// </summary>
        public List<AssemblyReference> References
        {
            get { return m_refs; }
        }
        public List<Rule> Rules { get; private set; }
        public int Ordering { get; set; }
    }
}
