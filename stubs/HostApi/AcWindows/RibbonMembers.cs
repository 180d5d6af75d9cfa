// Stand-in for the CAD host's API: the members and small types that the ribbon of 002_AutodeskAutoCAD
// uses on classes the shared stand-in already declares (Utils, CipUtils, documents, editor, hatches,
// viewports, system variables, colours), plus table cells, layouts, solids, surfaces, expressions and
// unit conversions. Written from those callers. Commands and macros handed to the host are recorded, UI
// calls do nothing, and images the host would draw are not made (zero handles). Not the host.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Internal
{
    public partial class Utils
    {
        // Command text handed to the host's command line: (text, restore selection, menu macro, no echo, synchronous).
        public static List<string> Commands { get; } = new List<string>();

        public static bool CaptureOnLayoutSwitch { get; set; }
        public static bool IsEditorReady { get; set; } = true;
        public static bool IsCuiCommandEnabled { get; set; } = true;
        public static bool CustomizeMode { get; set; }
        public static bool TextEditorActive { get; set; }
        public static bool UndoAvailable { get; set; }
        public static bool MultiRedoAvailable { get; set; }
        public static bool TextWindowShown { get; private set; }
        public static ObservableCollection<string> UndoHistory { get; } = new ObservableCollection<string>();
        public static ObservableCollection<string> RedoHistory { get; } = new ObservableCollection<string>();
        public static StringCollection ToolPaletteGroups { get; } = new StringCollection();
        public static HashSet<Document> DocumentsInBlockEditor { get; } = new HashSet<Document>();

        public static void Do_Cmd(string text, bool restoreSelection, bool menuMacro, bool noEcho, bool synchronous)
        {
            Commands.Add(text);
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc != null)
                doc.SendStringToExecute(text, false, false, !noEcho);
        }

        public static void SendMenuStringToExecute(Document document, string text, bool echo)
        {
            Commands.Add(text);
            if (document != null)
                document.SendStringToExecute(text, false, false, echo);
        }

        public static void ActivateDocument(IntPtr documentWindow)
        {
            foreach (Document doc in Application.DocumentManager)
                if (doc.Window.Handle == documentWindow)
                    Application.DocumentManager.MdiActiveDocument = doc;
        }

        public static bool IsDocumentInBlockEditor(Document document) => DocumentsInBlockEditor.Contains(document);
        public static bool IsInCustomizeMode() => CustomizeMode;
        public static bool IsTextEditorActive() => TextEditorActive;
        public static bool IsUndoAvailable() => UndoAvailable;
        public static bool IsMultiRedoAvaliable() => MultiRedoAvailable;
        public static ObservableCollection<string> GetUndoHistory() => UndoHistory;
        public static ObservableCollection<string> GetRedoHistory() => RedoHistory;
        public static void ShowHideTextWindow(bool show) { TextWindowShown = show; }
        public static void SetFocusToDwgView() { }

        public static void GetToolPaletteGroups(string scheme, out StringCollection groups) { groups = ToolPaletteGroups; }

        // The host's status bar and toolbar menus are not here.
        public static System.Windows.Controls.MenuItem ApplicationStatusBarMenu => null;
        public static System.Windows.Controls.MenuItem ApplicationToolbarsMenu => null;
        public static void ExecuteApplicationStatusBarMenu(int index) { Commands.Add("STATUSBARMENU " + index); }

        public static System.Windows.Rect GetDockClientRect() => System.Windows.Rect.Empty;
        public static System.Drawing.Icon GetAcadResourceIcon(string resourceName) => null;
        public static System.Drawing.Icon GetDwgFrameIcon(Document document) => System.Drawing.SystemIcons.Application;
        public static object CreateCommandToolTip(IntPtr toolTipHandle) => null;

        // DIESEL: only "$(getvar,NAME)" and plain text; evaluated says whether the string was DIESEL, result whether it gave "1".
        public static string GetDieselEvalString(string diesel, ref bool evaluated, ref bool result)
        {
            string text = diesel ?? "";
            const string getvar = "$(getvar,";
            if (text.StartsWith(getvar, StringComparison.OrdinalIgnoreCase) && text.EndsWith(")"))
            {
                object value = Application.GetSystemVariable(text.Substring(getvar.Length, text.Length - getvar.Length - 1).Trim());
                text = Convert.ToString(value, CultureInfo.InvariantCulture);
                evaluated = true;
            }
            result = text == "1";
            return text;
        }

        // Numbers and angles in the drawing's units: here plain decimal numbers and degrees.
        public static string NumberToUnitsString(double value) => value.ToString(CultureInfo.CurrentCulture);

        public static bool UnitsStringToNumber(string text, ref double value) => double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);

        public static string AngleToString(double angle) => (angle * 180.0 / Math.PI).ToString(CultureInfo.CurrentCulture);

        public static bool StringToAngle(string text, ref double angle)
        {
            double degrees;
            if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out degrees))
                return false;
            angle = degrees * Math.PI / 180.0;
            return true;
        }

        public static string GetGradientDisplayText(string gradientName) => gradientName != null && gradientName.StartsWith("GR_", StringComparison.OrdinalIgnoreCase) ? gradientName.Substring(3) : gradientName;

        // Swatches and previews the host draws as GDI bitmaps; none is drawn here.
        public static IntPtr GetPatSwatchImage(string patternName, Autodesk.AutoCAD.Colors.Color foreColor, Autodesk.AutoCAD.Colors.Color backColor, int width, int height) => IntPtr.Zero;
        public static IntPtr GetCustomSwatchImage(string patternName, int width, int height) => IntPtr.Zero;
        public static IntPtr GetUserDefinedSwatchImage(bool isDouble, Autodesk.AutoCAD.Colors.Color foreColor, Autodesk.AutoCAD.Colors.Color backColor, int width, int height) => IntPtr.Zero;
        public static IntPtr GetUnknownPatternSwatchImage(int width, int height) => IntPtr.Zero;
        public static IntPtr GetGradientSwatchImage(string patternName, double angle, bool isCentered, Autodesk.AutoCAD.Colors.Color color1, Autodesk.AutoCAD.Colors.Color color2, int width, int height) => IntPtr.Zero;
        public static IntPtr GetVisualStyleImage(ObjectId visualStyleId) => IntPtr.Zero;
        public static IntPtr GetFontImage(ObjectId textStyleId) => IntPtr.Zero;
        public static IntPtr DrawLineWeightSquare(LineWeight lineWeight, int x, int y, int width, int height) => IntPtr.Zero;
        public static IntPtr DrawLineTypePattern(ObjectId linetypeId, int x, int y, int width, int height) => IntPtr.Zero;
    }

    public partial class CipUtils
    {
        // The customer-involvement logger is never running here.
        public bool IsOperational() => false;
        public string getMacroString(string name) => name;
        public void WaypointReachedWithStringAtt(string waypoint, string state, string attribute, string value) { Logged.Add(waypoint); }
        public void LogRibbonItemCommandExecute(string command, string tab, string panel, bool menuMacro, int context) { Logged.Add(command); }
        public void LogQuickAccessToolbarCommandExecute(string id, string command) { Logged.Add(command); }
        public void LogApplicationMenuCommandExecute(string id, string command) { Logged.Add(command); }
    }

    public static partial class AcadTaskDialogs
    {
        public const string QVDrawingCloseAllOtherDrawings = "QVDrawing.CloseAllOtherDrawings";
        public const string QVDrawingCloseReadOnly = "QVDrawing.CloseReadOnly";
        public const string StandardInvalidNameEmptyName = "Standard.InvalidNameEmptyName";
        public const string StandardInvalidNameTooLong = "Standard.InvalidNameTooLong";
        public const string StandardInvalidNameUnsupportedCharacters = "Standard.InvalidNameUnsupportedCharacters";
        public const string StandardDuplicateNameError = "Standard.DuplicateNameError";
    }
}

namespace Autodesk.AutoCAD.Internal.Windows
{
    // The host's data of a command tooltip.
    public partial class CommandToolTipData
    {
        public string Title { get; set; }
        public string BasicContent { get; set; }
        public string CLICommand { get; set; }
        public string Shortcut { get; set; }
        public string UserTag { get; set; }
        public bool EnableHelp { get; set; }
        public string HelpSource { get; set; }
        public string HelpTopic { get; set; }
        public string Macro { get; set; }
        public string ExtendedContentSource { get; set; }
        public string ExtendedContentKey { get; set; }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{
    public partial class Document
    {
        public bool Closed { get; private set; }
        public string SavedAs { get; private set; }

        /// <summary>
        /// Here closing only marks the document: CloseAndDiscard sets Closed, and CloseAndSave also
        /// records the file name in SavedAs. Nothing is written, and the document stays in the
        /// document collection and stays active. In AutoCAD, by contrast, the drawing is closed,
        /// and CloseAndSave saves it to that file first.
        /// </summary>
        public void CloseAndDiscard() { Closed = true; }
        public void CloseAndSave(string fileName) { SavedAs = fileName; Closed = true; }
    }

    public partial class DocumentCollection
    {
        /// <summary>
        /// Only stored. Utils.ActivateDocument still switches MdiActiveDocument when this is false,
        /// whereas in AutoCAD turning it off blocks switching to another document.
        /// </summary>
        public bool DocumentActivationEnabled { get; set; } = true;
    }

    public partial class SystemVariables : System.ComponentModel.INotifyPropertyChanged, Autodesk.AutoCAD.Windows.Data.ILookup<Autodesk.AutoCAD.Windows.Data.SystemVariable>
    {
        // Every change of a system variable is told with the variable's name.
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        static SystemVariables()
        {
            Application.SystemVariableChanged += (sender, e) =>
            {
                SystemVariables variables = Application.UIBindings.SystemVariables;
                variables.PropertyChanged?.Invoke(variables, new System.ComponentModel.PropertyChangedEventArgs(e.Name));
            };
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class Editor
    {
        public ObjectId ActiveViewportId { get; set; }
    }
}

namespace Autodesk.AutoCAD.Runtime
{
    public partial class Variable
    {
        internal Variable(string name) { Name = name; }

        public string Name { get; }

        public object Value
        {
            get { return Autodesk.AutoCAD.ApplicationServices.Application.GetSystemVariable(Name); }
            set { Autodesk.AutoCAD.ApplicationServices.Application.SetSystemVariable(Name, value); }
        }
    }

    public partial class Variables
    {
        public Variable this[string name] => new Variable(name);
    }

    public static partial class SystemObjects
    {
        public static Variables Variables { get; } = new Variables();
    }

    public static partial class Utilities
    {
        public static string GetReservedString(Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType type, bool global)
        {
            // The global argument is ignored, so the same English names come back either way.
            // AutoCAD instead returns the localized names when global is false.
            switch (type)
            {
                case Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByLayer: return "ByLayer";
                case Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.ByBlock: return "ByBlock";
                case Autodesk.AutoCAD.DatabaseServices.ReservedStringEnumType.Model: return "Model";
                default: return "*VARIES*";
            }
        }
    }

    public enum AngularUnitFormat { Current = -1, Degrees = 0, DegreesMinutesSeconds = 1, Grads = 2, Radians = 3, Surveyor = 4 }

    public static partial class Converter
    {
        public static double StringToAngle(string text, AngularUnitFormat format)
        {
            // Only Radians is kept as given; every other format, including grads,
            // degrees-minutes-seconds and surveyor, is read as plain decimal degrees. For example,
            // "100" with Grads gives 100 × π / 180 ≈ 1.745 here, where AutoCAD reads 100 grads as
            // π / 2 ≈ 1.571.
            double value = double.Parse(text, NumberStyles.Float, CultureInfo.CurrentCulture);
            return format == AngularUnitFormat.Radians ? value : value * Math.PI / 180.0;
        }

        public static string AngleToString(double angle, AngularUnitFormat format, int precision)
        {
            // Likewise, any format but Radians is written as decimal degrees, with precision as
            // the count of fixed decimals; a negative precision uses default formatting. For
            // example, π / 2 with Grads and precision 2 gives "90.00" here, not the grads value
            // 100, and no minutes, seconds or bearing form is made.
            double value = format == AngularUnitFormat.Radians ? angle : angle * 180.0 / Math.PI;
            return precision < 0 ? value.ToString(CultureInfo.CurrentCulture) : value.ToString("F" + precision, CultureInfo.CurrentCulture);
        }
    }
}

namespace Autodesk.AutoCAD.DatabaseServices
{
    public partial class OpenCloseTransaction : Transaction
    {
        internal OpenCloseTransaction(Database database, TransactionManager manager) : base(database, manager) { }
    }

    public partial class TransactionManager
    {
        public OpenCloseTransaction StartOpenCloseTransaction()
        {
            // Here the open-close transaction is pushed onto the manager's transactions_ stack
            // like any other transaction. In AutoCAD, an open-close transaction is kept out of the
            // transaction manager's nesting and does not become its TopTransaction.
            var tr = new OpenCloseTransaction(database_, this);
            transactions_.Push(tr);
            return tr;
        }
    }

    public partial struct GradientColor
    {
        public GradientColor(Autodesk.AutoCAD.Colors.Color color, float value) { Color = color; Value = value; }
        public Autodesk.AutoCAD.Colors.Color Color { get; }
        public float Value { get; }
    }

    public partial class Hatch
    {
        public GradientColor[] GradientColors { get; set; } = new GradientColor[0];
        public bool GradientOneColorMode { get; set; }
        public GradientColor[] GetGradientColors() => GradientColors;
    }

    public partial class Viewport
    {
        public ObjectId SunId { get; set; }
    }

    public partial class ViewportTableRecord : DBObject
    {
        public ObjectId SunId { get; set; }
    }

    public partial class Sun : DBObject
    {
        public bool IsOn { get; set; }
    }

    public partial class Layout : DBObject
    {
        public string LayoutName { get; set; }
        public bool TabSelected { get; set; }
    }

    public partial struct DBDictionaryEntry
    {
        public DBDictionaryEntry(string key, ObjectId value) { Key = key; Value = value; }
        public string Key { get; }
        public ObjectId Value { get; }
    }

    public partial class BlockReference : Entity
    {
        public ObjectId BlockTableRecord { get; set; }
    }

    // Walks the entities of a block table record.
    public partial class BlockTableRecordEnumerator : IEnumerator
    {
        readonly IEnumerator mIds;

        public BlockTableRecordEnumerator(IEnumerator ids) { mIds = ids; }

        public ObjectId Current => (ObjectId)mIds.Current;
        object IEnumerator.Current => mIds.Current;
        public bool MoveNext() => mIds.MoveNext();
        public void Reset() { mIds.Reset(); }
    }

    public partial class Solid3d : Entity
    {
    }

    public partial class Surface : Entity
    {
    }

    // The callers spell ByLayer and ByBlock two ways; both spellings are declared with one value.
    public enum ReservedStringEnumType { ByLayer, ByBlock, Model, Varies, Bylayer = ByLayer, Byblock = ByBlock }

    public enum TableCellType { UnknownCell = 0, TextCell = 1, BlockCell = 2, MultipleContentCell = 4 }

    public partial class Cell
    {
        public TableCellType CellType { get; set; }
    }

    // A range of table cells, as the table's data item hands it to the ribbon.
    public partial class CellRange : DBObject
    {
        public Cell TopLeft { get; set; } = new Cell();
        public bool IsSingleCell { get; set; }
        public bool IsContentEditable { get; set; } = true;
        public ObjectIdCollection DataLinks { get; } = new ObjectIdCollection();
        public ObjectIdCollection GetDataLink() => DataLinks;
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public partial struct Transparency
    {
        public bool IsInvalid => IsByAlpha == false && IsByLayer == false && IsByBlock == false;
    }
}

namespace Autodesk.AutoCAD.Windows.Data
{
    public enum PatPatternCategory { Unknown, Predefined, UserDefined, Custom, Solid, Gradient }

    public partial class HatchPatterns
    {
        public List<string> PredefinedPatterns { get; } = new List<string>();
        public List<string> CustomPatterns { get; } = new List<string>();

        public static PatPatternCategory ValidPatternName(string name)
        {
            if (string.Equals(name, "SOLID", StringComparison.OrdinalIgnoreCase))
                return PatPatternCategory.Solid;
            if (string.Equals(name, "USER", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "_USER", StringComparison.OrdinalIgnoreCase))
                return PatPatternCategory.UserDefined;
            if (Instance.GradientPatterns.Contains(name))
                return PatPatternCategory.Gradient;
            if (Instance.PredefinedPatterns.Contains(name))
                return PatPatternCategory.Predefined;
            if (Instance.CustomPatterns.Contains(name))
                return PatPatternCategory.Custom;
            return PatPatternCategory.Unknown;
        }
    }

    // A value with its expression text, as the host's expression fields edit it.
    public partial class Expression
    {
        public Expression(string text, object value) { Text = text; Value = value; }
        public string Text { get; }
        public object Value { get; }
    }

    public enum UnitType { Unitless, Distance, Angle, Area, Volume }

    // The host's text box data context that shows and parses expressions.
    public partial class ExpressionTextBox
    {
        public Expression Expression { get; set; }
        public bool TextChanged { get; set; }

        public string ConvertToString(Expression expression) => expression == null ? "" : expression.Text;

        public static Expression ConvertFromString(string text, UnitType unitType)
        {
            double value;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value) ? new Expression(text, value) : new Expression(text, null);
        }
    }

    // Converts between a colour and the named colour item of a colour list.
    public partial class ColorToNamedValueConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            foreach (object item in Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Collections.Colors)
            {
                INamedValue named = item as INamedValue;
                if (named != null && object.Equals(named.Value, value))
                    return named;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            INamedValue named = value as INamedValue;
            return named != null ? named.Value : value;
        }
    }

    // The 2D view (section and detail view style) commands of the drawing-views panel.
    public partial class Views2DCommands
    {
        public bool IsEnabledDepth { get; set; } = true;
        public bool VetoSectionViewStyle { get; set; }
        public bool VetoDetailViewStyle { get; set; }
        public int VetoWarnings { get; private set; }
        public object StyleObject { get; set; }

        public bool isVetoSetCurrentSectionViewStyle() => VetoSectionViewStyle;
        public bool isVetoSetCurrentDetailViewStyle() => VetoDetailViewStyle;
        public void showVetoWarning() { VetoWarnings++; }

        public object ConvertDoubleToStr(object value, Type targetType, object parameter, CultureInfo culture) =>
            value is double ? ((double)value).ToString(culture) : value;

        public object ConvertStrToDouble(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double result;
            return value is string && double.TryParse((string)value, NumberStyles.Float, culture, out result) ? (object)result : System.Windows.Data.Binding.DoNothing;
        }
    }

    // One property shared by the selected objects.
    public partial class CommonProperty
    {
        public CommonProperty(object value) { Value = value; }
        public object Value { get; set; }
        public object GetValue() => Value;
    }
}
