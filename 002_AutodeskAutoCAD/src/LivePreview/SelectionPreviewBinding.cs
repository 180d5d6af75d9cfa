/*
 * Produces a two-way binding from an element's LivePreview Target property to one of the current
 * selection's common properties on Application.UIBindings, with an optional converter.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Data;
namespace Autodesk.AutoCAD.LivePreview
{
    public class SelectionPreviewBinding : MarkupExtension
    {
        public SelectionPreviewBinding(string propertyName)
        {
            // Example: new SelectionPreviewBinding("Color") gives the path
            // Collections.Selection.CommonProperties.Color, resolved against UIBindings.
            Path = string.Format("Collections.Selection.CommonProperties.{0}", propertyName);
        }
        public string Path 
        {
            get;
            set;
        }
        public IValueConverter Converter
        {
            get;
            set;
        }
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            IProvideValueTarget provider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (provider == null)
            {
                return null;
            }
            // Rejects use on any other property or on an element that isn't a FrameworkElement.
            // The result is the Binding's own ProvideValue, so WPF attaches a live binding rather
            // than a one-off value.
            if (provider.TargetProperty != LivePreviewBindings.TargetProperty)
            {
                throw new NotSupportedException("PreviewBinding can only apply on attached property LivePreview.Target");
            }
            FrameworkElement targetElement = provider.TargetObject as FrameworkElement;
            if (targetElement == null)
            {
                throw new NotSupportedException("PreviewBinding can only apply on FrameworkElement");
            }
            Binding binding = new Binding(Path);
            binding.Source = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings;
            binding.Mode = BindingMode.TwoWay;
            binding.Converter = Converter;
            return binding.ProvideValue(serviceProvider);
        }
    }
}
