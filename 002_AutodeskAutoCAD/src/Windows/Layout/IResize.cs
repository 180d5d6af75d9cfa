using System;

namespace Autodesk.AutoCAD.Windows.Layout
{
    internal interface IResize
    {
        /// <summary>
        /// This interface is for insuring that container can rseize the content 
        /// before it route the Loaded event.
        /// </summary>
        /// <param name="width">The width of its content </param>
        /// <param name="height">The height of its content</param>
        void Resize(Double width, Double height);
    }
}
