/*
 * Exposes the result of a binding placed on the Source dependency property as a plain Target
 * property that raises INotifyPropertyChanged. Another binding can then read the value by using
 * this object as its source and Target as its path. Every change of Source raises a Target
 * notification from the change callback. The coercion callback raises one as well when the same
 * value is assigned again, because WPF skips the change callback in that case. Writing Target
 * simply writes Source, so it goes through the same callbacks.
 */
using System.ComponentModel;
using System.Windows;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// A workaround to support PriorityBinding
    /// We are using Source/Target instead of Expression as a Priority list
    /// Like this:
    /// 
    /// <TextBox>
    ///     <TextBox.Text>
    ///         <Binding Target="{Binding Source={StaticResource PriorityBindingWorkaround}, Path=Target}" />
    ///     </TextBox.Text>
    ///     <PriorityBindingWorkaround x:Key="PriorityBindingWorkaround">
    ///         <PriorityBindingWorkaround.Source>
    ///             <PriorityBinding >
    ///                 <Binding Path="MyValue" Mode="OneWay" />
    ///                 <Binding Path="SomeOtherValue"  />
    ///             </PriorityBinding>
    ///         </PriorityBindingWorkaround.Source>
    ///     </PriorityBindingWorkaround>
    /// </TextBox>            
    /// </summary>
    internal class PriorityBindingWorkaround :  
    DependencyObject, 
    INotifyPropertyChanged
    {
        /// <summary>
        /// Support of OneWay binding
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the event only when someone has subscribed, so a Target change with no listeners
        /// does nothing.
        /// </summary>
        void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Set a Value Binding
        /// </summary>
        public object Source
        {
            get
            {
                return (object)GetValue(SourceProperty);
            }
            set
            {
                SetValue(SourceProperty, value);
            }
        }

        /// <summary>
        /// Has no storage of its own. Reads and writes go straight through Source, so a write runs
        /// the same coercion and change callbacks and raises the Target notification.
        /// </summary>
        public object Target {
            get
            {
                return this.Source;
            }
            set
            {
                this.Source = value;
            }
        }

        /// <summary>
        /// Dependency Property for Source
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source",
                                        typeof(object),
                                        typeof(PriorityBindingWorkaround),
                                        new PropertyMetadata(null,
                                                             new PropertyChangedCallback(OnSourceChanged),
                                                             new CoerceValueCallback(CoerceValueCallback)));

        /// <summary>
        /// SourceProperty invalidation callback
        /// </summary>
        protected static void OnSourceChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only for this type, but the as-cast still guards against
            // any other owner.
            PriorityBindingWorkaround pdr = obj as PriorityBindingWorkaround;
            if (pdr != null)
            {
                if (pdr.PropertyChanged != null)
                    pdr.OnPropertyChanged("Target");
            }
        }

        /// <summary>
        /// SourceProperty coercion callback
        /// </summary>
        protected static object CoerceValueCallback(DependencyObject obj, object value)
        {
            // Coercion runs before WPF compares the old and new values. If the incoming value is
            // the same object as the current Source, no change callback will follow, so the Target
            // notification is raised here instead. The comparison is a reference comparison on
            // object, so an equal but separately boxed value is not treated as the same.
            PriorityBindingWorkaround pdr = obj as PriorityBindingWorkaround;
            if (pdr.Source == value)
            {
                pdr.OnPropertyChanged("Target");
            }
            // The value is never altered; coercion is used only as a hook for the notification.
            return value;
        }
    }
}
