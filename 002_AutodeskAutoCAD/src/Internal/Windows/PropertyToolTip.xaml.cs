#pragma warning disable 1591

using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Xml;
using System.Windows.Markup;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Runtime;
using Autodesk.Windows;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal.Windows
{
    [ContentProperty("Properties")]
    public class PropertyToolTip : AcadToolTip
    {
        //Overrides the default style key with our own.
        static PropertyToolTip()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PropertyToolTip), new FrameworkPropertyMetadata(typeof(PropertyToolTip)));
        }

        public PropertyToolTip()
        {
            Properties = new PropertyCollection();
        }

        /// <summary>
        /// String to be displayed at the top of the ToolTip. It is rendered 
        /// on its own line above the ToolTip properties. 
        /// If this value is set to null or empty, then no Title is shown.
        /// </summary>
        [DefaultValue((string)null)]
        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }
        public static readonly DependencyProperty TitleProperty = DependencyProperty.Register(
            "Title", typeof(string), typeof(PropertyToolTip), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.AffectsMeasure |
                FrameworkPropertyMetadataOptions.AffectsArrange |
                FrameworkPropertyMetadataOptions.AffectsParentMeasure |
                FrameworkPropertyMetadataOptions.AffectsParentArrange |
                FrameworkPropertyMetadataOptions.Inherits));

        /// <summary>
        /// Properties to display in the ToolTip. Each property is rendered on its own line in a Grid format.
        /// Example:
        ///     Height: 72.5
        ///     Weight: 120 
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [DefaultValue((string)null)]
        public PropertyCollection Properties
        {
            get { return (PropertyCollection)GetValue(PropertiesProperty); }
            set { SetValue(PropertiesProperty, value); }
        }
        public static readonly DependencyProperty PropertiesProperty = DependencyProperty.Register(
            "Properties", typeof(PropertyCollection), typeof(PropertyToolTip), new FrameworkPropertyMetadata(null,
            FrameworkPropertyMetadataOptions.AffectsMeasure |
            FrameworkPropertyMetadataOptions.AffectsArrange |
            FrameworkPropertyMetadataOptions.AffectsParentMeasure |
            FrameworkPropertyMetadataOptions.AffectsParentArrange |
            FrameworkPropertyMetadataOptions.Inherits));



        /// <summary>
        /// This function is used to create a serialized string representation of the current
        /// ToolTip. The ToolTip can be shown at a later time if it is recreated 
        /// from the string representation. For example, you could call the Save() function
        /// to get an XML representation of your ToolTip and store this representation
        /// into your other data.
        /// </summary>
        /// <returns> An XML serialized string representation of the current ToolTip</returns>
        public string Save()
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.IndentChars = new string(' ', 4);

            StringBuilder builder = new StringBuilder();
            try
            {
                XmlWriter xmlFileWriter = XmlWriter.Create(builder, settings);
                XamlWriter.Save(this, xmlFileWriter);
            }
            catch
            { }

            return builder.ToString();
        }
    }
}


namespace Autodesk.AutoCAD.Internal.Windows
{
    public class Property : DependencyObject
    {
        private string msName;
        private object mValue;
        private PropertyType mnPropertyType;
        private string msFormattedValue;

        public Property()
        {
        }

        public Property(string sName, object value)
        {
            Init(sName, value, PropertyType.Auto);
        }



        public Property(string sName, object value, PropertyType nPropertyType)
        {
            Init(sName, value, nPropertyType);
        }

        /// <summary>
        /// User-friendly name of the property. Example: title
        /// </summary>
        [DefaultValue((string)null)]
        public string Name
        {
            get { return msName; }
            set { msName = value; }
        }

        /// <summary>
        /// Value of the property. Example: "President"
        /// This value is the actual value associated with the property. To 
        /// retrieve a string representation, use the FormattedValue property.
        /// </summary>
        [DefaultValue((string)null)]
        public object Value
        {
            get { return mValue; }
            set { mValue = value; msFormattedValue = null; }
        }

        /// <summary>
        /// The type of the property. Example: String
        /// </summary>
        [DefaultValue(PropertyType.Auto)]
        public PropertyType PropertyType
        {
            get { return mnPropertyType; }
            set { mnPropertyType = value; msFormattedValue = null; }
        }

        /// <summary>
        /// An object that symbolizes the value of the property.
        /// For example, if the property is a Color, this object
        /// will be a ColorSymbol representing the color value.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public object Symbol
        {
            get
            {
                if (mValue == null)
                {
                    return null;
                }

                if (mValue is RolloverColor)
                {
                    RolloverColor rc = (RolloverColor)mValue;
                    Autodesk.AutoCAD.Colors.Color clrValue = rc.SymbolColor;
                    System.Windows.Media.Color mediaClr;
                    mediaClr = new System.Windows.Media.Color();
                    mediaClr.A = clrValue.ColorValue.A;
                    mediaClr.R = clrValue.ColorValue.R;
                    mediaClr.G = clrValue.ColorValue.G;
                    mediaClr.B = clrValue.ColorValue.B;

                    return new ColorSymbol(mediaClr);
                }
                else if (mnPropertyType == PropertyType.LineWeight)
                {
                    return new LineWeightSymbol((LineWeight)mValue);
                }

                return null;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FormattedValue
        {
            get
            {
                if (mValue == null)
                {
                    return null;
                }

                if (msFormattedValue != null)
                {
                    return msFormattedValue;
                }

                string sValue = null;

                if (mValue is string)
                {
                    sValue = (string)mValue;
                }
                else if (mValue is double)
                {
                    if (mnPropertyType == PropertyType.Distance)
                    {
                        sValue = Autodesk.AutoCAD.Runtime.Converter.DistanceToString((double)mValue, DistanceUnitFormat.Current, LUPrecision);
                    }
                    else if (mnPropertyType == PropertyType.Angle)
                    {
                        sValue = Autodesk.AutoCAD.Runtime.Converter.AngleToString((double)mValue, AngularUnitFormat.Current, AUPrecision);
                    }
                    else
                    {
                        sValue = Autodesk.AutoCAD.Runtime.Converter.DistanceToString((double)mValue, DistanceUnitFormat.Current, LUPrecision);
                    }
                }
                else if (mValue is RolloverColor)
                {
                    sValue = ((RolloverColor)mValue).ColorName;
                }
                else
                {
                    sValue = mValue.ToString();
                }

                msFormattedValue = sValue;
                return msFormattedValue;
            }
        }

        int LUPrecision
        {
            get
            {
                Object obj = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("LUPREC");
                try
                {
                    return Convert.ToInt32(obj);
                }
                catch (System.InvalidCastException)
                {

                }
                return 4;
            }
        }


        int AUPrecision
        {
            get
            {
                Object obj = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("AUPREC");
                try
                {
                    return Convert.ToInt32(obj);
                }
                catch (System.InvalidCastException)
                {

                }
                return 4;
            }
        }


        private void Init(string sName, object value, PropertyType nPropertyType)
        {
            msName = sName;
            mValue = value;
            mnPropertyType = nPropertyType;
        }
    }
}
