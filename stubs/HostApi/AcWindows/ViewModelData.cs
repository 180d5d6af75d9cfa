// Stand-in for the CAD host's command-line data (Autodesk.AutoCAD.Windows.Data): the completion lists
// that the command-line input search of 002 (AcWindows) reads, the named values of the drawing's
// collections and the hatch pattern names. Plain: auto-complete matches the typed text against the
// host's commands and system variables; the corrections give back what a test set for the typed text;
// the host's usage order and typo data are not re-created.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.DatabaseServices;

namespace Autodesk.AutoCAD.Windows.Data
{
    public enum CommandLineItemType
    {
        Command,
        SystemVariable,
        SubCommand,
        Alias,
    }

    // One entry of a completion list: the name as typed, what it is, the command it stands for and
    // the handle of its icon bitmap.
    public partial class CommandLineItem
    {
        public CommandLineItem(string value, CommandLineItemType itemType, string underlyingCommand)
        {
            Value = value;
            ItemType = itemType;
            UnderlyingCommand = underlyingCommand;
        }

        public string Value { get; }
        public CommandLineItemType ItemType { get; }
        public string UnderlyingCommand { get; }
        public IntPtr Image { get; set; }
    }

    public enum CommandCompletionType
    {
        AutoComplete,
    }

    public enum AutoCorrectType
    {
        Commands,
        InternalCommands,
    }

    // The host's auto-complete list for the typed text: of its commands and system variables, those whose
    // names start with the text, then those that hold it further on, each in name order.
    public partial class AutoCompleteList : IDisposable
    {
        // The host's commands: its own that the plug-ins name (LINE, and those the input search's hints
        // send), and the plug-ins' commands, which HostApp adds as it loads them.
        public static readonly List<CommandLineItem> Commands = new[] { "LINE", "-INSERT", "-DIMSTYLE", "HATCH", "GRADIENT", "-LAYER", "VSCURRENT" }
            .Select(name => new CommandLineItem(name, CommandLineItemType.Command, null)).ToList();

        readonly CommandLineItem[] items_;

        public AutoCompleteList(string input, CommandCompletionType type)
        {
            var sysvars = ApplicationServices.Application.SystemVariables.Keys.Select(name => new CommandLineItem(name, CommandLineItemType.SystemVariable, null));
            items_ = input == null ? new CommandLineItem[0] : Commands.Concat(sysvars)
                .Where(item => item.Value.IndexOf(input, StringComparison.OrdinalIgnoreCase) >= 0)
                .OrderBy(item => !item.Value.StartsWith(input, StringComparison.OrdinalIgnoreCase))
                .ThenBy(item => item.Value, StringComparer.OrdinalIgnoreCase).ToArray();
        }

        public int Length => items_.Length;
        public CommandLineItem this[int index] => items_[index];

        public void Dispose()
        {
        }
    }

    // The host's corrections of a mistyped text: the entries set in Results for that text and kind,
    // and whether the first is a clear winner.
    public partial class AutoCorrectList : IDisposable
    {
        public static readonly Dictionary<string, CommandLineItem[]> Results = new Dictionary<string, CommandLineItem[]>(StringComparer.OrdinalIgnoreCase);
        public static readonly Dictionary<string, CommandLineItem[]> InternalCommandResults = new Dictionary<string, CommandLineItem[]>(StringComparer.OrdinalIgnoreCase);
        public static readonly HashSet<string> ClearWinners = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        readonly CommandLineItem[] items_;

        public AutoCorrectList(string input, AutoCorrectType type)
        {
            CommandLineItem[] items;
            var results = type == AutoCorrectType.InternalCommands ? InternalCommandResults : Results;
            items_ = input != null && results.TryGetValue(input, out items) ? items : new CommandLineItem[0];
            HasClearWinner = input != null && type == AutoCorrectType.Commands && ClearWinners.Contains(input);
        }

        public int Length => items_.Length;
        public CommandLineItem this[int index] => items_[index];
        public bool HasClearWinner { get; }

        public void Dispose()
        {
        }
    }

    // A line of the command-line history.
    public partial class CommandHistory
    {
        public string Text { get; set; }
    }

    // An entry of a named collection: its name and the object behind it.
    public partial interface INamedValue
    {
        string Name { get; }
        object Value { get; }
    }

    public partial interface IDataItem
    {
        IDataItemTransaction StartTransaction(OpenMode mode);
    }

    // A data item opens its object in the drawing while the transaction lasts.
    // A data item is also the named value of the named collections: the record's name, and itself.
    public partial class DataItem : INamedValue
    {
        public IDataItemTransaction StartTransaction(OpenMode mode) => new DataItemTransaction(ObjectId, mode);

        string INamedValue.Name => (Object as SymbolTableRecord)?.Name;

        object INamedValue.Value => this;
    }

    sealed class DataItemTransaction : IDataItemTransaction
    {
        readonly Transaction transaction_;

        internal DataItemTransaction(ObjectId id, OpenMode mode)
        {
            transaction_ = id.Database.TransactionManager.StartTransaction();
            Item = transaction_.GetObject(id, mode);
        }

        public DBObject Item { get; }

        public void Dispose()
        {
            transaction_.Dispose();
        }
    }

    // The drawing object of a data item, open while the transaction lasts.
    public partial interface IDataItemTransaction : IDisposable
    {
        DBObject Item { get; }
    }

    // The hatch pattern names the host knows, and among them the gradient names in their order.
    public partial class HatchPatterns
    {
        static readonly HatchPatterns instance_ = new HatchPatterns();

        public static HatchPatterns Instance => instance_;

        public List<string> AllPatterns { get; } = new List<string>();
        public List<string> GradientPatterns { get; } = new List<string>();
    }
}
