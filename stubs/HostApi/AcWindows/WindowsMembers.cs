// Stand-in for the CAD host's API as 002_AutodeskAutoCAD's Internal/Windows and Windows folders use it:
// the members those folders add to host classes declared elsewhere in this stand-in (application and
// profile events, the command bindings, product subsetting, DIESEL text, the sync and licence helpers of
// Utils, ShowMotion edits). Written from those callers; values set on it are kept, requests recorded.
// Not the host.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        internal static bool ConnectEnabled;
        internal static readonly List<string> ExternalHelpTopics = new List<string>();
        internal static bool ExternalHelpShown;

        public static event EventHandler BeginQuit;
        public static event EventHandler BeginCustomizationMode;
        public static event EventHandler EndCustomizationMode;

        public static Autodesk.AutoCAD.Windows.Window NonInPlaceMainWindow => MainWindow;

        public static bool IsConnectEnabled() { return ConnectEnabled; }

        // Help outside the host's own help (an add-in's); ExternalHelpShown says whether it took the topic.
        public static bool InvokeHelpForExternal(string topic)
        {
            ExternalHelpTopics.Add(topic);
            return ExternalHelpShown;
        }

        internal static void RaiseBeginQuit() { BeginQuit?.Invoke(null, EventArgs.Empty); }
        internal static void RaiseBeginCustomizationMode() { BeginCustomizationMode?.Invoke(null, EventArgs.Empty); }
        internal static void RaiseEndCustomizationMode() { EndCustomizationMode?.Invoke(null, EventArgs.Empty); }
    }

    public partial class UserConfigurationManager
    {
        public event ProfileEventHandler CurrentProfileChanging;
        public event ProfileEventHandler CurrentProfileSaving;

        internal void RaiseCurrentProfileChanging() { CurrentProfileChanging?.Invoke(this, new ProfileEventArgs()); }
        internal void RaiseCurrentProfileSaving() { CurrentProfileSaving?.Invoke(this, new ProfileEventArgs()); }
    }

    public partial class DocumentCollection
    {
        public event DocumentCollectionEventHandler DocumentBecameCurrent;

        internal void RaiseDocumentBecameCurrent(Document document)
        {
            DocumentBecameCurrent?.Invoke(this, new DocumentCollectionEventArgs(document));
        }
    }

    public partial class Document
    {
        public Database TryGetDatabase() { return Database; }
    }

    public partial class UIBindings
    {
        public UIBindingsCommands Commands { get; } = new UIBindingsCommands();
    }

    // The host's commands by name as bindable ICommands: running one sends its name to the active
    // drawing's command line.
    public partial class UIBindingsCommands
    {
        readonly Dictionary<string, UIBindingsCommand> mCommands = new Dictionary<string, UIBindingsCommand>(StringComparer.OrdinalIgnoreCase);

        public System.Windows.Input.ICommand this[string name]
        {
            get
            {
                if (name == null)
                    return null;
                UIBindingsCommand command;
                if (!mCommands.TryGetValue(name, out command))
                    mCommands[name] = command = new UIBindingsCommand(name);
                return command;
            }
        }
    }

    public partial class UIBindingsCommand : System.Windows.Input.ICommand
    {
        public UIBindingsCommand(string name) { Name = name; }

        public string Name { get; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) { return Application.DocumentManager.MdiActiveDocument != null; }

        public void Execute(object parameter)
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.SendStringToExecute(Name + " ", true, false, true);
        }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    using AppServices = Autodesk.AutoCAD.ApplicationServices;

    public static partial class Application
    {
        public static event EventHandler BeginQuit
        {
            add { AppServices.Application.BeginQuit += value; }
            remove { AppServices.Application.BeginQuit -= value; }
        }

        public static AppServices.UIBindings UIBindings => AppServices.Application.UIBindings;

        public static string EvaluateDiesel(string diesel) { return Autodesk.AutoCAD.Internal.Utils.EvaluateDieselText(diesel); }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public enum DistanceUnitFormat { Current = -1, Scientific = 1, Decimal = 2, Engineering = 3, Architectural = 4, Fractional = 5 }

    public static partial class Converter
    {
        // Distances as plain decimal numbers of the given precision (LUPREC when negative).
        public static string DistanceToString(double value, DistanceUnitFormat format, int precision)
        {
            // The format argument is ignored, so Architectural, Engineering or Fractional still
            // give plain decimal text here. The host writes those formats in its own notation,
            // such as feet and inches for Architectural.
            return precision < 0 ? value.ToString(CultureInfo.CurrentCulture) : value.ToString("F" + precision, CultureInfo.CurrentCulture);
        }
    }
}

namespace Autodesk.AutoCAD.Customization
{
    public partial class MacroCommand
    {
        public System.Drawing.Bitmap SmallImageBitmap { get; set; }
        public System.Drawing.Bitmap LargeImageBitmap { get; set; }
    }
}

namespace Autodesk.AutoCAD.Windows
{
    public partial class ColorDialog
    {
        public bool? ShowModal() { return ShowDialog() == DialogResult.OK; }
    }

    public partial class PaletteSet
    {
        public IntPtr UnmanagedWindow { get; set; }
    }
}

namespace Autodesk.AutoCAD.Internal.Reactors
{
    public partial class ApplicationEventManager
    {
        public event EventHandler ApplicationMainWindowSized;
        public event EventHandler ApplicationDockLayoutChanged;
        public event EventHandler ApplicationDocumentFrameChanged;
    }
}

namespace Autodesk.AutoCAD.Diagnostics
{
    public static partial class PERF_PROVIDER_AUTOCAD
    {
        public static void EventWriteStartLoadQuickAccessToolbarEvent() { }
        public static void EventWriteEndLoadQuickAccessToolbarEvent() { }
    }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    public static partial class RibbonData
    {
        // A ribbon image named in a CUI file: read from the file when it is one, else none.
        public static System.Windows.Media.ImageSource Load(string image, object resourceDll, string menuGroup, bool small)
        {
            if (string.IsNullOrEmpty(image) || !File.Exists(image))
                return null;
            return new System.Windows.Media.Imaging.BitmapImage(new Uri(Path.GetFullPath(image)));
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    // Product subsetting: commands and system variables the product leaves out.
    public static partial class SubSetting
    {
        internal static readonly HashSet<string> DisabledNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static bool IsCommandEnabled(string name) { return !DisabledNames.Contains(name); }
        public static bool IsSysVarEnabled(string name) { return !DisabledNames.Contains(name); }
    }

    // Opens a drawing of the application menu's recent list; the paths asked for are kept.
    public static partial class AppMenuUtil
    {
        internal static readonly List<string> OpenedDocuments = new List<string>();

        public static void OpenDocument(string fullName) { OpenedDocuments.Add(fullName); }
    }

    public static partial class AcadTaskDialogs
    {
        public const string AutoCADEnableCustomizationSync = "AutoCAD.EnableCustomizationSync";
        public const string AutoCADDisableCustomizationSync = "AutoCAD.DisableCustomizationSync";
    }

    public static partial class SMManager
    {
        // The names of the views and categories; a rename to a name in use is refused (true).
        internal static readonly HashSet<string> Names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal static readonly List<string> Edits = new List<string>();

        public static void UpdateThumbnailSequenceShot(bool isSequence, string name) { Edits.Add("Update:" + name); }
        public static void UpdateThumbnailAll() { Edits.Add("UpdateAll"); }
        public static void MoveSequenceShot(bool isSequence, string name, bool left) { Edits.Add((left ? "MoveLeft:" : "MoveRight:") + name); }
        public static void DeleteSequenceShot(bool isSequence, string name) { Edits.Add("Delete:" + name); Names.Remove(name); }

        public static bool RenameSequenceShot(bool isSequence, string oldName, string newName)
        {
            if (Names.Contains(newName))
                return true;
            Names.Remove(oldName);
            Names.Add(newName);
            Edits.Add("Rename:" + oldName + ">" + newName);
            return false;
        }
    }

    public partial class Utils
    {
        internal static bool CustSyncEnabled = true;
        internal static bool QuiescentState = true;
        internal static bool NewComputerAnswer;
        internal static bool? SysButtonsEnabled;
        internal static readonly List<string> Dialogs = new List<string>();

        // The licence stays unpaid here: a trial that offers purchase, not an education licence.
        public static bool IsEduOrEmrLicense() { return false; }
        public static bool IsT2P() { return true; }
        public static void ShowPADialog() { Dialogs.Add("PurchaseOrActivate"); }

        public static string SysVarInProgress { get; set; }

        public static void EnableSysButtons(bool enable) { SysButtonsEnabled = enable; }
        public static bool IsCustSyncEnabled() { return CustSyncEnabled; }
        public static bool IsInQuiescentState() { return QuiescentState; }
        public static bool ShowNewComputerTaskDialog() { Dialogs.Add("NewComputer"); return NewComputerAnswer; }
        public static void ShowConflictingSettingsTaskDialog() { Dialogs.Add("ConflictingSettings"); }
        public static void DisplaySettingsDialog() { Dialogs.Add("Settings"); }
        public static void InvokeOptionsDialog(string tab, bool modal, uint flags, bool show) { Dialogs.Add("Options:" + tab); }
        public static int GetActualIndex(int index) { return index; }

        public static bool IsDiesel(string text) { return text != null && text.IndexOf("$(", StringComparison.Ordinal) >= 0; }

        public static string GetDieselEvalString(string diesel) { return EvaluateDieselText(diesel); }

        // A small DIESEL: $(getvar,X), $(getenv,X), $(if,c,a[,b]), $(=,a,b), $(eq,a,b) and nesting;
        // text outside $( ) is kept.
        internal static string EvaluateDieselText(string text)
        {
            if (text == null)
                return null;
            int pos = 0;
            return EvaluateSequence(text, ref pos, false);
        }

        static string EvaluateSequence(string text, ref int pos, bool inArgument)
        {
            StringBuilder sb = new StringBuilder();
            while (pos < text.Length)
            {
                char c = text[pos];
                if (inArgument && (c == ',' || c == ')'))
                    break;
                if (c == '$' && pos + 1 < text.Length && text[pos + 1] == '(')
                {
                    pos += 2;
                    sb.Append(EvaluateFunction(text, ref pos));
                    continue;
                }
                sb.Append(c);
                pos++;
            }
            return sb.ToString();
        }

        static string EvaluateFunction(string text, ref int pos)
        {
            List<string> args = new List<string>();
            while (pos < text.Length)
            {
                args.Add(EvaluateSequence(text, ref pos, true).Trim());
                if (pos < text.Length && text[pos] == ',')
                {
                    pos++;
                    continue;
                }
                if (pos < text.Length && text[pos] == ')')
                    pos++;
                break;
            }
            string name = args.Count > 0 ? args[0].ToLowerInvariant() : "";
            // Only getvar, getenv, if, = and eq are known, matched without regard to case. Any
            // other name, such as the host's upper, substr or arithmetic functions, gives $? in
            // this stub.
            switch (name)
            {
                case "getvar":
                    return args.Count > 1 ? Convert.ToString(Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable(args[1]), CultureInfo.InvariantCulture) : "";
                case "getenv":
                    return args.Count > 1 ? Environment.GetEnvironmentVariable(args[1]) ?? "" : "";
                case "if":
                    {
                        bool cond = args.Count > 1 && args[1] != "" && args[1] != "0";
                        return cond ? (args.Count > 2 ? args[2] : "") : (args.Count > 3 ? args[3] : "");
                    }
                case "=":
                    {
                        double a, b;
                        bool equal = args.Count > 2 && double.TryParse(args[1], NumberStyles.Float, CultureInfo.InvariantCulture, out a)
                            && double.TryParse(args[2], NumberStyles.Float, CultureInfo.InvariantCulture, out b) && a == b;
                        return equal ? "1" : "0";
                    }
                case "eq":
                    return args.Count > 2 && args[1] == args[2] ? "1" : "0";
            }
            return "$?";
        }
    }
}
