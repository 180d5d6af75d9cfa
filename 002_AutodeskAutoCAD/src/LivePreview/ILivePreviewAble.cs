using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.LivePreview
{
    /// <summary>
    /// Exposes the values the LivePreview service needs to preview a change.
    /// </summary>
    public interface ILivePreviewAble
    {
        /// <summary>
        /// The objects whose properties should be changed when the preview value is set.
        /// </summary>
        object PreviewTarget { get; }

        /// <summary>
        /// The value to be previewed.
        /// </summary>
        object PreviewValue { get; }

        /// <summary>
        /// The rule used to evaluate and apply the preview value to the objects.
        /// </summary>
        ILivePreviewRule PreviewRule { get; }

        /// <summary>
        /// The delay before a preview request should actually be applied.  A delay of 0 indicates no delay.
        /// </summary>
        short PreviewDelay { get; }
    }
}
