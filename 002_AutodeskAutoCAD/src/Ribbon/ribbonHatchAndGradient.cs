/*
 * Provides the WPF converters and helper objects that sit between the ribbon's hatch and
 * array-editing controls and AutoCAD's UI bindings and system variables. The angle converters move
 * hatch angles between stored values and the ANGBASE/ANGDIR-relative angle shown to the user. The
 * hatch converters map a gradient flag and pattern name to a short type index, and turn scale,
 * spacing and angle text into positive numbers before writing them back. ArrayDataSource rebinds
 * its CurrentArray whenever ARRAYCREATION or the selection changes, and the array converters and
 * close command queue command-line replies. OptimizeBaseConverter holds back write-backs on a 250
 * ms timer so subclasses can apply only the latest value.
 */
using System;
using System.Windows.Data;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.Windows.Input;
using AcWindows = Autodesk.AutoCAD.Windows;
using AutodeskCAD = Autodesk.AutoCAD;
using AcApp = Autodesk.AutoCAD.ApplicationServices;
using SystemComponent = System.ComponentModel;
using WinForms = System.Windows.Forms;
using System.Windows.Controls;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.GraphicsInterface;
using Autodesk.AutoCAD.Windows.Data;

using Autodesk.AutoCAD.Internal;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
namespace Autodesk.AutoCAD.Ribbon
{
    #region


    /// <summary>
    /// Convert passes the value through unchanged, so only edits made in the control are affected.
    /// ConvertBack turns an angle in radians into degrees, makes it relative to ANGBASE, mirrors it
    /// when ANGDIR is clockwise, and returns it in radians. Example: with ANGBASE 0 and ANGDIR 1,
    /// an input of π/2 becomes 90°, is mirrored to 270° and is returned as 3π/2.
    /// </summary>
    class HatchAngleToHECommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            
            // Only a boxed double is converted; any other value, including null, is handed back
            // untouched.
            if (!(value is double))
                return value;
            
            double angle = (double)value * 180.0 / Math.PI;

            // ANGBASE is read as radians and scaled to degrees so it can be subtracted from the
            // degree value on the line above.
            double anglebase = (double)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ANGBASE") * 180.0 / Math.PI;
            bool bClockwise = System.Convert.ToBoolean(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ANGDIR"));

            double ret = angle - anglebase;
            // C# % keeps the sign of the dividend, so a negative remainder needs 360 added back.
            // Example: angle 10° with base 30° gives -20, which becomes 340.
            ret %= 360.0; if (ret < 0.0) ret += 360.0;
                                
            // Clockwise measurement mirrors the angle. Example: 340° becomes 20°.
            if( bClockwise )
                ret = 360.0 - ret;
            
            // The second normalization folds 360 back to 0, which happens when the relative angle
            // was exactly 0 and was then mirrored.
            ret %= 360.0; if (ret < 0.0) ret += 360.0;

            return ret * Math.PI / 180.0;
        }
    }
    /// <summary>
    /// Converts between a stored angle and the angle shown relative to a base direction, working in
    /// degrees. The base and direction fields are first filled from ANGBASE and ANGDIR, then
    /// replaced by every Convert call. ConvertBack therefore inverts with the pair most recently
    /// seen by Convert.
    /// </summary>
    class AngleToBaseDirAngleConverter : IMultiValueConverter
    {
        /// <summary>
        /// Held in degrees, so that ConvertBack can add it directly.
        /// </summary>
        private double m_anglebase;
        private bool   m_bClockwise;

        public AngleToBaseDirAngleConverter()
        {
            m_anglebase = (double)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ANGBASE") * 180.0 / Math.PI;
            m_bClockwise = System.Convert.ToBoolean(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("ANGDIR"));
        }

        /// <summary>
        /// values[0] is the angle, values[1] the base angle and values[2] the clockwise flag.
        /// Example: angle 100 with base 90 gives 10 counter-clockwise, or 350 when clockwise.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Returns null when the binding does not supply exactly three values or when any of
            // them is null.
            if (values == null || values.Length != 3)
            {
                return null;
            }

            if (values[0] == null || values[1] == null || values[2] == null)
            {
                return null;
            }

            double angle    = System.Convert.ToDouble(values[0]);

            // Overwrites the values cached in the constructor, so the next ConvertBack uses the
            // same base and direction that produced the displayed value.
            this.m_anglebase= System.Convert.ToDouble(values[1]);
            this.m_bClockwise = System.Convert.ToBoolean(values[2]);

            double ret = angle - m_anglebase;
            ret %= 360.0; if (ret < 0.0) ret += 360.0;

            if ( m_bClockwise )
                ret = 360.0 - ret;
            
            ret %= 360.0; if (ret < 0.0) ret += 360.0;

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] retArray = new object[3];
            // Only the angle slot receives a value; the base and direction sources are left
            // unchanged.
            retArray[1] = retArray[2] = Binding.DoNothing;

            double ret = System.Convert.ToDouble(value);

            // Steps run in the reverse order of Convert: the mirror is undone first, then the base
            // is added. Example: 350 clockwise with base 90 gives 10, then 100.
            if( m_bClockwise ) 
                ret  = 360.0 - ret;

            ret += m_anglebase;

            ret %= 360.0; 
            if (ret < 0.0) 
                ret += 360.0;

            retArray[0] = ret;

            return retArray;
        }
    }
    /// <summary>
    /// Shows the first of five bound values as angle text. A null first value displays
    /// Util.VariesString, and a value that is not a double throws NotSupportedException. The other
    /// four values are ignored when displaying and are never written back.
    /// </summary>
    class MultiValueToHatchAngleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 5)
            {
                return null;
            }

            if (values[0] == null)
            {
                return Util.VariesString;
            }

            if (!(values[0] is double))
            {
                throw new NotSupportedException();
            }

            return Autodesk.AutoCAD.Internal.Utils.AngleToString((double)values[0]);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] retArray = new object[5];
            retArray[0] = value;
            // Only slot 0 is ever written; the remaining four sources receive Binding.DoNothing.
            retArray[1] = retArray[2] = retArray[3] = retArray[4] = Binding.DoNothing;

            if (value is string)
            {
                double ret = 0.0;
                // StringToAngle parses the text in the drawing's angle format into ret.
                if (Autodesk.AutoCAD.Internal.Utils.StringToAngle((string)value,ref ret))
                {
                    retArray[0] = ret;
                }
                else
                {
                    // Text that cannot be parsed is still written back, wrapped in double quotes.
                    // A value that is not a string goes back unchanged from the assignment above.
                    retArray[0] = string.Format("\"{0}\"", value.ToString());
                }
            }

            return retArray;
        }
    }

    /// <summary>
    /// Combines a gradient flag (values[0]) and a pattern name (values[1]) into one HatchType index
    /// returned as a short. ConvertBack splits an index back into the flag and the name. Example:
    /// {false, "ansi31"} gives kPattern (2), while {true, anything} gives kGradient (1).
    /// </summary>
    class MultiValueToHatchTypeConverter : IMultiValueConverter
    {
        /// <summary>
        /// The declaration order fixes the short values 0 to 4 exchanged with the control, so
        /// reordering the members changes what each index means.
        /// </summary>
        private enum HatchType
        {
            kSolid,
            kGradient,
            kPattern,
            kUserDefined,
            kVarious
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A wrong value count or a null gradient flag both report kVarious.
            if (values == null || values.Length != 2)
            {
                return (short)HatchType.kVarious;
            }

            if (values[0] == null)
            {
                return (short)HatchType.kVarious;
            }

            // The gradient flag is tested first, so a gradient is reported whatever the pattern
            // name holds.
            bool isGradient = System.Convert.ToBoolean(values[0]);

            string pattern = values[1] as string;

            HatchType type = HatchType.kPattern;
            if (isGradient)
            {
                type = HatchType.kGradient;
            }
            else if (String.IsNullOrEmpty(pattern))
            {
                // An empty or non-string pattern name counts as kVarious.
                type = HatchType.kVarious;
            }
            else if (pattern.ToUpper() == "SOLID")
            {
                type = HatchType.kSolid;
            }
            else if (pattern.ToUpper() == "USER")
            {
                type = HatchType.kUserDefined;
            }
            else
            {
                type = HatchType.kPattern;
            }

            return (short)type;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] retArray = new object[2];

            // The value must be a boxed short; unboxing any other type, such as a boxed int,
            // throws InvalidCastException.
            HatchType type = (HatchType)(short)value;
            switch (type)
            {
                case HatchType.kGradient:
                    // Choosing gradient sets the flag to 1 and leaves the pattern name source
                    // untouched.
                    retArray[0] = (short)1;
                    retArray[1] = Binding.DoNothing;
                    break;

                case HatchType.kSolid:
                    retArray[0] = (short)0;
                    retArray[1] = "SOLID";
                    break;

                case HatchType.kUserDefined:
                    retArray[0] = (short)0;
                    retArray[1] = "USER";
                    break;

                case HatchType.kPattern:
                    retArray[0] = (short)0;
                    // Choosing a predefined pattern restores the name held in HPLASTPATTERN.
                    retArray[1] = (string)Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable("HPLASTPATTERN");
                    break;

                default:
                    // kVarious and any unknown index cannot be written back and throw.
                    throw new NotSupportedException();
            }

            return retArray;
        }
    }


    /// <summary>
    /// Works out whether an associativity control is enabled. values[0] is a flag, values[1] the
    /// associative state and values[2] a non-associative flag. Whenever it does not return false
    /// early, the result is the computed enabled state and not associative. Example: {true, false,
    /// false} gives true, and {true, true, false} gives false.
    /// </summary>
    class HatchAssociativeEnableConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
            {
                return false;
            }

            // Without the non-associative flag, the control is disabled.
            if (values[2] == null)
            {
                return false;
            }

            bool enabled = false;
            bool nonAssociative = System.Convert.ToBoolean(values[2]);

            // A null first value paired with a non-associative flag disables the control. Paired
            // with an associative flag, the control starts out enabled.
            if (values[0] == null)
            {
                if (nonAssociative)
                {
                    return false;
                }
                else
                {
                    enabled = true;
                }
            }
            else
            {
                // When the non-associative flag is set, the first value's own state is ignored.
                if (nonAssociative)
                {
                    enabled = true;
                }
                else
                {
                    enabled = System.Convert.ToBoolean(values[0]);
                }
            }

            // A null associative state keeps the computed result only in the non-associative case.
            if (values[1] == null)
            {
                if (nonAssociative)
                {
                    return enabled;
                }
                else
                {
                    return false;
                }
            }

            // An associative value forces the control off even when everything else enabled it.
            bool assoc = System.Convert.ToBoolean(values[1]);
            if (enabled)
            {
                if (assoc)
                {
                    enabled = false;
                }
            }

            return enabled;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Used only on the write side. Selecting gradient queues a -HATCHEDIT command macro from the
    /// ribbon panel instead of writing the binding source.
    /// </summary>
    internal class HatchTypeToCommandConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue and null are both returned as they arrived, so nothing happens for them.
            if (value == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            if (value == null)
            {
                return null;
            }

            bool bGradient = System.Convert.ToBoolean(value);
            if (bGradient)
            {
                string cmd = "^R^C^C_-hatchedit\n_p\n_G\n\n\n\n";
                // The selection is marked as continuing before the command is queued.
                Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.IsContinuing = true;
                RibbonUtil.SendStringToExecute(cmd, true, false, false, true, null, Autodesk.Internal.Windows.RibbonItemHost.kRibbonPanel, true, true);
            }

            // Returning UnsetValue means the binding source is not updated here; any change comes
            // from the queued command.
            return DependencyProperty.UnsetValue;
        }
    }

    /// <summary>
    /// Formats an Expression (values[0]) as text for a TextBox (values[2]). The TextBox's
    /// DataContext must be an ExpressionTextBox, which stores the expression and a flag showing
    /// whether the user has typed. values[1] is bound but not read.
    /// </summary>
    internal class MultiValueToExpressionTextConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
            {
                return Binding.DoNothing;
            }

            Autodesk.AutoCAD.Windows.Data.Expression expression = values[0] as Autodesk.AutoCAD.Windows.Data.Expression;
            TextBox textbox = values[2] as TextBox;

            if (expression == null || textbox == null)
            {
                return Binding.DoNothing;
            }

            ExpressionTextBox bridge = textbox.DataContext as ExpressionTextBox;
            
            if (bridge == null)
            {
                return Binding.DoNothing;
            }

            bridge.Expression = expression;
            // While the user's typed text is pending, that text is returned once and the flag is
            // cleared. This keeps a reformatted expression from replacing what was just typed.
            if (bridge.TextChanged)
            {
                bridge.TextChanged = false;
                return textbox.Text;
            }

            return bridge.ConvertToString(expression);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] retArray = new object[3];
            retArray[0] = Binding.DoNothing;
            retArray[1] = Binding.DoNothing;
            retArray[2] = Binding.DoNothing;

            // The value must be a string, because the cast below throws InvalidCastException for
            // other non-null types.
            if ( value != null && value != DependencyProperty.UnsetValue )
            {
                // The converter parameter selects the UnitType, either as numeric text or as an
                // int. It falls back to 0 when it is missing or cannot be parsed.
                int unitType = 0;
                if (parameter is string)
                {
                    int.TryParse((string)parameter, out unitType);
                }
                else if (parameter is int)
                {
                    unitType = (int)parameter;
                }
                retArray[0] = ExpressionTextBox.ConvertFromString((string)value, (UnitType)unitType);
            }

            return retArray;
        }
    }

    /// <summary>
    /// Picks one of two bound values by the integer index in values[2]. An index of 0 returns
    /// values[1], an index of 1 returns values[0], and any other index, non-int index or null input
    /// returns false.
    /// </summary>
    class MultiValueToPathArrayItemSpanConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type tagetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
            {
                return false;
            }

            if ( values[0] == null || values[1] == null || values[2] == null )
            {
                return false;
            }

            if ( values[2] is int)
            {
                int index = (int)values[2];
                if (index == 0)
                {
                    return values[1];
                }
                else if (index == 1)
                {
                    return values[0];
                }
                else
                {
                    return false;
                }
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // The edited value is always written to the first source, whatever the index was.
            return new object[] { value, Binding.DoNothing, Binding.DoNothing };
        }
    }
    /// <summary>
    /// Decides whether the item span control is enabled. A true bool in values[0] disables it;
    /// otherwise an int in values[1] must be greater than 0. Example: {false, 3} gives true,
    /// {false, 0} gives false and {true, 5} gives false.
    /// </summary>
    class MultiValueToPathArrayItemSpanEnabledConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type tagetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return false;
            }

            if (values[0] == null || values[1] == null)
            {
                return false;
            }

            bool enabled = true;

            // Values that are not a bool or an int leave enabled unchanged, so such inputs count
            // as enabled.
            if ( values[0] is bool)
            {
                enabled = !(bool)values[0];
            }

            if (enabled)
            {
                if (values[1] is int)
                {
                    enabled = ((int)values[1]) > 0;
                }
            }

            return enabled;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
    #endregion

    #region Array editor refresh and close

    /// <summary>
    /// Array data source. Solve the DataBinding problem caused by the ItemsSource
    /// can not observable collection. 
    /// </summary>
    public class ArrayDataSource : DependencyObject
    {
        /// <summary>
        /// Holds whatever array object the editor should show. It is filled by a one-way binding
        /// chosen in UpdateBinding.
        /// </summary>
        public static readonly DependencyProperty CurrentArrayProperty =
            DependencyProperty.Register("CurrentArray",
                                        typeof(object),
                                        typeof(ArrayDataSource),
                                        new PropertyMetadata(null));

        public object CurrentArray
        {
            get { return GetValue(CurrentArrayProperty); }
            set { SetValue(CurrentArrayProperty, value); }
        }

        /// <summary>
        /// Binds once straight away, then rebinds on every ARRAYCREATION change and every selection
        /// change.
        /// </summary>
        public ArrayDataSource()
        {
            UpdateBinding();

            // Update the array data source upon ARRAYCREATION changing.
            SystemVariable var = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["ARRAYCREATION"];
            if (var != null)
            {
                var.PropertyChanged += new System.ComponentModel.PropertyChangedEventHandler(OnArrayCreationChanged);
            }

            // Update the array data source while selection changing.
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(Selection_CollectionChanged);
        }

        private void Selection_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateBinding();
        }

        private void OnArrayCreationChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateBinding();
        }

        /// <summary>
        /// While array creation is active, binds to the array being created. Otherwise, with
        /// exactly one selected object, binds to the selection's common properties. In any other
        /// case it sets null, and that local value takes the place of any earlier binding.
        /// </summary>
        private void UpdateBinding()
        {
            // GetSysVarSafely is given 0 as its default value for ARRAYCREATION; a value of 0
            // leads to the other two branches.
            if (Util.GetSysVarSafely<short>("ARRAYCREATION", 0) != 0)
            {
                Binding binding = new Binding("ArrayCreation.CurrentArray");
                binding.Source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings;
                binding.Mode = BindingMode.OneWay;            
                BindingOperations.SetBinding(this, ArrayDataSource.CurrentArrayProperty, binding);
            }
            else if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Selection.Count == 1)
            {
                Binding binding = new Binding("Collections.Selection.CommonProperties");
                binding.Source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings;
                binding.Mode = BindingMode.OneWay;
                BindingOperations.SetBinding(this, ArrayDataSource.CurrentArrayProperty, binding);
            }
            else
            {
                CurrentArray = null;
            }
        }

        /// <summary>
        /// Created on first read and shared by every ArrayDataSource instance.
        /// </summary>
        private static ICommand mCloseCommand = null;
        public static ICommand CloseCommand
        {
            get
            {
                if (mCloseCommand == null)
                {
                    mCloseCommand = Util.CreateDelegateCommand(ExitsArrayCreation);
                }
                return mCloseCommand;
            }
        }

        /// <summary>
        /// Does nothing unless array creation is active. Otherwise it queues an "_eXit " reply,
        /// where the trailing space ends the input.
        /// </summary>
        private static void ExitsArrayCreation()
        {
            if (Util.GetSysVarSafely<short>("ARRAYCREATION", 0) != 0)
            {
                bool isProcessingKeyword = Util.GetDynamicPropertySafely<bool>(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.ArrayCreation, "IsProcessingKeyword", false);

                // While a keyword is being processed, the reply is prefixed with character 3, the
                // Ctrl+C control character.
                string replyCommand = isProcessingKeyword ? Convert.ToChar(3).ToString() + "_eXit " : "_eXit ";
                Util.SendStringToExecute(replyCommand);
            }
        }

    }

    /// <summary>
    /// Convert passes the value through. ConvertBack also queues an array "_UPdate " reply whenever
    /// array creation is active.
    /// </summary>
    public class UpdateArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// Sends the update command when setting the value during array creation.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null target type writes nothing back.
            if (targetType == null)
            {
                return Binding.DoNothing;
            }
            else if (Util.GetSysVarSafely<short>("ARRAYCREATION", 0) != 0)
            {
                bool isProcessingKeyword = Util.GetDynamicPropertySafely<bool>(Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.ArrayCreation, "IsProcessingKeyword", false);

                // Uses the same character 3 prefix as ExitsArrayCreation when a keyword is being
                // processed.
                string replyCommand = isProcessingKeyword ? System.Convert.ToChar(3).ToString() + "_UPdate " : "_UPdate ";
                Util.SendStringToExecute(replyCommand);
                // Focus returns to the drawing view after the reply is queued.
                Utils.SetFocusToDwgView();
            }

            // The value is still returned, so the binding source receives it along with the queued
            // update.
            return value;
        }
    }

    #endregion
    #region Properties extension

    /// <summary>
    /// Extends BridgeProperty onto read-only values (supports one-way bind only)
    /// </summary>
    public class ReadOnlyPropertyBridge : DependencyObject, SystemComponent.INotifyPropertyChanged
    {
        #region Extension properties

        public object SourceValue
        {
            get { return (object)GetValue(SourceValueProperty); }
            set { SetValue(SourceValueProperty, value); }
        }

        public static readonly DependencyProperty SourceValueProperty =
            DependencyProperty.Register("SourceValue",
              typeof(object),
              typeof(ReadOnlyPropertyBridge),
              new PropertyMetadata(null, OnSourceValueChanged));

        /// <summary>
        /// Raises PropertyChanged for "Value" and not "SourceValue", so bindings on Value refresh
        /// whenever the bound source value changes.
        /// </summary>
        private static void OnSourceValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var p = sender as ReadOnlyPropertyBridge;
            if (p != null && p.PropertyChanged != null)
                p.PropertyChanged(p, new SystemComponent.PropertyChangedEventArgs("Value"));
        }

        #endregion Extension properties

        #region BridgeProperty implementation

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
              typeof(object),
              typeof(ReadOnlyPropertyBridge),
              new PropertyMetadata(null));

        public object Source
        {
            get { return GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public string PropertyName { get; set; }

        /// <summary>
        /// Reads come from SourceValue, while writes go through the property descriptor on Source.
        /// A write that finds no property therefore leaves the displayed value unchanged.
        /// </summary>
        public object Value
        {
            get { return SourceValue; }
            set { WriteValueBack(value); }
        }

        /// <summary>
        /// The write is skipped without error when Source has no writable property named
        /// PropertyName.
        /// </summary>
        private void WriteValueBack(object value)
        {
            System.ComponentModel.PropertyDescriptor pd = GetPropertyDescriptor(Source, PropertyName);
            if (pd != null && pd.IsReadOnly == false)
            {
                pd.SetValue(Source, value);
            }
        }

        /// <summary>
        /// Only objects that implement ICustomTypeDescriptor are searched; any other source gives
        /// null.
        /// </summary>
        internal static System.ComponentModel.PropertyDescriptor GetPropertyDescriptor(object source, string propertyName)
        {
            System.ComponentModel.ICustomTypeDescriptor cust =
              source as System.ComponentModel.ICustomTypeDescriptor;
            if (cust == null)
                return null;

            System.ComponentModel.PropertyDescriptorCollection pdc = cust.GetProperties();

            if (pdc == null)
                return null;

            // Find is called with ignoreCase false, so PropertyName must match the property's case
            // exactly.
            System.ComponentModel.PropertyDescriptor pd = pdc.Find(propertyName, false);
            return pd;
        }

        public event SystemComponent.PropertyChangedEventHandler PropertyChanged;

        #endregion BridgeProperty implementation
    }
    #endregion

    #region ribbon hatchtool
    /// <summary>
    /// Shows the hatch scale (values[0]) as unitless number text; any value that is not a double,
    /// such as a varies marker, is shown as it is. ConvertBack accepts a double or parsable text
    /// only when greater than 0. Example: "2" writes 2.0, while "0" or "-1" write nothing.
    /// </summary>
    internal class MultiValueToHatchScaleConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 2)
            {
                return null;
            }

            if (values[0] is double)
            {
                return Autodesk.AutoCAD.Internal.TextIPEUtils.NoUnitsNumberToString((double)values[0]);
            }
            else
            {
                return values[0];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Every slot starts as DoNothing, so rejected input leaves all sources unchanged.
            object[] retArray = new object[2];
            retArray[0] = Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;
            retArray[1] = Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;

            if (value != null && value != DependencyProperty.UnsetValue)
            {
                if (value is double)
                {
                    double scale = (double)value;
                    if (scale > 0)
                    {
                        retArray[0] = scale;
                        return retArray;
                    }

                }
                else
                {
                    double scale = 0.0;
                    if (Autodesk.AutoCAD.Internal.TextIPEUtils.StringToNoUnitsNumber(value.ToString(), ref scale) && scale > 0)
                    {
                        retArray[0] = scale;
                        return retArray;
                    }
                }
            }

            return retArray;
        }
    }

    /// <summary>
    /// Same pattern as the scale converter, but for spacing: it formats and parses the number in
    /// drawing units, and it has three bound values of which only the first is read or written.
    /// </summary>
    internal class MultiValueToHatchSpaceConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length != 3)
            {
                return null;
            }

            if (values[0] is double)
            {
                return Autodesk.AutoCAD.Internal.Utils.NumberToUnitsString((double)values[0]);
            }
            else
            {
                return values[0];
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] retArray = new object[3];
            retArray[0] = Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;
            retArray[1] = Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;
            retArray[2] = Autodesk.AutoCAD.Windows.Data.DataBindings.DoNothing;

            if (value != null && value != DependencyProperty.UnsetValue)
            {
                if (value is double)
                {
                    double space = (double)value;
                    if (space > 0)
                    {
                        retArray[0] = space;
                        return retArray;
                    }
                }
                else
                {
                    double space = 0.0;
                    if (Autodesk.AutoCAD.Internal.Utils.UnitsStringToNumber(value.ToString(), ref space) && space > 0)
                    {
                        retArray[0] = space;
                        return retArray;
                    }
                }
            }

            return retArray;
        }
    }

    /// <summary>
    /// Shows a pattern name in uppercase. Solid and user-defined categories become "SOLID" and
    /// "USER", and one leading '*' or '_' is removed from other names. Example: "_ansi31" becomes
    /// "ANSI31". Null or empty names show as null.
    /// </summary>
    class HatchPatternNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string patName = value as string;
            if (String.IsNullOrEmpty(patName))
            {
                return null;
            }

            switch (Autodesk.AutoCAD.Windows.Data.HatchPatterns.ValidPatternName(patName))
            {
                case Autodesk.AutoCAD.Windows.Data.PatPatternCategory.Solid:
                    patName = "SOLID";
                    break;

                case Autodesk.AutoCAD.Windows.Data.PatPatternCategory.UserDefined:
                    patName = "USER";
                    break;

                default:
                    // The check is safe to index because empty names returned earlier.
                    if (patName[0] == '*' || patName[0] == '_')
                    {
                        patName = patName.Substring(1);
                    }
                    break;
            }

            return patName.ToUpper();
        }

        /// <summary>
        /// The value must be non-null, because ToString is called on it. A user-defined name is
        /// written back as "_USER" and any other name is written back unchanged.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (Autodesk.AutoCAD.Windows.Data.HatchPatterns.ValidPatternName(value.ToString()) == Autodesk.AutoCAD.Windows.Data.PatPatternCategory.UserDefined)
            {
                return "_USER";
            }

            return value;
        }
    }

    /// <summary>
    /// Base converter that can delay write-backs. With IsOptimizationEnabled set, ConvertBack
    /// stores its arguments and the active document, starts a 250 ms WinForms timer and returns
    /// UnsetValue. When the timer ticks, Apply receives the stored value. Subclasses override
    /// OnConvertTo, OnConvertBack and Apply.
    /// </summary>
    class OptimizeBaseConverter : DependencyObject, IValueConverter
    {
        public static readonly DependencyProperty IsOptimizationEnabledProperty = DependencyProperty.Register("IsOptimizationEnabled", typeof(bool), typeof(OptimizeBaseConverter), new FrameworkPropertyMetadata(false));

        object _value;
        Type _targetType;
        object _parameter;
        CultureInfo _culture;

        System.Windows.Forms.Timer _holdOnTimer;
        /// <summary>
        /// Captured when the value is stored, so Apply acts on the document that was active at edit
        /// time even if another document is active when the timer ticks.
        /// </summary>
        Autodesk.AutoCAD.ApplicationServices.Document _document;
        
        public OptimizeBaseConverter()
        {
            _holdOnTimer = new WinForms.Timer();
            _holdOnTimer.Interval = 250;
            _holdOnTimer.Tick += new EventHandler(holdOnTimer_Tick);
        }
        
        /// <summary>
        /// Stops first so that each held value leads to one Apply call.
        /// </summary>
        void holdOnTimer_Tick(object sender, EventArgs e)
        {
            _holdOnTimer.Stop();
            Apply(_value, _targetType, _parameter, _culture, _document);
        }


        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // While a write-back is pending, the target is not refreshed, so the source's older
            // value cannot replace what the user just entered.
            if (_holdOnTimer.Enabled)
            {
                return Binding.DoNothing;
            }

            return OnConvertTo(value, targetType, parameter, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (this.IsOptimizationEnabled)
            {
                BackUpAndHoldOn(value, targetType, parameter, culture);
                return DependencyProperty.UnsetValue;
            }
            else
            {
                // With optimization off, a pending timer is stopped and its held value is dropped
                // before the immediate conversion.
                if (_holdOnTimer.Enabled)
                {
                    _holdOnTimer.Stop();
                }
            }

            return OnConvertBack(value, targetType, parameter, culture);
        }

        void BackUpAndHoldOn(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The != test compares object references, so a newly boxed number always counts as
            // different, even when it is equal to the stored one.
            if (!_holdOnTimer.Enabled || _value != value)
            {
                _value = value;
                _targetType = targetType;
                _parameter = parameter;
                _culture = culture;
                _document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                _holdOnTimer.Start();
            }
        }

        protected virtual object OnConvertTo(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        protected virtual object OnConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }

        /// <summary>
        /// The base class does nothing here; subclasses perform the deferred write in this method.
        /// </summary>
        protected virtual void Apply(object value, Type targetType, object parameter, CultureInfo culture, Autodesk.AutoCAD.ApplicationServices.Document document)
        {
        }
        
        public bool IsOptimizationEnabled
        {
            get { return (bool)GetValue(IsOptimizationEnabledProperty); }
            set { SetValue(IsOptimizationEnabledProperty, value); }
        }

        static void TargetPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            OptimizeBaseConverter converter = d as OptimizeBaseConverter;
            if (converter != null)
            {
                converter.OnTargetPropertyChanged(e);
            }
        }

        void OnTargetPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            _holdOnTimer.Stop();
        }
    }
    #endregion
}
