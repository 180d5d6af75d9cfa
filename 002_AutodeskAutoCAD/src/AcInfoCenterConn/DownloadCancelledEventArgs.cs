/*
 * Declares a handler for download cancellation notices that carry only the sender.
 */
namespace Autodesk.AutoCAD.AcInfoCenterConn
{
    internal delegate void DownloadCancelledEventHandler(object sender);

}
