namespace Autodesk.AutoCAD.Ribbon
{
    using System;
    using System.Windows;
    using System.Windows.Data;

    /// <summary>
    /// DependencyProperty synchronizer for the extension.
    /// </summary>
    internal class DependencyPropertySynch : PropertySynchBase
    {
        public DependencyPropertySynch(DependencyObject targetObj, DependencyProperty targetProperty, BindingBase binding)
            : base(targetObj, targetProperty, binding)
        {
        }

        /// <summary>
        /// Do the job of doing real property target nomination and connection, etc.
        /// </summary>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            return this.Binding.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Use this to support the nested binding definitions.
        /// Will chain the necessary binding definitions into the one from when cloning happens.
        /// </summary>
        /// <param name="e">Holds the old object and the new object, which will be manipulated.</param>
        public override void OnObjectCloned(ObjectClonedEventArgs e)
        {
            if (null != e)
            {
                DependencyObject targetObject = e.Target as DependencyObject;
                if (null != targetObject)
                {
                    BindingOperations.SetBinding(targetObject, this.Property as DependencyProperty, this.Binding);
                }
            }
        }
    }
}
