/*
 * Supplies a ribbon spinner that shows doubles without units, plus WPF value converters that turn
 * AutoCAD system variables, viewport state and table cell ranges into values for ribbon controls.
 * LOCKUI and NAVVCUBEDISPLAY are treated as bit fields. Their Convert methods test whether the
 * chosen bits are all set. Their ConvertBack methods read the variable again and set or clear only
 * those bits, so other bits are kept. Several ConvertBack methods act directly, by setting a
 * variable, toggling the text window or sending a command, and then return UnsetValue. The two
 * cell range converters open a read transaction on the bound data item and test the range inside
 * it.
 */
using System;
using System.ComponentModel;
using System.Linq;
using Autodesk.AutoCAD.Runtime;

using Autodesk.Windows;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;
using System.Windows;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System.Globalization;
using Autodesk.AutoCAD.Windows.Data;
using System.Windows.Data;
using Autodesk.Internal.Windows;
using System.Windows.Controls;
using Application = Autodesk.AutoCAD.ApplicationServices.Core.Application;


namespace Autodesk.AutoCAD.Ribbon
{    
    internal class RibbonFormattedSpinner : RibbonSpinner
    {
        /// <summary>
        /// Null becomes an empty string and doubles are formatted by NoUnitsNumberToString. Any
        /// other value uses its own ToString.
        /// </summary>
        protected override string ConvertToString(object value, System.Globalization.CultureInfo info)
        {
            if (value == null)
            {
                return "";
            }
            else if (value is double)
            {
                return TextIPEUtils.NoUnitsNumberToString((double)value);
            }
            return value.ToString();
        }

        protected override object ConvertFromString(string stringValue, System.Globalization.CultureInfo info)
        {
            double retVal = 0.0;

            // Parsing uses NumberStyles.Number and the given culture. Text that does not parse
            // returns null rather than 0. For example, "1,234.5" under en-US gives 1234.5, while
            // "abc" gives null.
            if (double.TryParse(stringValue, System.Globalization.NumberStyles.Number, info, out retVal))
            {
                return retVal;
            }

            return null;
        }
    }

    internal class LockUIToBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value must be a boxed short and the parameter a numeric string, or the
            // casts throw.
            short val = (short)value;
            string strParam = (string)parameter;
            short param = Int16.Parse(strParam, NumberStyles.Integer, culture);
            // The test is true only when every bit in the parameter is set. With LOCKUI 5 (binary
            // 101), parameter "4" gives 5 & 4 = 4, which is true; parameter "2" gives 5 & 2 = 0,
            // which is false.
            bool bResult = (val & param) == param;
            return bResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // GET current value and update systemvariable with new value
            object objSetting = Application.GetSystemVariable("LOCKUI");

            if (objSetting == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // The current value is read so that bits other than the parameter's survive. With
            // current 5 and parameter 2, checking gives 5 | 2 = 7. With parameter 4, unchecking
            // gives 5 & ~4 = 1.
            short nCurrentSetting = System.Convert.ToInt16(objSetting);
            short param = Int16.Parse((string)parameter, NumberStyles.Integer, culture);

            if ((bool)value)
            {
                param = (short)(nCurrentSetting | param);
            }
            else
            {
                param = (short)(nCurrentSetting & ~param);
            }

            // The variable is written here, and UnsetValue is returned so WPF does not also assign
            // the binding source.
            Application.SetSystemVariable("LOCKUI", param);

            return DependencyProperty.UnsetValue;
        }

        #endregion
    }

    /// <summary>
    /// Converts NAVVCUBEDISPLAY number to Boolean for display in the UI.
    /// Displays a grayed out checkbox if NAVVCUBEDISPLAY is 0
    /// </summary>
    internal class ViewCubeToBooleanConverter : IMultiValueConverter
    {
        /// <summary>
        /// These bits of NAVVCUBEDISPLAY are tested: 2 when the current viewport's visual style is
        /// 2D, and 1 otherwise.
        /// </summary>
        private const short Shown2dState = 2;
        private const short Shown3dState = 1;

        public object Convert(object[] value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null second binding value yields false without reading the first value.
            if (value[1] == null) return false;

            short ShownState;

            try
            {
                // Only an InvalidCastException is turned into false here.
                ShownState = System.Convert.ToInt16(value[0]);
            }
            catch (InvalidCastException) //If the conversion fails, just return false
            {
                return false;
            }

            //What bit of the nav vis shown state should it check
            short hideState = isVS2dType() ? Shown2dState : Shown3dState;

            //Bitwise check if the view cube is configured to be displayed.
            bool bResult = (ShownState & hideState) == hideState;
            return bResult;
        }

        //WPF converter signature - only used if the display setting is changed via the UI.
        public object[] ConvertBack(object value, Type[] targetType, object parameter, CultureInfo culture)
        {
            object[] results = new object[2];
            // Slot 1 is DoNothing so the second binding source is left alone. On the early returns
            // below, slot 0 stays null.
            results[1] = Binding.DoNothing;

            object objSetting = Application.GetSystemVariable("NAVVCUBEDISPLAY");
            if (objSetting == null)
            {
                return results;
            }

            short ShownState;
            try
            {
                ShownState = System.Convert.ToInt16(objSetting);
            }
            catch (InvalidCastException) //If the variable is mangled, just abort the re-set
            {
                return results;
            }

            short hideState = isVS2dType() ? Shown2dState : Shown3dState;

            if ((bool)value)
            {
                // With NAVVCUBEDISPLAY 1 in a 2D style, checking gives 1 | 2 = 3. With 3 in a 3D
                // style, unchecking gives 3 & ~1 = 2.
                hideState = (short)(ShownState | hideState);
            }
            else
            {
                hideState = (short)(ShownState & ~hideState);
            }
            results[0] = hideState;

            return results;
        }

        private bool isVS2dType()
        {
            // IsVS2dType is looked up by name, ignoring case, through TypeDescriptor on the
            // current viewport binding object, and its value is cast to bool.
            PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.CurrentViewport);
            PropertyDescriptor dc = properties.Find("IsVS2dType", true);
            return (bool)dc.GetValue(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.CurrentViewport);
        }
    }

    // This class is used to call the internal function which shows or hides the text window.
    internal class ShowHideTextWindowConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            short nShown = (short)value;

            // Any positive value counts as shown, while zero or a negative value counts as hidden.
            return (nShown > 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The window is shown or hidden directly, and UnsetValue keeps WPF from writing back
            // to the source.
            Utils.ShowHideTextWindow((bool)value);

            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Converts the bound value to a Boolean type by comparing against a constant int.
    /// </summary>
    internal class EqualToValueBooleanConverter : IValueConverter
    {
        private int m_nValue;
        public int CompareValue
        {
            get { return m_nValue; }
            set { m_nValue = value; }
        }

        #region IValueConverter Members

        /// <summary>
        /// The bound value goes into nParam and the comparison value into nValue. The comparison
        /// value comes from the parameter when one is given, otherwise from CompareValue.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool bRetVal = true;
            int nValue = 0;
            int nParam = System.Convert.ToInt32(value);

            if (parameter != null)
            {
                if (parameter is int)
                {
                    nValue = (int)parameter;
                }
                else if (parameter is string)
                {
                    // int.TryParse without a culture argument uses the current culture. A string
                    // that fails to parse makes the result false whatever the bound value.
                    if(int.TryParse((string)parameter, out nValue) == false)
                    {
                        bRetVal = false;
                    }
                }
                else
                {
                    // A parameter of any other type, such as a double 3.0, also yields false.
                    bRetVal = false;
                }
            }
            else
            {
                nValue = this.CompareValue;
            }
            
            if(bRetVal)
            {
                // For example, bound value 3 with parameter "3" gives true, and with no parameter
                // and CompareValue 4 gives false.
                bRetVal = (nParam == nValue);
            }
            
            return bRetVal;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }

    /// <summary>
    /// Implements a value converter to check if the passed cell range supports data link operations.
    /// </summary>
    internal class CellRangeToCanDataLinkConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The transaction opens the item for reading and is disposed when the block ends,
            // including on the early return.
            using (IDataItemTransaction trans = (value as IDataItem).StartTransaction(OpenMode.ForRead))
            {
                CellRange cr = trans.Item as CellRange;
                bool? canDataLink = cr.IsContentEditable;
                // Only an explicit false blocks the range, so a null IsContentEditable lets the
                // check go on.
                if (canDataLink.HasValue && canDataLink.Value == false)
                {
                    return false;
                }

                ObjectIdCollection dataLinkIds = cr.GetDataLink();
                int count = dataLinkIds.Count;
                // A range with no data link or exactly one is allowed, and two or more give false.
                return ((count == 0) || (count == 1));
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Implements a value converter to check if the passed cell range supports manage content
    /// </summary>
    internal class CellRangeToCanManageContentConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            using (IDataItemTransaction trans = (value as IDataItem).StartTransaction(OpenMode.ForRead))
            {
                CellRange cr = trans.Item as CellRange;
                // Only a single cell qualifies, so multi-cell ranges return false before
                // editability is checked.
                if (!cr.IsSingleCell)
                {
                    return false;
                }

                bool? canDataLink = cr.IsContentEditable;
                if (canDataLink.HasValue && canDataLink.Value == false)
                {
                    return false;
                }

                // Even an editable single cell returns true only when it is a multiple content
                // cell.
                return cr.TopLeft.CellType == TableCellType.MultipleContentCell;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    internal class DataItemToCommandConverter : IValueConverter
    {
        #region Properties

        public string Command { get; set; }

        #endregion
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Values pass to the target unchanged, and all the work happens in ConvertBack.
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue and null return early without sending any command.
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return null;
            }

            // we only need the name of the item so get it from INamedValue
            INamedValue item = value as INamedValue;
            if (item != null)
            {
                value = item.Name;
            }
            // Command is a composite format string, and the item's name, or else the value's
            // ToString, fills {0}. For example, a Command of "CMD {0} " and an item named "A" give
            // "CMD A ".
            string strCommand = string.Format(this.Command, value.ToString());
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
            // The built command string is passed to RibbonUtil.SendStringToExecute. UnsetValue is
            // returned, so the binding source never receives the chosen item.
            RibbonUtil.SendStringToExecute(strCommand, true, false, false, false, null, RibbonItemHost.DefaultToNewDocument, false, true);

            return DependencyProperty.UnsetValue;
        }

        #endregion
    }
}
