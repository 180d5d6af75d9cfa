// Stand-in for smaller parts of the CAD host's managed API that the Layer Properties Manager names:
// plot and publish notifications (Autodesk.AutoCAD.PlottingServices, .Publishing), the product language
// (Autodesk.AutoCAD.Runtime.SystemObjects) and namespaces it imports without using a type from them
// (Autodesk.AutoCAD.Geometry, .GraphicsInterface). Plain objects; the host raises the events.
using System;

namespace Autodesk.AutoCAD.PlottingServices
{
    public delegate void BeginPlotEventHandler(object sender, BeginPlotEventArgs e);

    public delegate void EndPlotEventHandler(object sender, EndPlotEventArgs e);

    public partial class BeginPlotEventArgs : EventArgs
    {
    }

    public partial class EndPlotEventArgs : EventArgs
    {
    }

    public partial class PlotReactorManager : IDisposable
    {
        public event BeginPlotEventHandler BeginPlot;
        public event EndPlotEventHandler EndPlot;
        public event EventHandler PlotCancelled;

        public void Dispose()
        {
        }
    }
}

namespace Autodesk.AutoCAD.Publishing
{
    public delegate void AboutToBeginPublishingEventHandler(object sender, AboutToBeginPublishingEventArgs e);

    public delegate void PublishEventHandler(object sender, PublishEventArgs e);

    public partial class AboutToBeginPublishingEventArgs : EventArgs
    {
    }

    public partial class PublishEventArgs : EventArgs
    {
    }

    public partial class Publisher
    {
        internal Publisher() { }

        public event AboutToBeginPublishingEventHandler AboutToBeginPublishing;
        public event PublishEventHandler EndPublish;
        public event PublishEventHandler CancelledOrFailedPublishing;
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public static partial class SystemObjects
    {
        public static DynamicLinker DynamicLinker { get; } = new DynamicLinker();
    }

    public partial class DynamicLinker
    {
        internal DynamicLinker() { }

        public int ProductLcid { get; set; } = 1033;
    }
}

namespace Autodesk.AutoCAD.Geometry
{
    // Named only by using directives of the Layer Properties Manager.
    public static partial class GeometryNamespace
    {
    }
}

namespace Autodesk.AutoCAD.GraphicsInterface
{
    // Named only by using directives of the Layer Properties Manager.
    public static partial class GraphicsInterfaceNamespace
    {
    }
}
