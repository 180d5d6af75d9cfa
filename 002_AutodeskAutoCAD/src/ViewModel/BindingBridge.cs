/*
 * Binds a named property of any source object to its own Value dependency property and raises
 * PropertyChanged whenever that value changes. This gives a plain event to code that wants to
 * observe a bound property without subscribing to the source directly.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel
{
    class BindingBridge : DependencyObject
    {
        #region Value (DependencyProperty Wrapper)
        public object Value
        {
            get { return (object)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(
                "Value", // Property Name
                typeof(object), // Property Type
                typeof(BindingBridge), // Property Owner Type
                    new PropertyMetadata(new PropertyChangedCallback(OnValueChanged)));
        #endregion

        #region PropertyChanged Event
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Constructor
        /// <summary>
        /// The property string is used as the binding path on the source, with the given mode.
        /// Because no handler can be attached yet, any value delivered during SetBinding raises no
        /// event.
        /// </summary>
        public BindingBridge(object source, string property, BindingMode mode)
        {
            _property = property;

            Binding binding = new Binding(_property);
            binding.Mode = _mode = mode;
            binding.Source = _source = source;

            BindingOperations.SetBinding(this, ValueProperty, binding);
        }
        #endregion

        #region Value.Callback
        /// <summary>
        /// The event is raised with the source, not the bridge, as sender and with the property
        /// name used as the path. Listeners therefore see it as a change of the source's own
        /// property.
        /// </summary>
        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            BindingBridge bindingBridge = sender as BindingBridge;

            if (bindingBridge != null && bindingBridge.PropertyChanged != null)
                bindingBridge.PropertyChanged(bindingBridge._source, new PropertyChangedEventArgs(bindingBridge._property));
        }
        #endregion

        #region private fields
        private object _source;
        private string _property;
        private BindingMode _mode;
        #endregion
    }
}
