// The start, option --3d: the 3D host's part for the plug-in ManagedBootstrap and no more. It sets the
// folder of managed UI assemblies in the host's path configuration, loads the module and calls its entry
// points (ModuleGlobals, internal to the module, reached by reflection as the host's native side would
// reach them) in the order the host does: class descriptor, plug-in instance and start, the start-up
// notification (which loads and registers the CUI entries), the action tables. Then it lists the action
// items and runs the named ones, printing their enabled, checked and visible state.
using System;
using System.IO;
using System.Reflection;
using MaxSDK;

namespace HostApp
{
    static class Bootstrap3D
    {
        static Type globals_;

        // args: --3d FOLDER [ACTION ...]; ACTION is the full type name of an action class.
        public static int Run(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("Usage: HostApp.exe --3d FOLDER [ACTION ...]");
                return 2;
            }
            HostPaths.ManagedAssembliesDirectory = Path.GetFullPath(args[1]);
            Console.WriteLine("Managed assemblies folder: " + HostPaths.ManagedAssembliesDirectory);
            string buildDir = Path.GetDirectoryName(Path.GetDirectoryName(typeof(Bootstrap3D).Assembly.Location));
            Assembly module = Assembly.LoadFrom(Path.Combine(buildDir, "ManagedBootstrap", "ManagedBootstrap.dll"));
            Console.WriteLine("Loaded " + module.GetName().Name);
            globals_ = module.GetType("ModuleGlobals", true);

            IntPtr desc = (IntPtr)Call("GetClassDesc");
            Console.WriteLine("IsPublicClass: " + Call("IsPublicClass", desc));
            Console.WriteLine("GetSuperClassId: " + Call("GetSuperClassId", desc));
            IntPtr plugin = (IntPtr)Call("CreatePluginInstance", desc, 0);
            Console.WriteLine("PluginStart: " + Call("PluginStart", plugin));
            Call("StartupNotifyCallback", desc, IntPtr.Zero);
            Console.WriteLine("Start-up notification sent");
            IntPtr table = (IntPtr)Call("GetActionTable", desc, 0);
            Console.WriteLine("GetActionTable(0): " + (table == IntPtr.Zero ? "none" : table.ToString()));

            int count = (int)Call("GetActionItemCount", desc);
            Console.WriteLine(count + " CUI entries:");
            for (int i = 0; i < count; i++)
            {
                IntPtr item = (IntPtr)Call("GetActionItem", desc, i);
                Console.WriteLine("  " + Call("GetActionItemName", item) + " (id " + Call("GetActionItemId", item) + ")");
            }
            for (int a = 2; a < args.Length; a++)
                RunAction(desc, count, args[a]);

            Call("PluginStop", plugin);
            Call("ReleaseCuiFrameFactory");
            return 0;
        }

        static void RunAction(IntPtr desc, int count, string name)
        {
            for (int i = 0; i < count; i++)
            {
                IntPtr item = (IntPtr)Call("GetActionItem", desc, i);
                if ((string)Call("GetActionItemName", item) != name)
                    continue;
                try
                {
                    Call("ExecuteActionItem", item);
                }
                catch (TargetInvocationException e)
                {
                    Console.WriteLine(name + " failed: " + e.InnerException.GetType().FullName + ": " + e.InnerException.Message);
                }
                Console.WriteLine(name + ": enabled " + ((int)Call("IsActionItemEnabled", item) != 0)
                    + ", checked " + ((int)Call("IsActionItemChecked", item) != 0)
                    + ", visible " + ((int)Call("IsActionItemVisible", item) != 0));
                return;
            }
            Console.WriteLine("No CUI entry \"" + name + "\".");
        }

        // Calls an entry point of the module; pointers go in and come out as IntPtr (Mono's reflection
        // takes an IntPtr for a pointer parameter, the .NET Framework's a boxed Pointer).
        static unsafe object Call(string name, params object[] args)
        {
            MethodInfo method = globals_.GetMethod(name, BindingFlags.Static | BindingFlags.NonPublic);
            ParameterInfo[] parameters = method.GetParameters();
            object[] values = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
                values[i] = parameters[i].ParameterType.IsPointer && Type.GetType("Mono.Runtime") == null ? Pointer.Box(((IntPtr)args[i]).ToPointer(), parameters[i].ParameterType) : args[i];
            object result = method.Invoke(null, values);
            if (result is Pointer)
                return new IntPtr(Pointer.Unbox(result));
            return result;
        }
    }
}
