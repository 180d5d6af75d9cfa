using System;

namespace Autodesk.AutoCAD.Ribbon
{
    /// <summary>
    /// INotifyObjectCloned interface is for internal use only.
    /// Usage is subject to change.
    /// </summary>
    internal interface INotifyObjectCloned
    {
        /// <summary>
        /// for internal use only
        /// </summary>
        event EventHandler<ObjectClonedEventArgs> ObjectCloned;
    }
}
