/*
 * Lets a StandardConverter's SourceType and TargetType be set through WPF data binding, and
 * filters out conversions that did nothing. The two dependency properties forward each new value
 * into the wrapped StandardConverter from their change callbacks, so the wrapped converter only
 * learns a type once the property actually changes. Convert and ConvertBack hand the work to the
 * wrapped converter and then compare types. If the result came back as the input's own type while
 * a different type was expected, Binding.DoNothing is returned so the binding keeps its current
 * value.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Colors;

namespace Autodesk.AutoCAD.Ribbon
{
  internal class BindableStandardConverter : 
  DependencyObject, 
  IValueConverter
    {
        /// <summary>
        /// Registered with a null default and a change callback. The null default is never pushed
        /// into the wrapped converter; only later assignments or binding updates reach it.
        /// </summary>
        public static readonly DependencyProperty SourceTypeProperty = 
            DependencyProperty.Register("SourceType", 
                                        typeof(Type), 
                                        typeof(BindableStandardConverter),
                                        new PropertyMetadata(null, OnSourceTypeChanged));

      public static readonly DependencyProperty TargetTypeProperty = 
                DependencyProperty.Register("TargetType", 
                                            typeof(Type), 
                                            typeof(BindableStandardConverter),
                                            new PropertyMetadata(null, OnTargetTypeChanged));

        /// <summary>
        /// The one wrapped converter per instance, and the only state the dependency properties
        /// write into. Both conversion directions read its SourceType and TargetType back.
        /// </summary>
        StandardConverter m_converter = new StandardConverter();

        protected static void OnSourceTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BindableStandardConverter converter = (BindableStandardConverter)obj;
            // A cleared property arrives here as null and is forwarded as null, so the wrapped
            // converter's type is reset rather than kept.
            converter.m_converter.SourceType = (Type)e.NewValue;
        }

        protected static void OnTargetTypeChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            BindableStandardConverter converter = (BindableStandardConverter)obj;
            converter.m_converter.TargetType = (Type)e.NewValue;
        }

        /// <summary>
        /// Get or sets the source type for conversion.
        /// </summary>
        public Type SourceType
        {
            get
            {
                return (Type)GetValue(SourceTypeProperty);
            }
            set
            {
                SetValue(SourceTypeProperty, value);
            }
        }

        /// <summary>
        /// Get or sets the target type for conversion.
        /// </summary>
        public Type TargetType
        {
            get
            {
                return (Type)GetValue(TargetTypeProperty);
            }
            set
            {
                SetValue(TargetTypeProperty, value);
            }
        }

        /// <summary>
        /// Implementation of IValueConverter.Convert().
        /// </summary>
        /// <param name="value">Converted object.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Converter parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns>Converted object.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The wrapped converter runs first; the code below only decides whether its result is
            // passed on or dropped.
            object conversionTarget = m_converter.Convert(value, targetType, parameter, culture);

            // If we have converted to a different type than what we expected,
            // let XAML handle the conversion...
            if (m_converter.TargetType != null)
                targetType = m_converter.TargetType;

            // GetType is called on both value and the result, so a null in either is passed on.
            // Example: a string comes in, the expected type is double, and the wrapped converter
            // returns a string, so DoNothing is returned and the target is left as it was.
            if ( value != null && conversionTarget != null && value.GetType() != targetType && value.GetType() == conversionTarget.GetType() )
                return Binding.DoNothing;
            else
                return conversionTarget;
        }

        /// <summary>
        /// Implementation of IValueConverter.ConvertBack()
        /// </summary>
        /// <param name="value">Converted object.</param>
        /// <param name="targetType">Target type.</param>
        /// <param name="parameter">Converter parameter.</param>
        /// <param name="culture">CultureInfo.</param>
        /// <returns>Converted object.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Mirrors Convert, except that the expected type taken from the wrapped converter is
            // SourceType, since the value is travelling back to the source.
            object conversionTarget = m_converter.ConvertBack(value, targetType, parameter, culture);

            // If we have converted to a different type than what we expected,
            // let XAML handle the conversion...
            if (m_converter.SourceType != null)
                targetType = m_converter.SourceType;

            if (value != null && conversionTarget != null && value.GetType() != targetType && value.GetType() == conversionTarget.GetType())
                return Binding.DoNothing;
            else
                return conversionTarget;
        }
    }
}
