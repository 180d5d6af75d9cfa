using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using MaxSDK;
using Xunit;

namespace Tests.ManagedBootstrap
{
    // The module's entry points (ModuleGlobals, internal) are reached by reflection, as the start does;
    // the plug-in assembly is SamplePlugin, built from tests/ManagedBootstrap/SamplePlugin.
    public class ManagedBootstrapTests : IDisposable
    {
        static readonly Assembly module_ = Assembly.Load("ManagedBootstrap");
        static readonly Type globals_ = module_.GetType("ModuleGlobals", true);
        readonly string folder_;
        readonly IntPtr desc_;

        public ManagedBootstrapTests()
        {
            // A plug-in folder: the sample plug-in and a .dll that is not a .NET assembly.
            folder_ = Path.Combine(Path.GetTempPath(), "mbtest-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder_);
            string built = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "SamplePlugin", "SamplePlugin.dll");
            File.Copy(built, Path.Combine(folder_, "SamplePlugin.dll"));
            File.WriteAllBytes(Path.Combine(folder_, "native.dll"), new byte[] { 0x4D, 0x5A, 0x90, 0, 3, 0, 0, 0 });
            HostPaths.ManagedAssembliesDirectory = folder_;
            // A class descriptor of the plug-in with no action items yet, as the native side makes one.
            desc_ = Marshal.AllocHGlobal(8);
            Marshal.WriteInt64(desc_, 0L);
        }

        public void Dispose()
        {
            Directory.Delete(folder_, true);
        }

        static unsafe object Call(string name, params object[] args)
        {
            MethodInfo method = globals_.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = parameters[i].ParameterType.IsPointer && Type.GetType("Mono.Runtime") == null ? Pointer.Box(((IntPtr)args[i]).ToPointer(), parameters[i].ParameterType) : args[i];
            try
            {
                object result = method.Invoke(null, values);
                return result is Pointer ? new IntPtr(Pointer.Unbox(result)) : result;
            }
            catch (TargetInvocationException e)
            {
                throw e.InnerException;
            }
        }

        string[] ItemNames()
        {
            int count = (int)Call("GetActionItemCount", desc_);
            string[] names = new string[count];
            for (int i = 0; i < count; i++)
                names[i] = (string)Call("GetActionItemName", (IntPtr)Call("GetActionItem", desc_, i));
            return names;
        }

        IntPtr Item(string name)
        {
            int count = (int)Call("GetActionItemCount", desc_);
            for (int i = 0; i < count; i++)
            {
                IntPtr item = (IntPtr)Call("GetActionItem", desc_, i);
                if ((string)Call("GetActionItemName", item) == name)
                    return item;
            }
            throw new InvalidOperationException(name + " not registered");
        }

        // the loader finds the action and the dockable content and skips the file that is not an assembly.
        [Fact]
        public void LoadingTheFolderRegistersOneEntryPerCuiClass()
        {
            Call("LoadCuiEntries", desc_);
            string[] names = ItemNames();
            Array.Sort(names);
            Assert.Equal(new[] { "SamplePlugin.CountAction", "SamplePlugin.NotesPanel" }, names);
        }

        // A folder that does not exist gives no entries.
        [Fact]
        public void AMissingFolderGivesNoEntries()
        {
            HostPaths.ManagedAssembliesDirectory = Path.Combine(folder_, "missing");
            Call("LoadCuiEntries", desc_);
            Assert.Empty(ItemNames());
        }

        // running the action through its item runs the plug-in's Execute; its enabled, checked and
        // visible state is read from the action (enabled, checked, visible, as 1 or 0).
        [Fact]
        public void RunningAnActionItemRunsTheActionAndItsStateFollows()
        {
            Call("LoadCuiEntries", desc_);
            IntPtr item = Item("SamplePlugin.CountAction");
            string State() => "" + Call("IsActionItemEnabled", item) + Call("IsActionItemChecked", item) + Call("IsActionItemVisible", item);
            Assert.Equal("101", State());
            Assert.Equal(1, Call("ExecuteActionItem", item));
            Assert.Equal("111", State());
            Call("ExecuteActionItem", item);
            Assert.Equal("001", State());
            Call("ExecuteActionItem", item);
            Assert.Equal("010", State());
        }

        // What the start-up run reports through Debug.Assert (the Debug build's catch in HandleStartup).
        class FailListener : TraceListener
        {
            public string Failed = "";
            public override void Fail(string message) => Failed += message;
            public override void Write(string message) { }
            public override void WriteLine(string message) { }
        }

        // the answers to the host, and the start-up notification loading the entries once and running
        // each one's start-up part: the panel's makes its frame, which needs the host's native allocator
        // (absent here), so its failure is reported and the run goes on.
        [Fact]
        public void EntryPointsAnswerTheHostAndLoadTheEntriesOnce()
        {
            Assert.Equal(1, Call("IsPublicClass", desc_));
            Assert.Equal(4320u, Call("GetSuperClassId", desc_));
            IntPtr plugin = (IntPtr)Call("CreatePluginInstance", desc_, 0);
            Assert.NotEqual(IntPtr.Zero, plugin);
            Assert.Equal(plugin, Call("CreatePluginInstance", desc_, 0));
            Assert.Equal(0u, Call("PluginStart", plugin));
            Assert.Equal(IntPtr.Zero, Call("GetActionTable", desc_, 0));
            var listener = new FailListener();
            Trace.Listeners.Add(listener);
            try
            {
                Call("StartupNotifyCallback", desc_, IntPtr.Zero);
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            Assert.Contains("ManagedCUIContentEntry.ExecuteAtStartup", listener.Failed);
            Assert.Equal(2, ItemNames().Length);
            Call("EnsureCuiEntriesLoaded", desc_);
            Assert.Equal(2, ItemNames().Length);
        }

        // the short hash is the first two bytes of the SHA-1 of the UTF-8 text, little-endian; it is an item's id.
        [Fact]
        public void ComputeHashShortTakesTheLowTwoBytesOfTheSha1()
        {
            Assert.Equal((ushort)39337, Call("ComputeHashShort", "abc"));
            byte[] sha = SHA1.Create().ComputeHash(Encoding.UTF8.GetBytes("Über"));
            Assert.Equal((ushort)(sha[0] | sha[1] << 8), Call("ComputeHashShort", "Über"));
            Call("LoadCuiEntries", desc_);
            Assert.Equal((int)(ushort)Call("ComputeHashShort", "SamplePlugin.CountAction"), Call("GetActionItemId", Item("SamplePlugin.CountAction")));
        }
    }
}
