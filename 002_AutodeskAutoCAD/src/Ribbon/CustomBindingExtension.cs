namespace Autodesk.AutoCAD.Ribbon
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Markup;
    using System.Runtime.CompilerServices;
    using Autodesk.AutoCAD.Internal;

    /// <summary>
    /// The markup extension defined for our RibbonEx.Controls.
    /// It's a really powerful sample for MarkupExtension, achieving:
    /// 1. One Binding can be set to multiple DependencyObjects and multiple properties
    /// 2. Nested definition, that is, a binding can be another binding's target
    /// 3. Cloneable
    /// Only used for Ribbon in this version.
    /// </summary>
    [ContentProperty("Binding")]
    public class CustomBindingExtension : MarkupExtension
    {
        private PropertySynchBase mPropertySynch;

        /// <summary>
        /// Constructor.
        /// </summary>
        public CustomBindingExtension()
        {
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="binding">
        /// The binding object from which this instance will be constructed and overriden.
        /// </param>
        public CustomBindingExtension(object binding)
        {
            this.Binding = binding as BindingBase;
        }

        /// <summary>
        /// The binding object defined from XAML.
        /// </summary>
        public BindingBase Binding { get; set; }

        /// <summary>
        /// To provide the value describing how this CustomBinding will be worked 
        /// with the target DependencyObject.
        /// </summary>
        /// <param name="serviceProvider">
        /// Provides information about the provider.
        /// </param>
        /// <returns>
        /// The value provided by the synchronizer.
        /// </returns>
        public override object ProvideValue(System.IServiceProvider serviceProvider)
        {
            IProvideValueTarget iPVT =
                (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (null == iPVT)
            {
                return null;
            }

            this.VerifyBindingNotNull();
            this.CreateSynchronizer(iPVT.TargetObject, iPVT.TargetProperty);

            return mPropertySynch.ProvideValue(serviceProvider);
        }

        /// <summary>
        /// Verify the property type and allocate several overriden CustomBinding,
        /// to support dependency binding and property info binding.
        /// </summary>
        private void CreateSynchronizer(object targetObject, object target)
        {
            if (target is DependencyProperty)
            {
                mPropertySynch = new DependencyPropertySynch(targetObject as DependencyObject, target as DependencyProperty, this.Binding);
            }
            else if (target is PropertyInfo)
            {
                mPropertySynch = new NormalPropertySynch(targetObject, target as PropertyInfo, this.Binding);
            }
            else
            {
                throw new NotSupportedException("CustomBindingExtension is not in correct usage.");
            }
        }

        /// <summary>
        /// To verify that the binding has been set.
        /// </summary>
        private void VerifyBindingNotNull()
        {
            if (null == Binding)
            {
                throw new NotSupportedException("CustomBindingExtension is not in correct usage.");
            }
        }
    }
}
