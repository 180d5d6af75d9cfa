// Stand-in for the CAD host's document windows (Autodesk.AutoCAD.Windows), as the file tabs of 002
// (AcWindows) use them: a window with a title that can be activated and closed. Plain: it records its
// state.
namespace Autodesk.AutoCAD.Windows
{
    public partial class DocumentWindow
    {
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool IsClosed { get; private set; }

        public void Activate()
        {
            IsActive = true;
        }

        public void Close()
        {
            IsClosed = true;
            IsActive = false;
        }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    // The host's own images.
    public static partial class Visuals
    {
        public static System.Drawing.Icon ApplicationIcon { get; set; }
    }
}
