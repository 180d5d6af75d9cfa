// Stand-in for the CAD host's application services (Autodesk.AutoCAD.ApplicationServices, .Internal.Reactors),
// the part the InfoCenter connector and the command-line helpers of 002 (AcWindows) use: the
// current-profile event and the main window's visibility event. Plain: raised by whoever stands for the host.
using System;
using System.Collections.Generic;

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
        public event EventHandler ApplicationMainWindowVisibleChanged;
    }
}
