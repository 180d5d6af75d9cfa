using System;
using System.Windows.Data;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.ApplicationServices;

using Colors = Autodesk.AutoCAD.Colors;
using AcApp = Autodesk.AutoCAD.ApplicationServices.Application;
using AcWinData = Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A converter class for setting/adding a new color values in UI controls like ComboBox, Gallery, Command button etc
    /// </summary>
    class AddNewColorConverter : System.Windows.Data.IValueConverter
    {
        private static INamedValue mExtraColorItem;
        private static INamedValue mByLayerColorItem;
        private static INamedValue mByBlockColorItem;
        #region IValueConverter Members

        /// <summary>
        /// Converter method to set new user color if new color is available in DwgColorCollection
        /// This method does not return new value to UI based on new color index. Before returning compatible value to UI, UI controls 
        /// should check for their compartness with new color value explicitly.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return AddColorIfNotContain(value);
        }

        /// <summary>
        /// Converter method to set new user color if new color is available in DwgColorCollection
        /// This method does not return new value to UI based on new color index. Before returning compatible value to UI, UI controls 
        /// should check for their compartness with new color value explicitly.
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return AddColorIfNotContain(value);
        }

        /// <summary>
        /// This method adds a new color value as last value in color dictionary and returns the newly added value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static object AddColorIfNotContain(object value)
        {
            ColorCollection collection = AcApp.UIBindings.Collections.Colors;
            if (null != collection)
            {
                value = collection.AddIfNotContain(value);
            }
            return value;
        }
        #endregion

        /// <summary>
        /// Property to get "Extra" tag Named color value
        /// </summary>
        public static AcWinData.INamedValue ExtraColorItem
        {
            get
            {
                if (null == mExtraColorItem)
                {
                    ColorCollection colorCol = AcApp.UIBindings.Collections.Colors;
                    for (int i = 0; i < colorCol.Count; i++)
                    {
                        INamedValue item = colorCol[i] as INamedValue;
                        Colors.Color colorVal = item.Value as Colors.Color;
                        if (colorVal.ColorIndex == 257)
                        {
                            mExtraColorItem = item;
                            break;
                        }
                    }
                }
                return mExtraColorItem;
            }
        }

        /// <summary>
        /// Returns the "ByLayer" color item of DwgColorCollection if present else returns null 
        /// </summary>
        public static INamedValue ByLayerColorItem
        {
            get
            {
                if (null == mByLayerColorItem)
                {
                    ColorCollection colorCol = AcApp.UIBindings.Collections.Colors;
                    for (int i = 0; i < colorCol.Count; i++)
                    {
                        INamedValue item = colorCol[i] as INamedValue;
                        Colors.Color colorVal = item.Value as Colors.Color;
                        if (colorVal.ColorIndex == 256)
                        {
                            mByLayerColorItem = item;
                            break;
                        }
                    }
                }
                return mByLayerColorItem;
            }
        }

        /// <summary>
        /// Returns the "ByBlock" color item of DwgColorCollection if present else returns null 
        /// </summary>
        public static INamedValue ByBlockColorItem
        {
            get
            {
                if (null == mByBlockColorItem)
                {
                    ColorCollection colorCol = AcApp.UIBindings.Collections.Colors;
                    for (int i = 0; i < colorCol.Count; i++)
                    {
                        INamedValue item = colorCol[i] as INamedValue;
                        Colors.Color colorVal = item.Value as Colors.Color;
                        if (colorVal.ColorIndex == 0)
                        {
                            mByBlockColorItem = item;
                            break;
                        }
                    }
                }
                return mByBlockColorItem;
            }
        }
    }
}
