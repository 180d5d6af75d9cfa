// Stand-in for the CAD host (Autodesk.AutoCAD.Windows.Data, .ApplicationServices.Core): the content previews
// of the command-line hints of 002 (AcWindows), which give WPF images, and whether the host runs as an
// in-place server. Plain: no preview is made; a colour system variable is read as a test set it.
using System;

namespace Autodesk.AutoCAD.Windows.Data
{
    // The host's previews of drawing content for the command-line hints: none is made here; a colour
    // system variable is read as the colour a test set.
    public static partial class CMLContentSearchPreviews
    {
        public static System.Windows.Media.ImageSource GetBlockTRThumbnail(Autodesk.AutoCAD.DatabaseServices.BlockTableRecord record) => null;

        public static System.Windows.Media.ImageSource GetDimStyleThumbnail(Autodesk.AutoCAD.DatabaseServices.DimStyleTableRecord record) => null;

        public static bool GetColorFromSysvarSettings(string name, ref Autodesk.AutoCAD.Colors.Color color)
        {
            var value = Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable(name) as Autodesk.AutoCAD.Colors.Color;
            if (value == null)
                return false;
            color = value;
            return true;
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static bool IsInPlaceServer { get; set; }
    }
}
