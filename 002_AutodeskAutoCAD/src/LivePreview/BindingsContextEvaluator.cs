/*
 * Claims an element whose DataContext implements ILivePreviewBindings and passes those bindings,
 * with the element from GetContextRootElement, to SetLivePreviewBindings; otherwise returns false.
 */
using System.Windows;
namespace Autodesk.AutoCAD.LivePreview
{
    class BindingsContextEvaluator : ContextEvaluatorBase
    {
        public override bool TryHandle(FrameworkElement element)
        {
            ILivePreviewBindings bindings = element.DataContext as ILivePreviewBindings;
            if (bindings != null)
            {
                SetLivePreviewBindings(GetContextRootElement(element), bindings);
                return true;
            }
            return false;
        }
    }
}
