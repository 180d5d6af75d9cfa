// Stand-in for the CAD host's live-preview contracts (Autodesk.AutoCAD.Internal) and preview sessions
// (Autodesk.AutoCAD.EditorInput.LivePreview), as the live preview of 002 (AcWindows) uses them. Plain:
// the provider is kept where it is set; a session records that it is open until it is disposed. The
// host's undoing of previewed changes is not re-created.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Internal
{
    public interface ILivePreviewRule
    {
        bool IsPreviewAble { get; }
    }

    public enum PreviewControlType
    {
        LivePreview,
        Simple,
    }

    public interface IPreviewContext
    {
        string Name { get; set; }
        string Description { get; set; }
    }

    public interface ILivePreviewControl
    {
        string Name { get; set; }
        string Description { get; set; }
        PreviewControlType ControlType { get; set; }
        string Rule { get; set; }
        short PreviewDelay { get; set; }
    }

    public interface IPreviewContextProvider
    {
        ILivePreviewRule GetPreviewRule(string name);
        ILivePreviewControl GetPreviewControl(string name);
    }

    public static partial class LivePreviewUtil
    {
        public static IPreviewContextProvider PreviewContextProvider { get; private set; }

        public static void SetPreviewContextProvider(IPreviewContextProvider provider)
        {
            PreviewContextProvider = provider;
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    // A preview session in a drawing: open from its creation until it is disposed.
    public partial class LivePreview : IDisposable
    {
        internal static readonly List<LivePreview> Sessions = new List<LivePreview>();
        internal static int Started;

        public LivePreview(Document document)
        {
            Document = document;
            Sessions.Add(this);
            Started++;
        }

        public Document Document { get; }

        public static bool IsPreviewRecording() => Recording;

        internal static bool Recording { get; set; }

        public void Dispose()
        {
            Sessions.Remove(this);
        }
    }
}
