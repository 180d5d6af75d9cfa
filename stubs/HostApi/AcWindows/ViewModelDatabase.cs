// Stand-in for the CAD host's drawing database (Autodesk.AutoCAD.DatabaseServices), the part the
// command-line content search of 002 (AcWindows) uses beyond the core: dimension style records.
// Plain objects that keep what is set on them.
namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class DimStyleTableRecord : SymbolTableRecord
    {
    }
}
