// Stand-in for the CAD host's open document windows as the file tabs of 002_AutodeskAutoCAD use them: a
// document window names its drawing (none for a non-drawing window), and the application's document
// window collection lists the window of each open drawing, then the non-drawing windows that a test adds.
// Written from that caller; plain. Not the host.
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.ApplicationServices;

namespace Autodesk.AutoCAD.Windows
{
    public partial class DocumentWindow : Window
    {
        public Document Document { get; internal set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class DocumentWindowCollection : IEnumerable
    {
        public List<Autodesk.AutoCAD.Windows.DocumentWindow> NonDrawingWindows { get; } = new List<Autodesk.AutoCAD.Windows.DocumentWindow>();

        public IEnumerator GetEnumerator()
        {
            foreach (Document doc in Application.DocumentManager)
                yield return doc.Window;
            foreach (Autodesk.AutoCAD.Windows.DocumentWindow window in NonDrawingWindows)
                yield return window;
        }
    }
}
