// Stand-in for the CAD host's application services (Autodesk.AutoCAD.ApplicationServices), the part the
// command-line search, live preview and hardware dialogs of 002 (AcWindows) use: the drawing's named
// collections by name, the current-profile event and the main window's events. Plain: collections are made empty on first use and keep
// what is added to them; events are raised by whoever stands for the host.
using System;
using System.Collections.Generic;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class UIBindingsCollections
    {
        readonly Dictionary<string, DataItemCollection> named_ = new Dictionary<string, DataItemCollection>(StringComparer.OrdinalIgnoreCase);

        public DataItemCollection this[string name]
        {
            get
            {
                DataItemCollection collection;
                if (!named_.TryGetValue(name, out collection))
                    named_[name] = collection = new DataItemCollection();
                return collection;
            }
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public delegate void ProfileEventHandler(object sender, ProfileEventArgs e);

    public partial class ProfileEventArgs : EventArgs
    {
    }

    public partial class UserConfigurationManager
    {
        public event ProfileEventHandler CurrentProfileChanged;
    }
}

namespace Autodesk.AutoCAD.Internal.Reactors
{
    public partial class ApplicationEventManager
    {
        static readonly ApplicationEventManager instance_ = new ApplicationEventManager();

        public static ApplicationEventManager Instance() => instance_;

        public event EventHandler ApplicationMainWindowVisibleChanged;
    }
}
