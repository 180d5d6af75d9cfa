/*
 * Supplies a XAML attribute value by borrowing a binding from an ancestor. It walks up the target
 * element's visual parents and uses the first non-null PreviewTargetBinding it finds on a
 * DataContext. If none is found, it returns the EndPreview sentinel.
 */
using System;
using System.Windows;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using System.Windows.Data;
namespace Autodesk.AutoCAD.LivePreview
{
    public class AncestorPreviewContext : MarkupExtension
    {
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // Without a value-target service there is no element to start from, so null is
            // returned instead of throwing.
            IProvideValueTarget provider = (IProvideValueTarget)serviceProvider.GetService(typeof(IProvideValueTarget));
            if (provider == null)
            {
                return null;
            }
            FrameworkElement targetElement = provider.TargetObject as FrameworkElement;
            if (targetElement == null)
            {
                throw new NotSupportedException("PreviewBinding can only apply on FrameworkElement");
            }
            // The walk starts at the immediate parent, not the element itself. If the element has
            // no visual parent yet when this runs, the loop is skipped and EndPreview is returned.
            for (DependencyObject p = VisualTreeHelper.GetParent(targetElement); p != null; p = VisualTreeHelper.GetParent(p))
            {
                FrameworkElement element;
                element = p as FrameworkElement;
                if (element != null)
                {
                    ILivePreviewBindings elementBindings = element.DataContext as ILivePreviewBindings;
                    if (elementBindings != null)
                    {
                        BindingBase bindingBase = elementBindings.PreviewTargetBinding;
                        if (bindingBase != null)
                        {
                                return bindingBase.ProvideValue(serviceProvider);
                        }
                    }
                }
            }
            return LivePreviewBindings.mEndPreview;
        }
    }
}
