// Stand-in for the parts of the host's UI library (AdWindows) that the Layer Properties Manager uses: the
// palette theme (Autodesk.Windows.Themes, .Palettes), task dialogs (Autodesk.Windows) and the tooltip
// (Autodesk.Internal.Windows). Plain objects; theme colours are kept as ARGB numbers, so that the classes
// load where WPF does not, and only the WPF-typed getters need WPF.
using System;
using System.Collections.Generic;

namespace Autodesk.Windows.Palettes
{
    public partial class PaletteTheme
    {
        public bool IsDark { get; set; }

        public uint PaletteTabBorderArgb { get; set; } = 0xFFA0A0A0;
        public uint PaletteColumnHeaderBackgroundArgb { get; set; } = 0xFFE8E8E8;
        public uint PaletteTabBackgroundArgb { get; set; } = 0xFFF5F5F5;
        public uint PaletteTextActiveArgb { get; set; } = 0xFF000000;
        public uint PaletteTextInactiveArgb { get; set; } = 0xFF808080;
        public uint TreeControlLineArgb { get; set; } = 0xFFA0A0A0;
        public uint TextInputActiveBackgroundBottomArgb { get; set; } = 0xFFFFFFFF;

        public System.Windows.Media.Color PaletteTabBorderColor => ToColor(PaletteTabBorderArgb);
        public System.Windows.Media.Color PaletteColumnHeaderBackgroundColor => ToColor(PaletteColumnHeaderBackgroundArgb);
        public System.Windows.Media.Color PaletteTabBackgroundColor => ToColor(PaletteTabBackgroundArgb);
        public System.Windows.Media.Color PaletteTextActiveColor => ToColor(PaletteTextActiveArgb);
        public System.Windows.Media.Color PaletteTextInactiveColor => ToColor(PaletteTextInactiveArgb);
        public System.Windows.Media.Color TreeControlLineColor => ToColor(TreeControlLineArgb);
        public System.Windows.Media.Color TextInputActiveBackgroundBottomColor => ToColor(TextInputActiveBackgroundBottomArgb);

        static System.Windows.Media.Color ToColor(uint argb) => System.Windows.Media.Color.FromArgb((byte)(argb >> 24), (byte)(argb >> 16), (byte)(argb >> 8), (byte)argb);
    }
}

namespace Autodesk.Windows.Themes
{
    using Autodesk.Windows.Palettes;

    public partial class PaletteSettings
    {
        public PaletteTheme CurrentTheme { get; set; } = new PaletteTheme();
    }

    public static partial class ThemeManager
    {
        public static PaletteSettings PaletteSettings { get; } = new PaletteSettings();
    }
}

namespace Autodesk.Windows
{
    // A task dialog read from a task-dialog source by id. Whoever stands for the user answers through
    // Answer with the id of the button pressed; with no answer the dialog is closed (0).
    public partial class TaskDialog
    {
        public static Func<TaskDialog, int> Answer { get; set; }

        public string Source { get; private set; }
        public string Id { get; private set; }
        public Dictionary<string, string> Replacements { get; private set; }

        public static TaskDialog CreateFromFile(string source, string id, Dictionary<string, string> replacements) =>
            new TaskDialog { Source = source, Id = id, Replacements = replacements };

        public int Show(IntPtr owner) => Answer != null ? Answer(this) : 0;
    }

    public partial class RibbonForm
    {
    }
}

namespace Autodesk.Internal.Windows
{
    public partial class ToolTip : System.Windows.Controls.ToolTip
    {
    }
}
