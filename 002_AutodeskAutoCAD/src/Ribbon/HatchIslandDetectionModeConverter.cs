    using System;
    using System.Windows.Data;
    using System.Windows;

    namespace Autodesk.AutoCAD.Ribbon
    {
        /// <summary>
        /// IMultiValueConverter that allows a binding to WHIPARAM.  WHIPARAM's major value is only valid
        /// in the context of WHIPMODE so you either get 1 (Normal Island Detection) or 3 (Outermost Island Detection)
        /// </summary>
        class HatchIslandDetectionModeConverter : System.Windows.Data.IMultiValueConverter
        {
            #region IMultiValueConverter Members
            public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
            {
                if (values == null || values.Length != 2)
                {
                    throw new NotSupportedException();
                }
				
                //the first value is WHIPMODE and the second is WHIPARAM
                short whipMode = (short)values[0];
                if (whipMode == 1)
                {
                    return (short)values[1];
                }
                else
                {
                    return (short)3;
                }
            }

            public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
            {
                if (value == null)
                {
                    throw new NotSupportedException();
                }
                if (!(value is short))
                {
                    throw new NotSupportedException();
                }
                short retVal = (short)value;
                object[] values = new object[2];
                values[0] = values[1] = Binding.DoNothing;
                if (retVal == 3)
                {
                    values[0] = (short)0;
                }
                else if (0 <= retVal && retVal <= 2)
                {
                    values[0] = (short)1;
                    values[1] = (short)value;
                }
                else
                {
                    throw new NotSupportedException();
                }
                return values;
            }
            #endregion
        }
    }
