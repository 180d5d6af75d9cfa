// Stand-in for the CAD host's application services (Autodesk.AutoCAD.ApplicationServices): the
// application, its documents and system variables, as plain objects that keep what is set on them.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    public static partial class Application
    {
        static readonly DocumentCollection documentManager_ = new DocumentCollection();
        internal static readonly Dictionary<string, object> SystemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
        {
            // The values a session starts with, for the variables the plug-ins read.
            { "TILEMODE", (short)1 }, { "CVPORT", (short)2 }, { "REGENMODE", (short)1 }, { "LWUNITS", (short)1 },
            { "NOMUTT", (short)0 }, { "CLEANSCREENSTATE", (short)0 }, { "LAYERMANAGERSTATE", (short)0 },
            { "LAYERFILTERALERT", (short)2 }, { "LAYEREVAL", (short)0 }, { "LAYEREVALCTL", (short)1 },
            { "LAYERNOTIFY", (short)0 }, { "SHOWLAYERUSAGE", (short)0 }, { "LAYLOCKFADECTL", (short)50 },
            { "*SDI", (short)0 }, { "FILETABSTATE", (short)0 },
        };

        public static DocumentCollection DocumentManager => documentManager_;

        public static object GetSystemVariable(string name)
        {
            object value;
            // An unknown name gives null in this stub, unlike the host, which throws for a
            // variable it does not know.
            return SystemVariables.TryGetValue(name, out value) ? value : null;
        }

        public static void SetSystemVariable(string name, object value)
        {
            object old;
            // A variable keeps its type, as the host converts the value given to it.
            if (SystemVariables.TryGetValue(name, out old) && old is IConvertible && value is IConvertible && old.GetType() != value.GetType())
                value = Convert.ChangeType(value, old.GetType());
            bool changed = old == null || !Equals(old, value);
            SystemVariables[name] = value;
            OnSystemVariableSet(name, changed);
        }

        static partial void OnSystemVariableSet(string name, bool changed);
    }

    public partial class DocumentCollection : IEnumerable
    {
        readonly List<Document> documents_ = new List<Document>();

        public Document MdiActiveDocument { get; set; }
        public int Count => documents_.Count;

        public Document Add(string templateFileName)
        {
            // The template name is ignored in this stub, whereas the host builds the new drawing
            // from that template.
            var doc = new Document(new Database(), "Drawing" + (documents_.Count + 1) + ".dwg");
            documents_.Add(doc);
            MdiActiveDocument = doc;
            OnDocumentAdded(doc);
            return doc;
        }

        public IEnumerator GetEnumerator() => documents_.GetEnumerator();

        partial void OnDocumentAdded(Document doc);
    }

    public partial class Document
    {
        internal readonly Queue<string> PendingInput = new Queue<string>();

        internal Document(Database database, string name)
        {
            Database = database;
            Name = name;
            Editor = new Editor(this);
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public string Name { get; }

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            // The text is only queued and the flags are ignored in this stub, whereas the host
            // sends it to its command line to run.
            PendingInput.Enqueue(command);
        }
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    using Autodesk.AutoCAD.ApplicationServices;

    public partial class Editor
    {
        internal Editor(Document document) { Document = document; }

        public Document Document { get; }

        public void WriteMessage(string message, params object[] parameter)
        {
            // Messages go to the console in this stub rather than to the host's command line.
            Console.Write(parameter.Length == 0 ? message : string.Format(message, parameter));
        }
    }
}
