/*
 * Holds the process-wide state and helpers that a mixed managed and native plugin module uses to
 * start up and shut down, together with the native entry points it calls. Static fields pinned
 * with FixedAddressValueType record startup progress, an init-depth counter with its lock object,
 * and exit-callback lists whose bounds are stored encoded. InitializeChecked counts the app domain
 * and runs InitializeCore. On failure it undoes that count through CleanupAfterFailure, then
 * raises a load error whose text comes from a GC handle at the start of the LanguageSupport block.
 * OnDomainUnload and OnProcessExit take startup apart again, while the remaining helpers destroy
 * native containers through their base layers, bridge GC handles into native memory, and build CUI
 * entries and frames for the plugin descriptor.
 */
using System;
using System.IO;
using System.Threading;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Diagnostics;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Permissions;
using System.Security.Policy;
using System.Security.Principal;
using System.Reflection;
using System.Text;
using MaxCustomControls;
using System.Windows;
using System.Windows.Controls;
using CrtImplementationDetails;

internal partial class ModuleGlobals
    {
    /// <summary>
    /// Every static here carries FixedAddressValueType, which keeps the value-type field at one
    /// address for the life of the app domain, so native code holding a pointer to it keeps seeing
    /// the live value. StartupProgress returns to NotStarted through ResetStartupProgress, and the
    /// other Progress.State fields below follow the same pattern with their own reset methods.
    /// </summary>
    [FixedAddressValueType]
    internal static Progress.State StartupProgress;
    [FixedAddressValueType]
    internal static bool IsShuttingDown;
    [FixedAddressValueType]
    internal static Progress.State NativeProgress;
    [FixedAddressValueType]
    internal static Progress.State PerProcessProgress;
    /// <summary>
    /// Zero means no unload cleanup has run since the last reset. OnDomainUnload swaps in 1 with
    /// Interlocked.Exchange, so of several concurrent or repeated unload events only the one that
    /// sees 0 decrements AppDomainCount. ResetExitGuard reopens it.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitGuard;
    /// <summary>
    /// OnDomainUnload does nothing while this is zero, whatever ExitGuard holds.
    /// ResetExitRegistered sets it back to zero.
    /// </summary>
    [FixedAddressValueType]
    internal static int ExitRegistered;
    [FixedAddressValueType]
    internal static Progress.State PerAppDomainProgress;
    /// <summary>
    /// Capacity of the app-domain exit list in entries. _initatexit_app_domain sets 32 alongside a
    /// 256-byte block, which gives 8 bytes per function-pointer slot.
    /// </summary>
    [FixedAddressValueType]
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// Start of the app-domain exit list, stored as a value returned by _encode_pointer, so it must
    /// go through _decode_pointer before being dereferenced. Right after _initatexit_app_domain it
    /// equals the end pointer below, which marks the list as empty.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitbegin_app_domain;
    [FixedAddressValueType]
    internal static unsafe delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Nesting count shared by EnterInitCount and DecrementInitDepth. When it falls back to zero,
    /// DecrementInitDepth calls ReleaseLockObject.
    /// </summary>
    [FixedAddressValueType]
    internal static int InitDepth;
    /// <summary>
    /// Raw GCHandle value for the init lock object, or null when none exists. GetLockObjectHandle
    /// turns it back into a GCHandle with GCHandle.FromIntPtr.
    /// </summary>
    [FixedAddressValueType]
    internal static unsafe void* LockObject;
    [FixedAddressValueType]
    internal static CppImplementationDetails.NativeStaticBlock StaticBlock;

    /// <summary>
    /// Declared without DllImport, so it names no library and gets none of the SetLastError or
    /// calling-convention settings that the imported entries carry. MethodImplOptions.Unmanaged
    /// marks the body as native, and PreserveSig keeps the signature exactly as written; later
    /// declarations with this attribute pair follow the same rule.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* _getFiberPtrId();

    /// <summary>
    /// Entries with DllImport bind to the named native library by entry-point name and use the
    /// Cdecl convention. The Win32 last-error value is saved after each call so
    /// Marshal.GetLastWin32Error can read it. SuppressUnmanagedCodeSecurity, here and on every
    /// declaration below, drops the runtime's stack walk for unmanaged-code permission on each
    /// call.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void _amsg_exit(int p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern void __security_init_cookie();

    /// <summary>
    /// Win32 Sleep suspends the calling thread for the given number of milliseconds; an argument of
    /// 0 gives up the rest of the current time slice.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void Sleep(uint p0);

    /// <summary>
    /// InitializeChecked calls this overload with the message read back from the LanguageSupport
    /// handle and the exception caught from InitializeCore. The one-argument overload below takes
    /// only a message.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void ThrowModuleLoadException(string p0, System.Exception p1);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void ThrowModuleLoadException(string p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void TerminateModuleLoad();

    /// <summary>
    /// CleanupAfterFailure passes the load failure first and the cleanup failure second. The second
    /// argument is null when what was thrown was not caught as an Exception.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void ThrowNestedModuleLoadException(System.Exception p0, System.Exception p1);

    /// <summary>
    /// RegisterUninitializer hands OnDomainUnload to this as a System.EventHandler, which is why
    /// OnDomainUnload has the (object, EventArgs) shape.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void RegisterModuleUninitializer(System.EventHandler p0);

    /// <summary>
    /// OnProcessExit calls this only when NativeStartedHere is set, so native teardown runs only
    /// from the module that recorded starting native startup.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void _cexit();

    /// <summary>
    /// Construct-style imports take the storage to fill as their first pointer and return a pointer
    /// of that same type. The matching Destroy import takes that same storage.
    /// </summary>
    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe std.NativeString* ConstructString(std.NativeString* p0, std.NativeString* p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyString(std.NativeString* p0);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* StringCStr(std.NativeString* p0);

    /// <summary>
    /// The @ prefix lets the C# keyword new serve as the method name. The ulong argument is the
    /// size requested, and the result is an untyped pointer.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* @new(ulong p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void delete(void* p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DeleteScalar(void* p0);

    /// <summary>
    /// The ConstructException overloads cover three cases: copying another exception, building from
    /// a pointer to a narrow string pointer, and default construction. ExceptionWhat returns the
    /// message as narrow characters.
    /// </summary>
    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe std.exception* ConstructException(std.exception* p0, std.exception* p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyException(std.exception* p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern void terminate();

    /// <summary>
    /// _initatexit_m and _initatexit_app_domain store their list bounds only through
    /// _encode_pointer, so any reader must pass those values through _decode_pointer to get a
    /// usable address.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _encode_pointer(void* p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _decode_pointer(void* p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* _encoded_null();

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);

    /// <summary>
    /// The two ConstructClassId overloads differ in source: one copies from another Class_ID, the
    /// other builds one from two 32-bit parts.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe Class_ID* ConstructClassId(Class_ID* p0, Class_ID* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe Class_ID* ConstructClassId(Class_ID* p0, uint p1, uint p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe Interface_ID* CopyInterfaceId(Interface_ID* p0, Interface_ID* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe MaxSDK.AssetManagement.AssetId* ConstructAssetId(MaxSDK.AssetManagement.AssetId* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IPoint2* ConstructPoint(IPoint2* p0, IPoint2* p1);

    /// <summary>
    /// This LoadStringResource overload takes only a resource id. The imported overload further
    /// down also takes the module instance to load from.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.NativeString* LoadStringResource(std.NativeString* p0, int p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe std.NativeString* ConstructString(std.NativeString* p0, sbyte* p1);

    /// <summary>
    /// The CStr helpers come in several forms. ConstructCStr copies, default-constructs or reads a
    /// narrow string; AssignCStr takes a narrow, wide or CStr source; DestroyCStr ends the value.
    /// DestroyManagedCStr also goes through DestroyCStr.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CStr* ConstructCStr(CStr* p0, CStr* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyCStr(CStr* p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DeleteObject(void* p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DeleteBuffer(void* p0);

    /// <summary>
    /// Win32 DisableThreadLibraryCalls turns off thread attach and detach notifications for the
    /// given module and returns nonzero on success.
    /// </summary>
    [DllImport("kernel32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int DisableThreadLibraryCalls(HINSTANCE__* p0);

    /// <summary>
    /// zfree receives the address of the pointer rather than the pointer itself.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void zfree(void** p0);

    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern int _purecall();

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe std.NativeString* LoadStringResource(std.NativeString* p0, int p1, HINSTANCE__* p2);

    /// <summary>
    /// Interface lookups work either by Interface_ID or, for BaseInterfaceServer, by position.
    /// BaseInterfaceServerNumInterfaces gives the count that positions are taken against.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe BaseInterface* InterfaceServerGetInterface(InterfaceServer* p0, Interface_ID* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe BaseInterface* BaseInterfaceServerGetInterface(BaseInterfaceServer* p0, Interface_ID* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int BaseInterfaceServerNumInterfaces(BaseInterfaceServer* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe BaseInterface* BaseInterfaceServerGetInterfaceAt(BaseInterfaceServer* p0, int p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* ExceptionWhat(std.exception* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ActionItem* ConstructActionItem(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyActionItem(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionItemReset(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe MacroEntry* ActionItemGetMacroScript(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionItemIsEnabled(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionItemDeleteThis(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe IMenu* ActionItemGetDynamicMenu(ActionItem* p0, HWND__* p1, IPoint2* p2);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionItemIsDynamicMenu(ActionItem* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CStr* ConstructCStr(CStr* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* CStrData(CStr* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CStr* AssignCStr(CStr* p0, sbyte* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CStr* AssignCStr(CStr* p0, char* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void CUIFrameMgrRecalcLayout(CUIFrameMgr* p0, int p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CUIFrameMgr* GetCUIFrameMgr();

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* AllocateMemory(ulong p0);

    /// <summary>
    /// ConstructActionTable builds a table in caller storage from two 32-bit ids and a name held in
    /// a CStr.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ActionTable* ConstructActionTable(ActionTable* p0, uint p1, uint p2, CStr* p3);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyActionTable(ActionTable* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ActionCallback* ActionTableGetCallback(ActionTable* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionTableSetCallback(ActionTable* p0, ActionCallback* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionTableDeleteThis(ActionTable* p0);

    /// <summary>
    /// The text getters fill the CStr passed in for the action at the given index and return an
    /// int. IsChecked, IsItemVisible and IsEnabled return an int flag for the same index.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableGetButtonText(ActionTable* p0, int p1, CStr* p2);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableGetMenuText(ActionTable* p0, int p1, CStr* p2);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableGetDescriptionText(ActionTable* p0, int p1, CStr* p2);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableIsChecked(ActionTable* p0, int p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableIsItemVisible(ActionTable* p0, int p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableIsEnabled(ActionTable* p0, int p1);

    /// <summary>
    /// Persistent ids go both ways: GetPersistentId writes a string id for an index into a CStr,
    /// and GetIdFromPersistent returns an int id for such a string.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionTableGetPersistentId(ActionTable* p0, int p1, CStr* p2);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableGetIdFromPersistent(ActionTable* p0, CStr* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe MaxIcon* ActionTableGetIcon(ActionTable* p0, int p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe Interface* GetCOREInterface();

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ActionCallback* ConstructActionCallback(ActionCallback* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionCallbackSetTable(ActionCallback* p0, ActionTable* p1);

    /// <summary>
    /// The ClassDesc entries take the descriptor as their first pointer, followed by the arguments
    /// of the operation.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyClassDesc(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescBeginCreate(ClassDesc* p0, Interface* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescEndCreate(ClassDesc* p0, Interface* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescOkToCreate(ClassDesc* p0, Interface* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescIsPublic(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescEditClassParams(ClassDesc* p0, HWND__* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescResetClassParams(ClassDesc* p0, int p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescNumActionTables(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ActionTable* ClassDescGetActionTable(ClassDesc* p0, int p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescIsManipulator(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescCanManipulate(ClassDesc* p0, ReferenceTarget* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescCanManipulateNode(ClassDesc* p0, INode* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe Manipulator* ClassDescCreateManipulator(ClassDesc* p0, ReferenceTarget* p1, INode* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe Manipulator* ClassDescCreateManipulator(ClassDesc* p0, INode* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescNeedsToSave(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IOResult ClassDescSave(ClassDesc* p0, ISave* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IOResult ClassDescLoad(ClassDesc* p0, ILoad* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe uint ClassDescVersion(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe sbyte* ClassDescInternalName(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe HINSTANCE__* ClassDescHInstance(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescNumParamBlockDescs(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ParamBlockDesc2* ClassDescGetParamBlockDesc(ClassDesc* p0, int p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ParamBlockDesc2* ClassDescGetParamBlockDescById(ClassDesc* p0, short p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescAddParamBlockDesc(ClassDesc* p0, ParamBlockDesc2* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescBeginEditParams(ClassDesc* p0, IObjParam* p1, ReferenceMaker* p2, uint p3, Animatable* p4);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescEndEditParams(ClassDesc* p0, IObjParam* p1, ReferenceMaker* p2, uint p3, Animatable* p4);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescInvalidateUI(ClassDesc* p0, ParamBlockDesc2* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescMakeAutoParamBlocks(ClassDesc* p0, ReferenceMaker* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescNumParamMaps(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IParamMap2* ClassDescGetParamMap(ClassDesc* p0, int p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IParamMap2* ClassDescGetParamMap(ClassDesc* p0, ParamBlockDesc2* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescSetUserDlgProc(ClassDesc* p0, ParamBlockDesc2* p1, ParamMap2UserDlgProc* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ParamMap2UserDlgProc* ClassDescGetUserDlgProc(ClassDesc* p0, ParamBlockDesc2* p1);

    /// <summary>
    /// MarshalAs U1 makes the return a one-byte native bool. The default bool marshaling reads a
    /// four-byte Win32 BOOL, which would be the wrong width for this return.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool ClassDescDrawCustomIcon(ClassDesc* p0, uint p1, HDC__* p2, Box2* p3);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int ClassDescNumInterfaces(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe FPInterface* ClassDescGetInterfaceAt(ClassDesc* p0, int p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ClassDescRelease(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe Class_ID* ClassDescSubClassId(ClassDesc* p0, Class_ID* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe long ClassDescExecute(ClassDesc* p0, int p1, ulong p2, ulong p3, ulong p4);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* ClassDescGetInterfaceById(ClassDesc* p0, uint p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ClassDesc* ConstructClassDesc(ClassDesc* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe MaxSDK.Util.Noncopyable* ConstructNoncopyable(MaxSDK.Util.Noncopyable* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyNoncopyable(MaxSDK.Util.Noncopyable* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyLengthError(std.length_error* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* LengthErrorScalarDelete(std.length_error* p0, uint p1);

    /// <summary>
    /// The ActionTableMap functions use caller-supplied storage. The caller provides the iterator
    /// or insert-result buffer as the second pointer and gets the same pointer back, so no native
    /// object crosses by value.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.ActionTableMapHolder* ConstructActionTableMapHolder(std.ActionTableMapHolder* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyActionTableMap(std.ActionTableMap* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.ActionTableMap.iterator* ActionTableMapBegin(std.ActionTableMap* p0, std.ActionTableMap.iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.ActionTableMap.iterator* ActionTableMapEnd(std.ActionTableMap* p0, std.ActionTableMap.iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static unsafe extern std.ActionTableInsertResult* ActionTableMapInsert(std.ActionTableMap* p0, std.ActionTableInsertResult* p1, std.ActionTablePair* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static unsafe extern std.ActionTableMap.iterator* ActionTableMapFind(std.ActionTableMap* p0, std.ActionTableMap.iterator* p1, std.NativeString* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.ActionTableList* ConstructActionTableList(std.ActionTableList* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyActionTableList(std.ActionTableList* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ActionTableListPushBack(std.ActionTableList* p0, ActionTable** p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.ActionTablePair* ActionTableMapIteratorValue(std.ActionTableMap.iterator* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.ActionTableMap.iterator* ActionTableMapIteratorNext(std.ActionTableMap.iterator* p0);

    /// <summary>
    /// Iterator comparisons take const_iterator pointers and return a one-byte bool.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool ActionTableMapIteratorEquals(std.ActionTableMap.const_iterator* p0, std.ActionTableMap.const_iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool ActionTableMapIteratorNotEquals(std.ActionTableMap.const_iterator* p0, std.ActionTableMap.const_iterator* p1);

    /// <summary>
    /// ConstructActionTablePair takes a NativeString key and a pointer to the ActionTable pointer
    /// used as the value. DestroyActionTablePair later destroys only the key string.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static unsafe extern std.ActionTablePair* ConstructActionTablePair(std.ActionTablePair* p0, std.NativeString* p1, ActionTable** p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyTreeBase(std.TreeBase* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyVectorBase(std.VectorBase* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionItemSetTable(ActionItem* p0, ActionTable* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* ClassDescGetResourceString(ClassDesc* p0, long p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe FPInterface* ClassDescGetInterface(ClassDesc* p0, sbyte* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe FPInterface* ClassDescGetInterface(ClassDesc* p0, Interface_ID* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ClassDescAddInterface(ClassDesc* p0, FPInterface* p1);

    /// <summary>
    /// _CxxThrowException raises a native C++ exception from the object at p0, described by the
    /// throw information at p1.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void _CxxThrowException(void* p0, _s__ThrowInfo* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CStr* ConstructCStr(CStr* p0, sbyte* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* CStrConstData(CStr* p0);

    /// <summary>
    /// __RTDynamicCast is the C++ runtime's checked cast, and it returns null when the object is
    /// not of the target type.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void* __RTDynamicCast(void* p0, int p1, void* p2, void* p3, int p4);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int ActionTableCount(ActionTable* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ActionItem* ActionTableGetAction(ActionTable* p0, int p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ActionTableAppendOperation(ActionTable* p0, ActionItem* p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool StringLess(std.NativeString* p0, std.NativeString* p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe std.exception* ConstructException(std.exception* p0, sbyte** p1);

    [DllImport("msvcp120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe std.exception* ConstructException(std.exception* p0);

    /// <summary>
    /// C runtime memmove_s copies p3 bytes from p2 into p0, whose size is p1, and handles
    /// overlapping ranges. It returns zero on success, or an error code when the copy would not
    /// fit.
    /// </summary>
    [DllImport("msvcr120.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int memmove_s(void* p0, ulong p1, void* p2, ulong p3);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe IPathConfigMgr* GetPathConfigManager();

    /// <summary>
    /// A path is built from a narrow string, read back with PathGetString, and ended with
    /// DestroyPath.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe MaxSDK.Util.Path* ConstructPath(MaxSDK.Util.Path* p0, sbyte* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyPath(MaxSDK.Util.Path* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* PathGetString(MaxSDK.Util.Path* p0);

    /// <summary>
    /// The GUP functions take the GUP object first. GupControl passes a 32-bit argument and returns
    /// a 64-bit result.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ulong GupControl(GUP* p0, uint p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void GupStop(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe GUP* ConstructGup(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void DestroyGup(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe HINSTANCE__* GupHInstance(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe HWND__* GupMaxWindow(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe DllDir* GupDllDir(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe Interface* GupInterface(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe BitmapManager* GupBitmapManager(GUP* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int GupEnumTree(GUP* p0, ITreeEnumProc* p1);

    /// <summary>
    /// Both script calls return a one-byte bool and take a narrow string. One is named for script
    /// text, the other for a script file.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GupExecuteStringScript(GUP* p0, sbyte* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern unsafe bool GupExecuteFileScript(GUP* p0, sbyte* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe IOResult GupSave(GUP* p0, ISave* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe IOResult GupLoad(GUP* p0, ILoad* p1);

    /// <summary>
    /// Win32 IsWindowVisible returns nonzero when the window and its parents have the visible style
    /// set.
    /// </summary>
    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int IsWindowVisible(HWND__* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe IPoint2* ConstructPoint(IPoint2* p0, int p1, int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool IsFlagSet(int p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe MaxSDK.ToolBarHandlerPtr* ConstructToolBarHandlerPtr(MaxSDK.ToolBarHandlerPtr* p0, ManagedBootstrap.ManagedToolBarMsgHandler* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyToolBarHandlerPtr(MaxSDK.ToolBarHandlerPtr* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ManagedBootstrap.ManagedToolBarMsgHandler* ToolBarHandlerPtrGet(MaxSDK.ToolBarHandlerPtr* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ManagedBootstrap.ManagedToolBarMsgHandler* ToolBarHandlerPtrRelease(MaxSDK.ToolBarHandlerPtr* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void ToolBarHandlerPtrReset(MaxSDK.ToolBarHandlerPtr* p0, ManagedBootstrap.ManagedToolBarMsgHandler* p1);

    /// <summary>
    /// Win32 DestroyWindow and GetWindowRect both return nonzero on success, and the rectangle
    /// comes back in screen coordinates.
    /// </summary>
    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int DestroyWindow(HWND__* p0);

    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int GetWindowRect(HWND__* p0, tagRECT* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe ICUIFrame* GetICUIFrame(HWND__* p0);

    /// <summary>
    /// CreateCUIFrameWindow takes a parent window, a narrow title and four ints, and returns the
    /// new window's handle. GetICUIFrame looks up a frame for a handle, and ReleaseICUIFrame takes
    /// the frame back.
    /// </summary>
    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe HWND__* CreateCUIFrameWindow(HWND__* p0, sbyte* p1, int p2, int p3, int p4, int p5);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe sbyte* CStrPointer(CStr* p0);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe CStr* AssignCStr(CStr* p0, CStr* p1);

    /// <summary>
    /// Win32 GetWindowInfo requires the caller to set the cbSize member of the WINDOWINFO buffer
    /// before the call.
    /// </summary>
    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int GetWindowInfo(HWND__* p0, tagWINDOWINFO* p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void CUIFrameMgrFloatWindow(CUIFrameMgr* p0, HWND__* p1, tagRECT* p2, int p3);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void CUIFrameMgrRefresh(CUIFrameMgr* p0, int p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe NativeInterfaceTwelve* GetCOREInterface12();

    /// <summary>
    /// Win32 MoveWindow takes the position, then the width and height, then a repaint flag, and
    /// returns nonzero on success.
    /// </summary>
    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int MoveWindow(HWND__* p0, int p1, int p2, int p3, int p4, int p5);

    /// <summary>
    /// The CuiFrameMap functions follow the same caller-storage pattern as the ActionTableMap ones.
    /// They are keyed by NativeString with ManagedCUIFrame pointers as values, and CuiFrameMapErase
    /// returns how many entries it removed as a 64-bit count.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.CuiFrameMapHolder* ConstructCuiFrameMapHolder(std.CuiFrameMapHolder* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyCuiFrameMap(std.CuiFrameMap* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.CuiFrameMap.iterator* CuiFrameMapBegin(std.CuiFrameMap* p0, std.CuiFrameMap.iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.CuiFrameMap.iterator* CuiFrameMapEnd(std.CuiFrameMap* p0, std.CuiFrameMap.iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static unsafe extern std.CuiFrameInsertResult* CuiFrameMapInsert(std.CuiFrameMap* p0, std.CuiFrameInsertResult* p1, std.CuiFramePair* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe ulong CuiFrameMapErase(std.CuiFrameMap* p0, std.NativeString* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void CuiFrameMapClear(std.CuiFrameMap* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static unsafe extern std.CuiFrameMap.iterator* CuiFrameMapFind(std.CuiFrameMap* p0, std.CuiFrameMap.iterator* p1, std.NativeString* p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.CuiFramePair* CuiFrameMapIteratorValue(std.CuiFrameMap.iterator* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe std.CuiFrameMap.iterator* CuiFrameMapIteratorAdvance(std.CuiFrameMap.iterator* p0, std.CuiFrameMap.iterator* p1, int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool CuiFrameMapIteratorEquals(std.CuiFrameMap.const_iterator* p0, std.CuiFrameMap.const_iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [return: MarshalAs(UnmanagedType.U1)]
    public static unsafe extern bool CuiFrameMapIteratorNotEquals(std.CuiFrameMap.const_iterator* p0, std.CuiFrameMap.const_iterator* p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static unsafe extern std.CuiFramePair* ConstructCuiFramePair(std.CuiFramePair* p0, std.NativeString* p1, ManagedBootstrap.ManagedCUIFrame** p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyHashBase(std.HashBase* p0);

    /// <summary>
    /// This SendMessage has no DllImport, while SendMessageA below is imported from user32. Both
    /// take the window, a message id, and 64-bit wParam and lParam values.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe long SendMessage(HWND__* p0, uint p1, ulong p2, long p3);

    /// <summary>
    /// CUIPosData reports a width and a height for two int arguments. DestroyToolBarPosData tears
    /// down its own type through DestroyCuiPosData.
    /// </summary>
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyCuiPosData(CUIPosData* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int CuiPosDataGetWidth(CUIPosData* p0, int p1, int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int CuiPosDataGetHeight(CUIPosData* p0, int p1, int p2);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* CuiPosDataScalarDelete(CUIPosData* p0, uint p1);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void DestroyCuiFrameMsgHandler(CUIFrameMsgHandler* p0);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe int CuiFrameMsgHandlerProcessMessage(CUIFrameMsgHandler* p0, uint p1, ulong p2, long p3);

    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    public static extern unsafe void* CuiFrameMsgHandlerScalarDelete(CUIFrameMsgHandler* p0, uint p1);

    [DllImport("hostcore.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe void ReleaseICUIFrame(ICUIFrame* p0);

    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe long SendMessageA(HWND__* p0, uint p1, ulong p2, long p3);

    /// <summary>
    /// Win32 InvalidateRect marks the whole client area for repaint when the rectangle pointer is
    /// null. A nonzero last argument also erases the background.
    /// </summary>
    [DllImport("user32.dll", SetLastError=true, CallingConvention=CallingConvention.Cdecl)]
    [System.Security.SuppressUnmanagedCodeSecurity]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    public static extern unsafe int InvalidateRect(HWND__* p0, tagRECT* p1, int p2);
    /// <summary>
    /// Evaluates &amp;&amp; before ||. It is true when both reason values differ from
    /// UInt32.MaxValue, or when the DllMain reason is neither 0 nor 1. Example: a DllMain reason of
    /// UInt32.MaxValue gives true through the second test, while a DllMain reason of 1 with the
    /// other value at UInt32.MaxValue gives false.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool IsProcessDetaching()
    {
        return
            ((__native_dllmain_reason != UInt32.MaxValue) && (__native_vcclrit_reason != UInt32.MaxValue) ||
              ((__native_dllmain_reason != 1u) && (__native_dllmain_reason != 0)));
    }

    /// <summary>
    /// Returns 0 for any cookie, matching the void* to int shape of OnProcessExit.
    /// </summary>
    internal static unsafe int KeepAliveCookie(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);
        return 0;
    }
    /// <summary>
    /// True when a per-process part exists and is not initialized, or when a native part exists, is
    /// not initialized, and native startup is still in the uninitialized state. Here &amp;&amp;
    /// binds before ||. After OnProcessExit clears PerProcessInitialized, a module with a
    /// per-process part reports true again.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool NeedsInitialization()
    {
        return (HasPerProcess() && !PerProcessInitialized || HasNative() && !NativeInitialized && (__native_startup_state == __enative_startup_state.__uninitialized));
    }
    /// <summary>
    /// Clearing ExitRegistered makes OnDomainUnload return without cleanup until the field is set
    /// nonzero again.
    /// </summary>
    internal static void ResetExitRegistered()
    {
        ExitRegistered = 0;
    }
    /// <summary>
    /// Reopens ExitGuard so the next OnDomainUnload call, with ExitRegistered set, can win the
    /// Interlocked.Exchange and run cleanup once more.
    /// </summary>
    internal static void ResetExitGuard()
    {
        ExitGuard = 0;
    }
    internal static void ClearShuttingDown()
    {
        IsShuttingDown = false;
    }
    /// <summary>
    /// This method and the three below each return one progress field to NotStarted without
    /// touching the others.
    /// </summary>
    internal static void ResetStartupProgress()
    {
        StartupProgress = Progress.State.NotStarted;
    }
    internal static void ResetPerProcessProgress()
    {
        PerProcessProgress = Progress.State.NotStarted;
    }
    internal static void ResetPerAppDomainProgress()
    {
        PerAppDomainProgress = Progress.State.NotStarted;
    }
    internal static void ResetNativeProgress()
    {
        NativeProgress = Progress.State.NotStarted;
    }
    /// <summary>
    /// Writes this phase's failure text into the GC handle at the start of i, then calls
    /// InitializeDefaultAppDomain. Each phase overwrites the same handle, so when the same i
    /// reaches InitializeChecked's catch, GetGcHandleTarget reads the text of the last phase that
    /// set it.
    /// </summary>
    internal static unsafe void OnAppDomainInitFailed(LanguageSupport* i)
    {
        SetGcHandleTarget((GcRootString*)i, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
        InitializeDefaultAppDomain();
    }
    /// <summary>
    /// Sets the failure text for the registration step, then registers OnDomainUnload. If
    /// RegisterModuleUninitializer throws, that text is what a later read of the handle reports.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe void RegisterUninitializer(LanguageSupport* i)
    {
        SetGcHandleTarget((GcRootString*)i, "The C++ module failed to load during registration for the unload events.\n");
        RegisterModuleUninitializer(OnDomainUnload);
    }
    /// <summary>
    /// Runs the app exit callback. CleanupAfterFailure calls this between its count decrement and
    /// any process uninitialization.
    /// </summary>
    internal static void RunAppExit()
    {
        _app_exit_callback();
    }
    /// <summary>
    /// Runs the exit callback first, then marks per-process state uninitialized. Native teardown
    /// through _cexit, with the startup state reset to uninitialized, happens only when
    /// NativeStartedHere is set. That flag is then cleared, so a second call skips _cexit.
    /// NativeInitialized is cleared either way, and the result is always 0.
    /// </summary>
    internal static unsafe int OnProcessExit(void* cookie)
    {
        _exit_callback();
        PerProcessInitialized = false;
        if (NativeStartedHere)
        {
            _cexit();
            __native_startup_state = __enative_startup_state.__uninitialized;
            NativeStartedHere = false;
        }
        NativeInitialized = false;
        return 0;
    }
    /// <summary>
    /// Runs per-domain exit work at most once per ExitGuard reset, and only while ExitRegistered is
    /// nonzero. The decrement result is captured before _app_exit_callback runs. With
    /// AppDomainCount at 2, the first unload leaves 1 and stops after the callback; the second
    /// reaches 0 and also calls UninitializeProcess. PrePrepareMethod and the ReliabilityContract
    /// mark it for preparation ahead of constrained execution.
    /// </summary>
    [PrePrepareMethod()]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void OnDomainUnload(object source, EventArgs arguments)
    {
        if ((ExitRegistered != 0) && (Interlocked.Exchange(ref ExitGuard, 1) == 0))
        {
            bool flag = (Interlocked.Decrement(ref AppDomainCount) == 0);
            _app_exit_callback();
            if (flag)
                UninitializeProcess();
        }
    }
    /// <summary>
    /// Undoes the app-domain count taken by InitializeChecked in the same order as OnDomainUnload:
    /// decrement, app exit callback, then UninitializeProcess only when the count reached zero. If
    /// any of that throws, the original failure and the cleanup failure go to
    /// ThrowNestedModuleLoadException together. The untyped catch passes null as the second
    /// exception.
    /// </summary>
    [DebuggerStepThrough()]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static unsafe void CleanupAfterFailure(LanguageSupport* i, Exception innerException)
    {
        try
        {
            bool flag = (Interlocked.Decrement(ref AppDomainCount) == 0);
            RunAppExit();
            if (flag)
                UninitializeProcess();
        } catch (Exception exception)
        {
            ThrowNestedModuleLoadException(innerException, exception);
        } catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }
    /// <summary>
    /// Counts this app domain and runs InitializeCore. Any failure becomes a module load error
    /// whose text is whatever the GC handle in i held at the time of the throw, starting with the
    /// generic message set here.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough()]
    internal static unsafe void InitializeChecked(LanguageSupport* i)
    {
        // Records whether AppDomainCount was incremented, so cleanup after a failure decrements it
        // only in that case. A throw from SetGcHandleTarget leaves the flag false and skips
        // CleanupAfterFailure.
        bool flag = false;
        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            SetGcHandleTarget((GcRootString*)i, "The C++ module failed to load.\n");
            // The increment sits in the finally of an empty try inside a constrained region, where
            // a thread abort cannot land between the increment and setting flag. This keeps the
            // count and the flag in step.
            RuntimeHelpers.PrepareConstrainedRegions();
            try
            {
            }

            finally
            {
                Interlocked.Increment(ref AppDomainCount);
                flag = true;
            }
            InitializeCore(i);
        } catch (Exception exception)
        {
            // Cleanup runs first; then the message held in the handle is paired with the caught
            // exception for the load error.
            if (flag)
                CleanupAfterFailure(i, exception);
            ThrowModuleLoadException(GetGcHandleTarget((GcRootString*)i), exception);
        } catch
        {
            if (flag)
                CleanupAfterFailure(i, null);
            ThrowModuleLoadException(GetGcHandleTarget((GcRootString*)i), null);
        }
    }
    /// <summary>
    /// The LanguageSupport block begins with an 8-byte GC handle slot, read here as a GcRootString.
    /// Constructing it allocates an empty handle that the SetGcHandleTarget calls later fill with
    /// failure text.
    /// </summary>
    internal static unsafe LanguageSupport* ConstructLanguageSupport(LanguageSupport* i)
    {
        AllocGcHandle((GcRootString*)i);
        return i;
    }
    /// <summary>
    /// Frees that handle and zeroes the slot, so the block must not be used for failure text
    /// afterwards.
    /// </summary>
    internal static unsafe void DestroyLanguageSupport(LanguageSupport* i)
    {
        FreeGcHandle((GcRootString*)i);
    }
    /// <summary>
    /// Allocates a normal GCHandle with no target and stores its IntPtr value as a 64-bit integer
    /// in the first 8 bytes at i. Native memory can then hold a reference the collector sees
    /// without holding the object itself. Returns i unchanged.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe GcRootString* AllocGcHandle(GcRootString* i)
    {
        IntPtr inst = (IntPtr)GCHandle.Alloc(null);
        *(long*)i = (long)inst;
        return i;
    }
    /// <summary>
    /// Reads the 64-bit slot back into a GCHandle, frees it, and zeroes the slot so the stored
    /// value no longer names the freed handle. The slot must hold a value written by AllocGcHandle.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe void FreeGcHandle(GcRootString* i)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        handle.Free();
        *(long*)i = 0L;
    }
    /// <summary>
    /// Replaces the handle's target with s and returns i. The handle stays allocated, so successive
    /// calls only swap which string is kept alive.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe GcRootString* SetGcHandleTarget(GcRootString* i, string s)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        handle.Target = s;
        return i;
    }
    /// <summary>
    /// Returns the handle's target as a string, which is null when nothing has been set since
    /// AllocGcHandle.
    /// </summary>
    internal static unsafe string GetGcHandleTarget(GcRootString* i)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        return (string)handle.Target;
    }
    /// <summary>
    /// Turns the raw LockObject value back into a GCHandle and returns it boxed as ValueType, so
    /// null can stand for no lock object.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe ValueType GetLockObjectHandle()
    {
        if (LockObject != null)
        {
            IntPtr h = new IntPtr(LockObject);
            return (ValueType)GCHandle.FromIntPtr(h);
        }
        return null;
    }
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool HasLockObject()
    {
        return (GetLockObject() != null);
    }
    /// <summary>
    /// Creates the lock object on first entry with InitDepth starting at 0, then counts this entry.
    /// From a state with no lock object, two nested calls give InitDepth 1 then 2, and two
    /// DecrementInitDepth calls bring it back to 0 and release the object. LockObject is cleared
    /// before SetLockObject, so SetLockObject starts from a null slot.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe void EnterInitCount()
    {
        if (HasLockObject() == false)
        {
            object o = new object();
            LockObject = null;
            SetLockObject(o);
            InitDepth = 0;
        }
        InitDepth = InitDepth + 1;
    }
    /// <summary>
    /// Enters the monitor on the lock object when one exists and reports whether it did. A caller
    /// should call TryExitLock only after a true result, so that enters and exits pair up.
    /// </summary>
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryEnterLock()
    {
        bool flag = false;
        if (HasLockObject())
        {
            Monitor.Enter(GetLockObject());
            flag = true;
        }
        return flag;
    }
    /// <summary>
    /// Exits the monitor on the lock object when one exists. It must follow a successful
    /// TryEnterLock on the same thread, since Monitor.Exit throws SynchronizationLockException when
    /// the thread does not hold the lock.
    /// </summary>
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryExitLock()
    {
        bool flag = false;
        if (HasLockObject())
        {
            Monitor.Exit(GetLockObject());
            flag = true;
        }
        return flag;
    }
    /// <summary>
    /// Counts an entry through EnterInitCount, then reports whether a lock object is in place. The
    /// exit-list setups below proceed only on true.
    /// </summary>
    [DebuggerStepThrough()]
    [return: MarshalAs(UnmanagedType.U1)]
    internal static bool TryInitialize()
    {
        EnterInitCount();
        return HasLockObject();
    }
    /// <summary>
    /// Undoes one EnterInitCount, and the call that takes the depth from 1 to 0 releases the lock
    /// object. Each call must be matched by an earlier EnterInitCount so the count never goes below
    /// zero.
    /// </summary>
    [DebuggerStepThrough()]
    internal static void DecrementInitDepth()
    {
        InitDepth = InitDepth - 1;
        if (InitDepth == 0)
            ReleaseLockObject();
    }
    /// <summary>
    /// Sets up the module exit list as a 256-byte unmanaged block, enough for 32 eight-byte
    /// function-pointer slots. The block's encoded address is stored as both begin and end, which
    /// marks the list empty. Returns 1 when set up and 0 when TryInitialize reports no lock object.
    /// Marshal.AllocHGlobal throws OutOfMemoryException, rather than returning zero, when the block
    /// cannot be allocated.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe int _initatexit_m()
    {
        int result = 0;
        if (TryInitialize())
        {
            IntPtr addr = Marshal.AllocHGlobal(256);
            OnExitBegin = (delegate*<void>*)_encode_pointer(addr.ToPointer());
            OnExitEnd = OnExitBegin;
            ExitListSize = 32UL;
            result = 1;
        }
        return result;
    }
    /// <summary>
    /// Performs the same setup for the app-domain exit list using the __onexit*_app_domain fields.
    /// Unlike _initatexit_m, it returns 1 whether or not the list was set up.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe int _initatexit_app_domain()
    {
        if (TryInitialize())
        {
            IntPtr addr = Marshal.AllocHGlobal(256);
            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(addr.ToPointer());
            __onexitend_app_domain = __onexitbegin_app_domain;
            __exit_list_size_app_domain = 32UL;
        }
        return 1;
    }
    /// <summary>
    /// Returns the module handle of the module that defines ThisModule, which is the module
    /// ResolveMethodPointer resolves tokens against.
    /// </summary>
    [DebuggerStepThrough()]
    internal static ModuleHandle GetThisModuleHandle()
    {
        return typeof(ThisModule).Module.ModuleHandle;
    }
    /// <summary>
    /// The incoming pointer value carries a metadata token, not an address. It is narrowed to int,
    /// keeping the low 32 bits, and resolved to a method in this module. GetFunctionPointer then
    /// gives the callable entry address, which is returned in its place. A value that is not a
    /// method token of this module makes ResolveMethodHandle throw.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe delegate*<void*> ResolveMethodPointer(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = GetThisModuleHandle();
        RuntimeMethodHandle method = moduleHandle.ResolveMethodHandle((int)(nint)(methodToken));
        IntPtr functionPointer = method.GetFunctionPointer();
        return (delegate*<void*>)functionPointer.ToPointer();
    }
    /// <summary>
    /// Reports no icon: the result is null for any action item.
    /// </summary>
    internal static unsafe MaxIcon* GetActionItemIcon(ManagedBootstrap.ManagedBootstrapActionItem* i)
    {
        return null;
    }
    /// <summary>
    /// ManagedCStr storage starts with a CStr, so it is destroyed through DestroyCStr at the same
    /// address.
    /// </summary>
    internal static unsafe void DestroyManagedCStr(ManagedServices.ManagedCStr* i)
    {
        DestroyCStr((CStr*)i);
    }
    /// <summary>
    /// Hashes the UTF-8 bytes of the string with the default algorithm from HashAlgorithm.Create,
    /// then keeps the first two digest bytes, little-endian, as a 16-bit value. Example: a digest
    /// starting 0x34, 0xAB gives 0xAB00 as a negative short; ORing with 0x34 gives 0xAB34, which
    /// the ushort cast keeps. Equal strings always give the same value, while different strings can
    /// share one of the 65536 results. A null string makes GetBytes throw ArgumentNullException.
    /// </summary>
    internal static ushort ComputeHashShort(string stringToHash)
    {
        short hash16;
        ushort result;
        byte[] hash;
        byte[] bytes = Encoding.UTF8.GetBytes(stringToHash);
        HashAlgorithm algo = HashAlgorithm.Create();
        // The finally disposes the algorithm even when ComputeHash throws.
        try
        {
            hash = algo.ComputeHash(bytes);
            hash16 = hash[1];
            hash16 = (short)(hash16 << 8);
            hash16 = (short)(hash[0] | hash16);
            result = (ushort)hash16;
        }
        
        finally
        {
            if (algo != null)
                algo.Dispose();
        }
        return result;
    }
    /// <summary>
    /// Only param is passed on. It must be the ManagedBootstrapClassDesc pointer supplied when this
    /// callback was registered, since it is cast straight to that type and handed to HandleStartup.
    /// </summary>
    internal static unsafe void StartupNotifyCallback(void* param, NotifyInfo* info)
    {
        HandleStartup((ManagedBootstrap.ManagedBootstrapClassDesc*)param);
    }
    /// <summary>
    /// The holder's storage begins with the map, so destroying the map at the same address tears
    /// the holder down.
    /// </summary>
    internal static unsafe void DestroyActionTableMapHolder(std.ActionTableMapHolder* i)
    {
        DestroyActionTableMap((std.ActionTableMap*)i);
    }
    /// <summary>
    /// Builds a loader, has it load its CUI entries, then registers each returned entry against
    /// descriptor i in array order. An empty array registers nothing. EnsureCuiEntriesLoaded wraps
    /// this behind its pending flag.
    /// </summary>
    internal static unsafe void LoadCuiEntries(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        ManagedBootstrap.ManagedCUIEntry[] cUIEntries;
        ManagedBootstrap.ManagedBootstrapLoader managedBootstrapLoader = new ManagedBootstrap.ManagedBootstrapLoader();
        managedBootstrapLoader.LoadCUIEntries();
        cUIEntries = managedBootstrapLoader.GetCUIEntries();
        for (int i2 = 0; i2 < cUIEntries.Length; i2++)
        {
            ManagedBootstrap.ManagedCUIEntry managedCUIEntry;
            managedCUIEntry = cUIEntries[i2];
            RegisterCuiEntry(i, managedCUIEntry);
        }
    }
    /// <summary>
    /// The pair's storage begins with its NativeString key, which is the only part destroyed. The
    /// ActionTable pointer held as the value is left alone.
    /// </summary>
    internal static unsafe void DestroyActionTablePair(std.ActionTablePair* i)
    {
        DestroyString((std.NativeString*)i);
    }
    /// <summary>
    /// Every descriptor of this kind reports itself public by returning 1.
    /// </summary>
    internal static unsafe int IsPublicClass(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        return 1;
    }
    /// <summary>
    /// Returns GetPluginInstance's result for any descriptor and any value of t.
    /// </summary>
    internal static unsafe void* CreatePluginInstance(ManagedBootstrap.ManagedBootstrapClassDesc* i, int t)
    {
        return (void*)GetPluginInstance();
    }
    /// <summary>
    /// Returns the same fixed superclass id for every descriptor.
    /// </summary>
    internal static unsafe uint GetSuperClassId(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        return 4320;
    }
    /// <summary>
    /// Loads CUI entries on the first call only. CuiEntriesPending is cleared after LoadCuiEntries
    /// returns, so if loading throws, the flag stays set and the next call tries again. The result
    /// is 0 in every case.
    /// </summary>
    internal static unsafe int EnsureCuiEntriesLoaded(ManagedBootstrap.ManagedBootstrapClassDesc* i)
    {
        if (CuiEntriesPending)
        {
            LoadCuiEntries(i);
            CuiEntriesPending = false;
        }
        return 0;
    }
    /// <summary>
    /// Provides no action tables: the result is null for any index.
    /// </summary>
    internal static unsafe ActionTable* GetActionTable(ManagedBootstrap.ManagedBootstrapClassDesc* t, int i)
    {
        return null;
    }
    /// <summary>
    /// This forwarder and the three tree ones below pass the same address to DestroyTreeBase, since
    /// each of these base layers starts where the tree base starts. The vector forwarder does the
    /// same with DestroyVectorBase.
    /// </summary>
    internal static unsafe void DestroyTreeValueBase(std.TreeValueBase* i)
    {
        DestroyTreeBase((std.TreeBase*)i);
    }
    internal static unsafe void DestroyVectorValueBase(std.VectorValueBase* i)
    {
        DestroyVectorBase((std.VectorBase*)i);
    }
    internal static unsafe void DestroyTreeCompareBase(std.TreeCompareBase* i)
    {
        DestroyTreeBase((std.TreeBase*)i);
    }
    internal static unsafe void DestroyTreeAllocBase(std.TreeAllocBase* i)
    {
        DestroyTreeBase((std.TreeBase*)i);
    }
    internal static unsafe void DestroyTreeNodeBase(std.TreeNodeBase* i)
    {
        DestroyTreeBase((std.TreeBase*)i);
    }
    /// <summary>
    /// Start hook that returns 0 for every plugin. PluginStop and OnCuiFrameEvent below have empty
    /// bodies.
    /// </summary>
    internal static unsafe uint PluginStart(ManagedBootstrap.ManagedBootstrapPlugin* i)
    {
        return 0;
    }
    internal static unsafe void PluginStop(ManagedBootstrap.ManagedBootstrapPlugin* i)
    {
    }
    internal static unsafe void OnCuiFrameEvent(ManagedBootstrap.ManagedCUIFrame* i)
    {
    }
    /// <summary>
    /// Repeats the free-and-zero steps of FreeGcHandle for GcHandleBi slots. FreeGcHandleBw,
    /// FreeGcHandleBx and FreeGcHandleBz below do the same for their own slot types.
    /// </summary>
    [DebuggerStepThrough()]
    internal static unsafe void FreeGcHandleBi(GcHandleBi* i)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        handle.Free();
        *(long*)i = 0L;
    }
    /// <summary>
    /// The holder's storage begins with the CUI frame map, which is destroyed at the same address.
    /// </summary>
    internal static unsafe void DestroyCuiFrameMapHolder(std.CuiFrameMapHolder* i)
    {
        DestroyCuiFrameMap((std.CuiFrameMap*)i);
    }
    /// <summary>
    /// Makes a frame only for entries whose ContentType is System.Windows.FrameworkElement or
    /// derives from it, using the entry's CuiDockableContent and its WindowTitle. A null entry, a
    /// null ContentType, or a type outside that hierarchy yields a null frame. Example: a
    /// UserControl type passes IsAssignableFrom, while a string type does not.
    /// </summary>
    internal static unsafe ManagedBootstrap.ManagedCUIFrame* CreateCuiFrame(ManagedBootstrap.ManagedCUIFrameFactory* i, ManagedBootstrap.ManagedCUIContentEntry aEntry)
    {
        if (null == aEntry)
        {
            return (ManagedBootstrap.ManagedCUIFrame*)0;
        }
        Type type = aEntry.ContentType;
        if (null != type && typeof(System.Windows.FrameworkElement).IsAssignableFrom(type))
        {
            return CreateCuiFrameForContent(i, aEntry.CuiDockableContent, aEntry.CuiDockableContent.WindowTitle);
        }
        return null;
    }
    /// <summary>
    /// As with the action table pair, only the leading NativeString key is destroyed. The
    /// ManagedCUIFrame pointer held as the value is left alone.
    /// </summary>
    internal static unsafe void DestroyCuiFramePair(std.CuiFramePair* i)
    {
        DestroyString((std.NativeString*)i);
    }
    /// <summary>
    /// Destroys the factory object, then frees its memory with DeleteObject, in that order, and
    /// nulls the field. A second call finds null and only stores null again. The local i holds the
    /// same pointer as the field at that moment.
    /// </summary>
    internal static unsafe void ReleaseCuiFrameFactory()
    {
        ManagedBootstrap.ManagedCUIFrameFactory* i = CuiFrameFactoryInstance;
        if (CuiFrameFactoryInstance != null)
        {
            DestroyCuiFrameFactory(CuiFrameFactoryInstance);
            DeleteObject((void*)i);
        }
        CuiFrameFactoryInstance = null;
    }
    /// <summary>
    /// Each hash layer begins where the hash base begins, so this forwarder and the three below
    /// destroy through DestroyHashBase at the same address.
    /// </summary>
    internal static unsafe void DestroyHashValueBase(std.HashValueBase* i)
    {
        DestroyHashBase((std.HashBase*)i);
    }
    internal static unsafe void DestroyHashCompareBase(std.HashCompareBase* i)
    {
        DestroyHashBase((std.HashBase*)i);
    }
    internal static unsafe void DestroyHashAllocBase(std.HashAllocBase* i)
    {
        DestroyHashBase((std.HashBase*)i);
    }
    internal static unsafe void DestroyHashNodeBase(std.HashNodeBase* i)
    {
        DestroyHashBase((std.HashBase*)i);
    }
    /// <summary>
    /// ManagedToolBarPosData storage begins with a CUIPosData, which is destroyed at the same
    /// address.
    /// </summary>
    internal static unsafe void DestroyToolBarPosData(ManagedBootstrap.ManagedToolBarPosData* i)
    {
        DestroyCuiPosData((CUIPosData*)i);
    }
    [DebuggerStepThrough()]
    internal static unsafe void FreeGcHandleBw(GcHandleBw* i)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        handle.Free();
        *(long*)i = 0L;
    }
    [DebuggerStepThrough()]
    internal static unsafe void FreeGcHandleBx(GcHandleBx* i)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        handle.Free();
        *(long*)i = 0L;
    }
    [DebuggerStepThrough()]
    internal static unsafe void FreeGcHandleBz(GcHandleBz* i)
    {
        IntPtr inst = new IntPtr(*(long*)i);
        GCHandle handle = (GCHandle)inst;
        handle.Free();
        *(long*)i = 0L;
    }
}
