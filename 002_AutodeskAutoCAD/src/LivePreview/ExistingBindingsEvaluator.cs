/*
 * Treats an element as handled when its Target attached property has any value source other than
 * the registered default, such as a local value or binding.
 */
using System.Windows;
namespace Autodesk.AutoCAD.LivePreview
{
    class ExistingBindingsEvaluator : IPreviewContextEvaluator
    {
        public bool TryHandle(FrameworkElement element)
        {
            if(DependencyPropertyHelper.GetValueSource(element, LivePreviewBindings.TargetProperty).BaseValueSource == BaseValueSource.Default)
                return false;
            return true;
        }
    }
}
