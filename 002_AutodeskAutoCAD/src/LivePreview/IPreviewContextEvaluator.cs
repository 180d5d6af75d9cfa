using System.Windows;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Evaluates whether a UI element provides a preview context.
    /// </summary>
    internal interface IPreviewContextEvaluator
    {
        /// <summary>
        /// Tries to handle the given element.
        /// </summary>
        /// <param name="element">The element to evaluate.</param>
        /// <returns>true if the element was handled.</returns>
        bool TryHandle(FrameworkElement element);
    }
}
