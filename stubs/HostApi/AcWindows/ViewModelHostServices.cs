// Stand-in for the CAD host's services as the command-line search, InfoCenter connector, Exchange
// commands and hardware dialogs of 002 (AcWindows) use them: product registry keys, names and folders
// (Autodesk.AutoCAD.DatabaseServices.HostApplicationServices), the host version, string prompts,
// colours that may be none, the drawing's external-reference graph, and help and visual-style helpers
// (Autodesk.AutoCAD.Internal.Utils). Plain: every value is the one a test set; calls are recorded.
using System;
using System.Collections.Generic;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public enum FindFileHint
    {
        Default = 0,
    }

    public partial class HostApplicationServices
    {
        public string RegistryProductRootKey { get; set; } = "";
        public string MachineRegistryProductRootKey { get; set; } = "";
        public string UserRegistryProductRootKey { get; set; } = "";
        public string Product { get; set; } = "";
        public string Program { get; set; } = "";
        public string CompanyName { get; set; } = "";
        public string LocalRootFolder { get; set; } = "";

        // The full path of a file the host's search path holds: the name itself when it exists.
        public string FindFile(string fileName, Database database, FindFileHint hint) => System.IO.File.Exists(fileName) ? fileName : "";
    }

    // The drawing and the drawings it references, as nodes.
    public partial class XrefGraph
    {
        public List<XrefGraphNode> Nodes { get; } = new List<XrefGraphNode>();

        public int NumNodes => Nodes.Count;

        public XrefGraphNode GetXrefNode(int index) => Nodes[index];
    }

    public partial class XrefGraphNode
    {
        public string Name { get; set; }
        public Database Database { get; set; }
    }

    public partial class Database
    {
        public XrefGraph XrefGraph { get; set; }

        public XrefGraph GetHostDwgXrefGraph(bool includeGhosts) => XrefGraph;
    }
}

namespace Autodesk.AutoCAD.Colors
{
    public sealed partial class Color
    {
        public bool IsNone => ColorMethod == ColorMethod.None;
    }
}

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static Version Version { get; set; } = new Version(1, 0);
    }
}

namespace Autodesk.AutoCAD.EditorInput
{
    public partial class PromptResult
    {
        internal PromptResult(PromptStatus status, string stringResult)
        {
            Status = status;
            StringResult = stringResult;
        }

        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public partial class Editor
    {
        // The strings the user types at the next string prompts; none left means the prompt is cancelled.
        public Queue<string> TypedStrings { get; } = new Queue<string>();

        public PromptResult GetString(string message)
        {
            if (TypedStrings.Count == 0)
                return new PromptResult(PromptStatus.Cancel, "");
            return new PromptResult(PromptStatus.OK, TypedStrings.Dequeue());
        }
    }
}

namespace Autodesk.AutoCAD.Internal
{
    public partial class Utils
    {
        internal static readonly List<string> HelpCommands = new List<string>();
        internal static readonly HashSet<Autodesk.AutoCAD.DatabaseServices.ObjectId> DefaultVisualStyles = new HashSet<Autodesk.AutoCAD.DatabaseServices.ObjectId>();
        internal static readonly Dictionary<string, string> VisualStyleGlobalNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public static void DoHelpForCommand(string command) { HelpCommands.Add(command); }

        public static bool IsVisualStyleDefault(Autodesk.AutoCAD.DatabaseServices.ObjectId id) => DefaultVisualStyles.Contains(id);

        public static string GetPredefinedVisualStyleGlobalName(string name)
        {
            string globalName;
            return VisualStyleGlobalNames.TryGetValue(name, out globalName) ? globalName : name;
        }
    }
}
