/*
 * Derived evaluators use TryHandle to decide whether an element applies, then copy preview
 * settings onto it as plain values or as bindings. Every binding goes through
 * SetLivePreviewBinding, which never replaces a binding already on the property. The tree helpers
 * climb VisualTreeHelper parents. GetContextRootElement climbs while the parent holds the same
 * DataContext reference. GetParentContextRootElement jumps to the top of the next group up, and
 * GetAncestorDataContext repeats that jump until a context of the requested type turns up. No
 * state is kept between calls.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Helpers facility that determines how preview interacts with element duing run time.
    /// </summary>
    abstract class ContextEvaluatorBase : IPreviewContextEvaluator
    {
        /// <summary>
        /// Check that element data context belongs to specific type
        /// </summary>
        /// <param name="element">Target element</param>
        /// <returns>Match</returns>
        public abstract bool TryHandle(FrameworkElement element);

        /// <summary>
        /// Apply <see cref="ILivePreviewAble"/> values to target element
        /// </summary>
        /// <param name="element">Target Element</param>
        /// <param name="previewable">The element provides ILivePreviewable</param>
        protected void SetLivePreviewProperties(FrameworkElement element, ILivePreviewAble previewable)
        {
            if (previewable.PreviewRule != null)
            {
                LivePreviewBindings.SetRule(element, previewable.PreviewRule);
            }

            // A delay of zero is applied, but a negative delay is skipped, so the element keeps
            // whatever delay it already has.
            if (previewable.PreviewDelay >= 0)
            {
                LivePreviewBindings.SetPreviewDelay(element, previewable.PreviewDelay);
            }

            // A binding is attached instead of stored, so the attached property follows the
            // binding source. Any other value, including null, is set directly.
            if(previewable.PreviewValue is BindingBase)
            {
                SetLivePreviewBinding(element, LivePreviewBindings.ValueProperty, previewable.PreviewValue as BindingBase);
            }
            else    
            {
                LivePreviewBindings.SetValue(element, previewable.PreviewValue);
            }

            if(previewable.PreviewTarget is BindingBase)
            {
                SetLivePreviewBinding(element, LivePreviewBindings.TargetProperty , previewable.PreviewTarget as BindingBase);
            }
            else
            {
                LivePreviewBindings.SetTarget(element, previewable.PreviewTarget);
            }
        }

        /// <summary>
        /// Apply bindings to target element
        /// </summary>
        /// <param name="element">Target Element</param>
        /// <param name="bindings">Bindings holder</param>
        protected void SetLivePreviewBindings(FrameworkElement element, ILivePreviewBindings bindings)
        {
            // Rule and delay bindings are optional. When they are absent, any rule or delay
            // already on the element stays untouched.
            if (bindings.PreviewRuleBinding != null)
            {
                SetLivePreviewBinding(element, LivePreviewBindings.RuleProperty, bindings.PreviewRuleBinding);
            }

            if (bindings.PreviewDelayBinding != null)
            {
                SetLivePreviewBinding(element, LivePreviewBindings.PreviewDelayProperty, bindings.PreviewDelayBinding);
            }

            // Value and target bindings are passed without a null check because
            // SetLivePreviewBinding already ignores null.
            SetLivePreviewBinding(element, LivePreviewBindings.ValueProperty, bindings.PreviewValueBinding);

            SetLivePreviewBinding(element, LivePreviewBindings.TargetProperty, bindings.PreviewTargetBinding);
        }

        /// <summary>
        /// Apply bindings to target object thus live preview properties value will keep consitancy defined by implementation
        /// </summary>
        /// <param name="target"></param>
        /// <param name="targetProperty"><see cref="LivePreviewBindings"/> property where to apply</param>
        /// <param name="binding">Binding to apply</param>
        protected void SetLivePreviewBinding(DependencyObject target, DependencyProperty targetProperty, BindingBase binding)
        {
            // The first binding applied to a property wins. Later calls with another binding do
            // nothing, and a null binding is always a no-op.
            if (binding != null && BindingOperations.GetBindingBase(target, targetProperty) == null)
            {
                BindingOperations.SetBinding(target, targetProperty, binding);
            }
        }

        /// <summary>
        /// Move toot in tree up by data context of its
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        protected FrameworkElement GetContextRootElement(FrameworkElement element)
        {
            if (element == null)
            {
                return null;
            }

            FrameworkElement source = element;
            // The climb stops at the first parent that is not a FrameworkElement, as well as at
            // the tree root.
            FrameworkElement parent = VisualTreeHelper.GetParent(source) as FrameworkElement;

            // Reference equality decides the grouping, so two distinct but equal context objects
            // count as different contexts. For example, a Border, a Grid and a Button all with
            // context A, under a Window with context B: starting at the Button returns the Border.
            while (parent != null && System.Object.ReferenceEquals(parent.DataContext, source.DataContext))
            {
                source = parent;
                parent = VisualTreeHelper.GetParent(source) as FrameworkElement;
            }

            return source;
        }

        /// <summary>
        /// Find element with different data context
        /// </summary>
        /// <param name="element">Start element</param>
        /// <returns>element with another data context</returns>
        protected FrameworkElement GetParentContextRootElement(FrameworkElement element)
        {
            element = GetContextRootElement(element);
            // By construction, the context root's parent either holds a different DataContext or
            // is missing.
            FrameworkElement parent = VisualTreeHelper.GetParent(element) as FrameworkElement;
            if (parent == null)
                return null;

            // Continuing the example, starting at the Button yields the Border, then the Window,
            // then the Window's own context root.
            return GetContextRootElement(parent);
        }

        /// <summary>
        /// Tries to find the container of the concrete type in the visual tree.
        /// </summary>
        /// <typeparam name="Element_Type">Type of paranet control ot <see cref="FrameworkElement"/>.</typeparam>
        /// <param name="element">Reference element</param>
        /// <returns>Returns the parent element or null if there isn't such.</returns>
        protected Element_Type GetContainer<Element_Type>(FrameworkElement element) where Element_Type : FrameworkElement
        {
            while (element != null)
            {
                // The starting element is tested first, so an element of the requested type
                // returns itself.
                Element_Type cast = element as Element_Type;
                if (cast != null)
                    return cast;
                element = VisualTreeHelper.GetParent(element) as FrameworkElement;
            }

            // The type constraint makes this null.
            return default(Element_Type);
        }

        /// <summary>
        /// Find specific type data context owner in visual tree
        /// </summary>
        /// <typeparam name="DataContext_Type">Requested data context type</typeparam>
        /// <param name="element">Reference element</param>
        /// <returns>Data context type or null</returns>
        protected DataContext_Type GetAncestorDataContext<DataContext_Type>(FrameworkElement element)
                                    where DataContext_Type : class
        {
            DataContext_Type result = default(DataContext_Type);
            FrameworkElement rootElement = GetContextRootElement(element);

            // The loop visits one context group per pass, from the element's own group outward. In
            // the example, asking for B's type checks A on the Border, then B on the Window, and
            // returns B.
            while (rootElement != null)
            {
                result = rootElement.DataContext as DataContext_Type;

                if (result != null)
                    break;

                // A group with a null or non-matching context is skipped. The loop ends with null
                // once no group remains above.
                rootElement = GetParentContextRootElement(rootElement);
            }

            return result;
        }

        /// <summary>
        /// Create (OneWay) binding for arbitrary value
        /// </summary>
        /// <param name="source">Value to bind</param>
        /// <returns>Binding to value</returns>
        protected Binding CreateSourceBinding(object source)
        {
            // OneWay wraps an arbitrary object as a binding source, so it can go through the
            // binding paths above without writing back.
            return new Binding { Source = source, Mode = BindingMode.OneWay };
        }


    }
}
