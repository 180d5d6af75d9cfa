using System;
using System.Windows.Interop;

namespace Autodesk.AutoCAD.Windows.Layout
{
    /// <summary>
    /// interface type of the event ContainerMessageMouseDown
    /// </summary>
    /// <param name="msg">the message of the mouseDowm<see cref="MSG"/></param>
    /// <param name="handled">whether the message is handle successfully</param>
    internal delegate void ContainerMessageEventHandler(ref MSG msg, ref Boolean handled);
}
