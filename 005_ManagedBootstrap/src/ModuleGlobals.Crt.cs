using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using CrtImplementationDetails;

// The C++/CLI run-time's start-up state of the module, in its plainest form: the flags and lists the
// start-up code of ModuleGlobals reads and writes. The native part they stood for is not in this build,
// so there is no native start-up to run and no exit list to walk.
internal partial class ModuleGlobals
    {
    [FixedAddressValueType]
    internal static int AppDomainCount;
    [FixedAddressValueType]
    internal static ulong ExitListSize;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* OnExitBegin;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* OnExitEnd;
    [FixedAddressValueType]
    internal static bool NativeInitialized;
    [FixedAddressValueType]
    internal static bool NativeStartedHere;
    [FixedAddressValueType]
    internal static bool PerProcessInitialized;
    internal static __enative_startup_state __native_startup_state;
    internal static uint __native_dllmain_reason = UInt32.MaxValue;
    internal static uint __native_vcclrit_reason = UInt32.MaxValue;

    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasNative()
    {
        return false;
    }
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasPerProcess()
    {
        return false;
    }
    internal static unsafe void InitializeCore(LanguageSupport* i)
    {
    }
    internal static void InitializeDefaultAppDomain()
    {
    }
    internal static void UninitializeProcess()
    {
    }
    internal static void _app_exit_callback()
    {
    }
    internal static void _exit_callback()
    {
    }
    internal static object GetLockObject()
    {
        object handle = GetLockObjectHandle();
        if (handle != null)
            return ((GCHandle)handle).Target;
        return null;
    }
    internal static unsafe void SetLockObject(object o)
    {
        LockObject = GCHandle.ToIntPtr(GCHandle.Alloc(o)).ToPointer();
    }
    internal static unsafe void ReleaseLockObject()
    {
        object handle = GetLockObjectHandle();
        if (handle != null)
        {
            ((GCHandle)handle).Free();
            LockObject = null;
        }
    }
}
