/*
 * Holds one bound value in a dependency property and republishes every change of it as plain .NET
 * events, so code that cannot take part in WPF binding can still follow one. A binding set on
 * BindingValue writes into the property, and its change callback raises ValueChanged, which
 * NormalPropertySynch listens to. The same callback raises PropertyChanged for Value, ExactValue
 * and the four checker properties. Bindings whose path is ExactValue are resolved through the
 * custom type descriptor, which hands out one descriptor that reads and writes Value.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.ComponentModel;
using System.Windows.Automation.Peers;

using Autodesk.AutoCAD.Internal;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.Ribbon
{
#region BindingSource
    /// <summary>
    /// ContentProperty lets content written inside the element in XAML set BindingValue, so a value
    /// or binding can be given as the element's child.
    /// </summary>
    [ContentProperty("BindingValue")]
    internal class BindingSource : DependencyObject, IValue, ICustomTypeDescriptor, INotifyPropertyChanged
    {
        /// <summary>
        /// The metadata has no default value and no BindsTwoWayByDefault option, so a binding left
        /// in Default mode flows one way only; NormalPropertySynch reads this same metadata to
        /// decide whether changes go back to the source.
        /// </summary>
        public static readonly DependencyProperty BindingValueProperty = DependencyProperty.Register("BindingValue", typeof(object), typeof(BindingSource), new FrameworkPropertyMetadata(ValuePropertyChangedCallback));
        private static void ValuePropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            BindingSource bs = d as BindingSource;
            if (bs != null)
                bs.ValuePropertyChanged(e);
        }

        public object BindingValue
        {
            get
            {
                return this.GetValue(BindingValueProperty);
            }
            set
            {
                this.SetValue(BindingValueProperty, value);
            }
        }

        #region  IValue Interface

        /// <summary>
        /// Value and BindingValue share one storage, so writing either runs the change callback and
        /// raises the same events.
        /// </summary>
        public object Value
        {
            get
            {
                return BindingValue;
            }
            set
            {
                BindingValue = value;
            }
        }
        /// <summary>
        /// Each checker is built on first read and reused for the life of this object; the Not
        /// variants pass true where the others pass false, and all are given this source.
        /// </summary>
        public VerifyChecker SelfValidFor
        {
            get
            {
                if (mSelfValidFor == null)
                    mSelfValidFor = new VerifyChecker(this, false);
                return mSelfValidFor;
            }
        }
        public VerifyChecker SelfValidForNot
        {
            get
            {
                if (mSelfValidForNot == null)
                    mSelfValidForNot = new VerifyChecker(this, true);
                return mSelfValidForNot;
            }
        }
        public EqualityChecker EqualTo
        {
            get
            {
                if (mEqualTo == null)
                    mEqualTo = new EqualityChecker(this, false);
                return mEqualTo;
            }
        }
        public EqualityChecker NotEqualTo
        {
            get
            {
                if (mNotEqualTo == null)
                    mNotEqualTo = new EqualityChecker(this, true);
                return mNotEqualTo;
            }
        }

        #endregion

#region INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public event DependencyPropertyChangedEventHandler ValueChanged;
        private void OnNormalPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
        /// <summary>
        /// Runs after the dependency property already holds the new value. While
        /// LivePreview.IsPreviewRecording() is true the method returns early, so neither
        /// ValueChanged nor PropertyChanged is raised and listeners keep the value they had.
        /// ValueChanged is raised before the PropertyChanged series.
        /// </summary>
        private void ValuePropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            if (Autodesk.AutoCAD.EditorInput.LivePreview.IsPreviewRecording())
                return;

            if (ValueChanged != null)
                ValueChanged(this, e);

            // The checker objects stay the same instances after a change; raising their names
            // makes bindings on them read again.
            OnNormalPropertyChanged("Value");
            OnNormalPropertyChanged("ExactValue");
            OnNormalPropertyChanged("EqualTo");
            OnNormalPropertyChanged("NotEqualTo");
            OnNormalPropertyChanged("SelfValidFor");
            OnNormalPropertyChanged("SelfValidForNot");
        }
        #endregion
 
#region ICustomTypeDescriptor
        /// <summary>
        /// Only GetProperties is implemented; every other descriptor query throws
        /// NotSupportedException.
        /// </summary>
        object ICustomTypeDescriptor.GetPropertyOwner(PropertyDescriptor pd)
        {
            throw new NotSupportedException();
        }
        AttributeCollection ICustomTypeDescriptor.GetAttributes()
        {
            throw new NotSupportedException();
        }
        string ICustomTypeDescriptor.GetClassName()
        {
            throw new NotSupportedException();
        }
        string ICustomTypeDescriptor.GetComponentName()
        {
            throw new NotSupportedException();
        }
        TypeConverter ICustomTypeDescriptor.GetConverter()
        {
            throw new NotSupportedException();
        }
        EventDescriptor ICustomTypeDescriptor.GetDefaultEvent()
        {
            throw new NotSupportedException();
        }
        PropertyDescriptor ICustomTypeDescriptor.GetDefaultProperty()
        {
            throw new NotSupportedException();
        }
        object ICustomTypeDescriptor.GetEditor(Type editorBaseType)
        {
            throw new NotSupportedException();
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents(Attribute[] attributes)
        {
            throw new NotSupportedException();
        }
        EventDescriptorCollection ICustomTypeDescriptor.GetEvents()
        {
            throw new NotSupportedException();
        }
        /// <summary>
        /// Both overloads return the same lazily built collection and ignore the attribute filter.
        /// </summary>
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties()
        {
            return this.Properties;
        }
        PropertyDescriptorCollection ICustomTypeDescriptor.GetProperties(Attribute[] attributes)
        {
            return this.Properties;
        }
        /// <summary>
        /// Starts empty and grows on demand: the first Find for ExactValue adds its descriptor, so
        /// later lookups return that same object. Since nothing else is ever added, any other name
        /// comes back null.
        /// </summary>
        class CustomBindingProperties : PropertyDescriptorCollection
        {
            private BindingSource mComponent = null;
            public CustomBindingProperties(BindingSource component)
                : base(null)
            {
                mComponent = component;
            }
            public override PropertyDescriptor Find(string name, bool ignoreCase)
            {
                PropertyDescriptor descriptor = base.Find(name, ignoreCase);
                // The name test is exact and case-sensitive. If the found descriptor is of another
                // type, a fresh ExactValue descriptor is returned without being stored.
                if (name == "ExactValue")
                {
                    if (descriptor == null)
                    {
                        descriptor = new BindingSource.CustomBindingProperties.ExactValuePropertyDescriptor(mComponent);
                        Add(descriptor);
                    }
                    else
                    {
                        if (!(descriptor is BindingSource.CustomBindingProperties.ExactValuePropertyDescriptor))
                            descriptor = new BindingSource.CustomBindingProperties.ExactValuePropertyDescriptor(mComponent);
                    }
                }
 
                return descriptor;
            }
           
            internal class ExactValuePropertyDescriptor : PropertyDescriptor
            {
                public const string PROPERTY_NAME = "ExactValue";

                private BindingSource mComponent;
                public ExactValuePropertyDescriptor(BindingSource component)
                    : base(PROPERTY_NAME, null)
                {
                    mComponent = component;
                }
                /// <summary>
                /// The type follows the current value: a boxed double reports System.Double, while
                /// a null value reports object.
                /// </summary>
                public override Type PropertyType
                {
                    get { 
                        object o = this.GetValue(mComponent); 
                        if (o != null) 
                            return o.GetType();
                        return typeof(object);
                    }
                }
                public override string Name
                {
                    get { return PROPERTY_NAME; }
                }
                public override Type ComponentType
                {
                    get { return typeof(BindingSource); }
                }
                public override bool CanResetValue(object component)
                {
                    return false;
                }
                public override void ResetValue(object component)
                {
                    
                }
                /// <summary>
                /// Accepts only the component given to the constructor, compared by reference; any
                /// other object, even another BindingSource, throws NotSupportedException.
                /// </summary>
                public override object GetValue(object component)
                {
                    if (component != mComponent)
                        throw new NotSupportedException();
                    return mComponent.Value;
                }
                /// <summary>
                /// Writes through Value, so the change callback runs and raises ValueChanged and
                /// PropertyChanged as for any other write.
                /// </summary>
                public override void SetValue(object component, object value)
                {
                    if (component != mComponent)
                        throw new NotSupportedException();
                    mComponent.Value = value;
                }
                public override bool ShouldSerializeValue(object component)
                {
                    return true;
                }
                public override bool IsReadOnly
                {
                    get { return false; }
                }
            }
        }
        CustomBindingProperties mProperties = null;
        /// <summary>
        /// Built once and kept, so descriptors that Find adds persist between lookups.
        /// </summary>
        private CustomBindingProperties Properties
        {
            get
            {
                if (mProperties == null)
                    mProperties = new CustomBindingProperties(this);
                return mProperties;
            }
        }
#endregion

        private VerifyChecker mSelfValidFor = null;
        private VerifyChecker mSelfValidForNot = null;
        private EqualityChecker mEqualTo = null;
        private EqualityChecker mNotEqualTo = null;
    }
#endregion
}
