/*
 * A ribbon spinner whose text is a plain number when IsScale is set and a drawing-units value
 * otherwise; parsed values must lie above Minimum. A class-wide key handler returns focus to the
 * drawing view on Enter or Escape in the spinner's text box, and copying a spinner raises
 * ObjectCloned.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

using Autodesk.Windows;
using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Ribbon
{
    internal class HatchScaleNoUnitsSpinner : RibbonSpinner, INotifyObjectCloned
    {
        static HatchScaleNoUnitsSpinner()
        {
            // The handler is registered for every TextBox in the application the first time this
            // type is used; OnKeyDown picks out the spinner's boxes by their DataContext.
            EventManager.RegisterClassHandler(typeof(TextBox), UIElement.KeyDownEvent, new KeyEventHandler(OnKeyDown));
        }
        #region Event Handlers

        private static void OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Source != null && (e.Key == Key.Return || e.Key == Key.Escape))
            {
                DebugUtil.Assert(e.Source is TextBox);
                FrameworkElement el = e.Source as FrameworkElement;
                if (el != null && el.DataContext is HatchScaleNoUnitsSpinner)
                {
                    // The key is not marked handled, so other handlers still see it.
                    Utils.SetFocusToDwgView();
                }
                return;
            }
            DebugUtil.Assert(e.Source != null);
        }
            
        #endregion
 
        public bool IsScale{get;set;}

        #region INotifyObjectCloned
        public event EventHandler<ObjectClonedEventArgs> ObjectCloned;
        void OnObjectCloned(object clonedObj)
        {
            if (ObjectCloned != null)
                ObjectCloned(this, new ObjectClonedEventArgs(this, clonedObj));
        }
        #endregion

        /// <summary>
        /// ObjectCloned is raised before IsScale is copied, so handlers see the copy with its
        /// earlier IsScale.
        /// </summary>
        public override void CopyFrom(RibbonItem source)
        {
            base.CopyFrom(source);
            HatchScaleNoUnitsSpinner spinnerSource = source as HatchScaleNoUnitsSpinner;
            if (spinnerSource != null)
            {
                spinnerSource.OnObjectCloned(this);
                IsScale = spinnerSource.IsScale;
            }
        }
        override protected string ConvertToString(object value, System.Globalization.CultureInfo info)
        {
            if (value == null)
                return string.Empty;
            if (value is double)
            {
                if (this.IsScale)
                    return TextIPEUtils.NoUnitsNumberToString((double)value);
                else
                    return  Utils.NumberToUnitsString((double)value);
            }
            return value.ToString();
        }
        /// <summary>
        /// Parsing starts from Minimum, or from 0 when there is none. Outside the invariant culture
        /// a number must be strictly greater: with Minimum 0, the text 0 returns null, just as
        /// unparsable text does. Under the invariant culture any parsed number is returned.
        /// </summary>
        override protected object ConvertFromString(string stringValue, System.Globalization.CultureInfo info)
        {
            double minValue = this.Minimum == null ? 0 : (double)this.Minimum;
            double value = minValue;
 
            bool isNumber = false;
            if (this.IsScale)
                isNumber = TextIPEUtils.StringToNoUnitsNumber(stringValue, ref value);
            else
                isNumber = Utils.UnitsStringToNumber(stringValue, ref value);
            if (isNumber)
                if (info.Equals(System.Globalization.CultureInfo.InvariantCulture) || value > minValue)
                    return value;
            return null;
        }
    }
}
