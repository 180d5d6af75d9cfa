// Stand-in for the CAD host's application services (Autodesk.AutoCAD.ApplicationServices and .Core), the
// part the Layer Properties Manager uses beyond the core: application and document events, document locks,
// modal dialogs, configuration sections that store values, and the UI bindings of system variables,
// layers and layer filters. Plain objects that keep what is set on them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        static readonly UserConfigurationManager userConfigurationManager_ = new UserConfigurationManager();
        static readonly UIBindings uiBindings_ = new UIBindings();
        static readonly Publishing.Publisher publisher_ = new Publishing.Publisher();
        static readonly Autodesk.AutoCAD.Windows.Window mainWindow_ = new Autodesk.AutoCAD.Windows.Window();

        public static event SystemVariableChangedEventHandler SystemVariableChanged;
        public static event EventHandler QuitWillStart;
        public static event EventHandler Idle;

        public static UserConfigurationManager UserConfigurationManager => userConfigurationManager_;
        public static UIBindings UIBindings => uiBindings_;
        public static Publishing.Publisher Publisher => publisher_;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => mainWindow_;

        static partial void OnSystemVariableSet(string name, bool changed)
        {
            SystemVariableChanged?.Invoke(null, new SystemVariableChangedEventArgs(name, changed));
            uiBindings_.SystemVariables.Changed(name);
        }

        /// <summary>
        /// No owner is passed, so the form is parented to whatever window is active. The host
        /// instead makes its main window the dialog's owner.
        /// </summary>
        public static DialogResult ShowModalDialog(Form formToShow) => formToShow.ShowDialog();

        /// <summary>
        /// The owner handle is ignored here and the form is shown with no owner.
        /// </summary>
        public static DialogResult ShowModalDialog(IntPtr owner, Form formToShow) => formToShow.ShowDialog();

        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow) => formToShow.ShowDialog(owner);

        /// <summary>
        /// The persist flag is ignored. The host uses it to save and restore the dialog's size and
        /// position between showings, and this stub does neither.
        /// </summary>
        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persist) => formToShow.ShowDialog(owner);

        /// <summary>
        /// This does nothing here, whereas the host repaints its screen.
        /// </summary>
        public static void UpdateScreen()
        {
        }

        internal static void RaiseIdle() { Idle?.Invoke(null, EventArgs.Empty); }

        internal static void RaiseQuitWillStart() { QuitWillStart?.Invoke(null, EventArgs.Empty); }
    }

    public delegate void SystemVariableChangedEventHandler(object sender, SystemVariableChangedEventArgs e);

    public partial class SystemVariableChangedEventArgs : EventArgs
    {
        public SystemVariableChangedEventArgs(string name, bool changed)
        {
            Name = name;
            Changed = changed;
        }

        public string Name { get; }
        public bool Changed { get; }
    }

    public partial class DocumentCollection
    {
        public event DocumentCollectionEventHandler DocumentActivated;
        public event DocumentCollectionEventHandler DocumentCreated;
        public event DocumentCollectionEventHandler DocumentToBeDestroyed;

        public Document GetDocument(Database db)
        {
            foreach (Document doc in documents_)
                if (doc.Database == db)
                    return doc;
            return null;
        }

        public void Activate(Document doc)
        {
            MdiActiveDocument = doc;
            DocumentActivated?.Invoke(this, new DocumentCollectionEventArgs(doc));
        }

        partial void OnDocumentAdded(Document doc)
        {
            DocumentCreated?.Invoke(this, new DocumentCollectionEventArgs(doc));
        }

        public void Close(Document doc)
        {
            DocumentToBeDestroyed?.Invoke(this, new DocumentCollectionEventArgs(doc));
            doc.Database.RaiseDatabaseToBeDestroyed();
            documents_.Remove(doc);
            if (MdiActiveDocument == doc)
                MdiActiveDocument = documents_.Count > 0 ? documents_[0] : null;
        }
    }

    public delegate void DocumentCollectionEventHandler(object sender, DocumentCollectionEventArgs e);

    public partial class DocumentCollectionEventArgs : EventArgs
    {
        public DocumentCollectionEventArgs(Document document) { Document = document; }
        public Document Document { get; }
    }

    public partial class Document
    {
        public event CommandEventHandler CommandWillStart;
        public event CommandEventHandler CommandEnded;
        public event CommandEventHandler CommandCancelled;
        public event CommandEventHandler CommandFailed;

        public TransactionManager TransactionManager => Database.TransactionManager;

        public int LockCount { get; internal set; }

        /// <summary>
        /// The lock only raises the document's LockCount, and disposing it lowers the count once.
        /// Nothing is actually locked. Changing a drawing without a lock therefore raises no lock
        /// violation in this stub, unlike the host.
        /// </summary>
        public DocumentLock LockDocument() => new DocumentLock(this);

        // The host raises these around each command it runs.
        internal void RaiseCommandWillStart(string globalName) { CommandWillStart?.Invoke(this, new CommandEventArgs(globalName)); }
        internal void RaiseCommandEnded(string globalName) { CommandEnded?.Invoke(this, new CommandEventArgs(globalName)); }
        internal void RaiseCommandCancelled(string globalName) { CommandCancelled?.Invoke(this, new CommandEventArgs(globalName)); }
        internal void RaiseCommandFailed(string globalName) { CommandFailed?.Invoke(this, new CommandEventArgs(globalName)); }
    }

    public sealed partial class DocumentLock : IDisposable
    {
        readonly Document document_;
        bool disposed_;

        internal DocumentLock(Document document)
        {
            document_ = document;
            document_.LockCount++;
        }

        public void Dispose()
        {
            if (!disposed_)
                document_.LockCount--;
            disposed_ = true;
        }
    }

    public delegate void CommandEventHandler(object sender, CommandEventArgs e);

    public partial class CommandEventArgs : EventArgs
    {
        public CommandEventArgs(string globalCommandName) { GlobalCommandName = globalCommandName; }
        public string GlobalCommandName { get; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed partial class ConfigurationSectionNameAttribute : Attribute
    {
        public ConfigurationSectionNameAttribute(string name) { Name = name; }
        public string Name { get; }
    }

    public partial interface IConfigurationSection : IDisposable
    {
        string Name { get; }
        bool Contains(string propertyName);
        bool ContainsSubsection(string name);
        IConfigurationSection OpenSubsection(string name);
        IConfigurationSection CreateSubsection(string name);
        void DeleteSubsection(string name);
        object ReadProperty(string propertyName, object defaultValue);
        void WriteProperty(string propertyName, object value);
        void DeleteProperty(string propertyName);
    }

    // One section of the user's settings: named values and subsections, kept in memory.
    public partial class ConfigurationSection : IConfigurationSection
    {
        readonly Dictionary<string, object> properties_ = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        readonly Dictionary<string, ConfigurationSection> subsections_ = new Dictionary<string, ConfigurationSection>(StringComparer.OrdinalIgnoreCase);

        public ConfigurationSection(string name) { Name = name; }

        public string Name { get; }

        public bool Contains(string propertyName) => properties_.ContainsKey(propertyName);

        public bool ContainsSubsection(string name) => subsections_.ContainsKey(name);

        public IConfigurationSection OpenSubsection(string name)
        {
            ConfigurationSection section;
            return subsections_.TryGetValue(name, out section) ? section : null;
        }

        // Opens the subsection, making it first when there is none.
        public IConfigurationSection CreateSubsection(string name)
        {
            ConfigurationSection section;
            if (!subsections_.TryGetValue(name, out section))
                subsections_[name] = section = new ConfigurationSection(name);
            return section;
        }

        public void DeleteSubsection(string name) { subsections_.Remove(name); }

        public object ReadProperty(string propertyName, object defaultValue)
        {
            object value;
            return properties_.TryGetValue(propertyName, out value) ? value : defaultValue;
        }

        public void WriteProperty(string propertyName, object value) { properties_[propertyName] = value; }

        public void DeleteProperty(string propertyName) { properties_.Remove(propertyName); }

        public void Dispose()
        {
        }
    }

    public partial class UserConfigurationManager
    {
        readonly ConfigurationSection profile_ = new ConfigurationSection("Profile");

        internal UserConfigurationManager()
        {
            profile_.CreateSubsection("Dialogs");
        }

        public IConfigurationSection OpenCurrentProfile() => profile_;

        // The section of a dialog, named by its ConfigurationSectionNameAttribute or else by its type name.
        public IConfigurationSection OpenDialogSection(object dialog)
        {
            Type type = dialog as Type ?? dialog.GetType();
            var attributes = (ConfigurationSectionNameAttribute[])type.GetCustomAttributes(typeof(ConfigurationSectionNameAttribute), true);
            string name = attributes.Length > 0 ? attributes[0].Name : type.FullName;
            return profile_.CreateSubsection("Dialogs").CreateSubsection(name);
        }

        public IConfigurationSection OpenGlobalSection() => profile_.CreateSubsection("Global");
    }

    public partial class UIBindings
    {
        internal UIBindings() { }

        public SystemVariables SystemVariables { get; } = new SystemVariables();
        public UIBindingsCollections Collections { get; } = new UIBindingsCollections();
    }

    // The system variables as bindable items, each raising PropertyChanged("Value") when it is set.
    public partial class SystemVariables
    {
        readonly Dictionary<string, SystemVariable> variables_ = new Dictionary<string, SystemVariable>(StringComparer.OrdinalIgnoreCase);

        public SystemVariable this[string name]
        {
            get
            {
                SystemVariable variable;
                if (!variables_.TryGetValue(name, out variable))
                    variables_[name] = variable = new SystemVariable(name);
                return variable;
            }
        }

        internal void Changed(string name)
        {
            SystemVariable variable;
            if (variables_.TryGetValue(name, out variable))
                variable.RaiseChanged();
        }
    }

}

// The host keeps a system variable's bindable item with its data bindings.
namespace Autodesk.AutoCAD.Windows.Data
{
    using Autodesk.AutoCAD.ApplicationServices;

    public partial class SystemVariable : INotifyPropertyChanged
    {
        internal SystemVariable(string name) { Name = name; }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name { get; }

        public object Value
        {
            get { return Application.GetSystemVariable(Name); }
            set { Application.SetSystemVariable(Name, value); }
        }

        internal void RaiseChanged() { PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Value")); }
    }
}

namespace Autodesk.AutoCAD.ApplicationServices
{

    public partial class UIBindingsCollections
    {
        internal UIBindingsCollections() { }

        public DataItemCollection Layers { get; } = new DataItemCollection();
        public DataItemCollection LayerFilters { get; } = new DataItemCollection();
        public DataItemCollection Linetypes { get; } = new DataItemCollection();
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    using System.Windows.Forms;
    using Autodesk.AutoCAD.DatabaseServices;
    using AppServices = Autodesk.AutoCAD.ApplicationServices;

    // The core application: the same application, seen through its core members.
    public static partial class Application
    {
        public static event AppServices.SystemVariableChangedEventHandler SystemVariableChanged
        {
            add { AppServices.Application.SystemVariableChanged += value; }
            remove { AppServices.Application.SystemVariableChanged -= value; }
        }

        public static event EventHandler QuitWillStart
        {
            add { AppServices.Application.QuitWillStart += value; }
            remove { AppServices.Application.QuitWillStart -= value; }
        }

        public static event EventHandler Idle
        {
            add { AppServices.Application.Idle += value; }
            remove { AppServices.Application.Idle -= value; }
        }

        public static AppServices.DocumentCollection DocumentManager => AppServices.Application.DocumentManager;
        public static AppServices.UserConfigurationManager UserConfigurationManager => AppServices.Application.UserConfigurationManager;
        public static Autodesk.AutoCAD.Windows.Window MainWindow => AppServices.Application.MainWindow;

        public static object GetSystemVariable(string name) => AppServices.Application.GetSystemVariable(name);

        public static void SetSystemVariable(string name, object value) { AppServices.Application.SetSystemVariable(name, value); }

        public static DialogResult ShowModalDialog(Form formToShow) => AppServices.Application.ShowModalDialog(formToShow);

        public static DialogResult ShowModalDialog(IWin32Window owner, Form formToShow, bool persist) => AppServices.Application.ShowModalDialog(owner, formToShow, persist);

        public static void UpdateScreen() { AppServices.Application.UpdateScreen(); }
    }
}
