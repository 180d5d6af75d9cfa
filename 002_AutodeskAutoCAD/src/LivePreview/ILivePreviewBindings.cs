using System.Windows;
using System.Windows.Data;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Make UI elements LivePreview-able by declaring the bindings that the LivePreview service should use to track the current value as
    /// represented by the UI element.
    /// DependencyObjects that implement this interface will generally be controls like CheckBoxes, ComboBoxes, and Sliders that
    /// are used to edit properties.  In the user interface the presence of these controls will enable user to interact with the preview service.
    /// </summary>
    public interface ILivePreviewBindings
    {
        /// <summary>
        /// The binding that defines the collection of objects whose properties should be changed when the preview value of this UI element is set.
        /// </summary>
        BindingBase PreviewTargetBinding { get; }

        /// <summary>
        /// The binding that defines the property whose value represents the live preview value of this UI element.
        /// </summary>
        BindingBase PreviewValueBinding { get; }

        /// <summary>
        /// The binding that defines the rule that should be used to evaluate and apply the PreviewValue to the objects.
        /// </summary>
        BindingBase PreviewRuleBinding { get; }

        /// <summary>
        /// The binding to the delay before a preview request should actually be applied.  A delay of 0 indicates no delay.
        /// </summary>
        BindingBase PreviewDelayBinding { get; }
   }
}
