/*
 * Connects native callers to the managed Autodesk.Windows UI layer: the application frame host,
 * the application menu, task dialogs, the hideable-dialog settings dictionary and tooltips. It
 * also keeps the module's load, exit-list and lock bookkeeping. Most wrapper types are small
 * blocks from @new whose first pointer-sized slot holds either an implementation pointer or a
 * GCHandle stored as an IntPtr. The thin wrappers read that slot and forward to an implementation
 * function. The frame host, the application menu and the settings dictionary are singletons,
 * created on first request and released by matching finalize calls. Module start-up stores a
 * failure message in a GCHandle before each step, so initializeModule can report which step threw.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using Autodesk.Internal.Windows;
using Autodesk.Private.Windows.ToolBars;
using Autodesk.Windows;
using Autodesk.Windows.ToolBars;

internal unsafe partial class Module1
{
    /// <summary>
    /// GetIcon casts these values directly to char*. The returned pointer therefore carries the
    /// number itself and must never be dereferenced as text.
    /// </summary>
    private const long TASKDLG_ICONNAME_INFO = 65533;
    private const long TASKDLG_ICONNAME_WARN = 65535;
    private const long TASKDLG_ICONNAME_ERROR = 65534;
    private const long TASKDLG_ICONNAME_SHIELD = 65532;

    internal static Native.StaticEntry firstStaticEntry;
    internal static Native.StaticEntry secondStaticEntry;
    /// <summary>
    /// The four progress states each go back to Crt.Progress.State.Uninitialized through their own
    /// reset method further down.
    /// </summary>
    internal static Crt.Progress.State firstProgress;
    internal static bool stateFlag;
    internal static Crt.Progress.State fourthProgress;
    internal static Crt.Progress.State secondProgress;
    /// <summary>
    /// The first defaultAppCleanUpVDllAppExit call sets this to 1 through Interlocked.Exchange, and
    /// any later call then skips cleanup. resetModuleUninitializing puts it back to 0.
    /// </summary>
    internal static int moduleUninitializing;
    /// <summary>
    /// defaultAppCleanUpVDllAppExit tests this for nonzero, so while it is 0 the unload handler
    /// does nothing. resetModuleInitialized clears it.
    /// </summary>
    internal static int moduleInitialized;
    internal static Crt.Progress.State thirdProgress;
    /// <summary>
    /// Capacity of the app-domain exit list in entries. _initatexit_app_domain sets it to 32 for a
    /// 256-byte block.
    /// </summary>
    internal static ulong __exit_list_size_app_domain;
    /// <summary>
    /// _initatexit_app_domain stores the begin and end of the app-domain exit list in encoded form.
    /// Both start at the same encoded address, so an empty list has begin equal to end.
    /// </summary>
    internal static delegate*<void>* __onexitbegin_app_domain;
    internal static delegate*<void>* __onexitend_app_domain;
    /// <summary>
    /// Counts outstanding acquireLock calls. releaseLock clears the lock object when the count
    /// drops back to 0.
    /// </summary>
    internal static int lockRefCount;
    /// <summary>
    /// Raw GCHandle value for the lock, which getLockHandle turns back into a GCHandle. Null means
    /// no handle is stored.
    /// </summary>
    internal static void* lockHandle;

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void @delete(void* memory);

    /// <summary>
    /// Native allocation of size bytes. Callers here test the result for null before constructing
    /// into it, and their try/finally blocks free it again if construction throws.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* @new(ulong size);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int SetWindowPos(HWND__* hWnd, HWND__* hWndInsertAfter, int x, int y, int cx, int cy, uint flags);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int IsWindowVisible(HWND__* hWnd);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ShowWindow(HWND__* hWnd, int nCmdShow);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HICON__* LoadIconW(HINSTANCE__* hInstance, char* iconName);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetVersionExW(_OSVERSIONINFOW* versionInfo);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern long SendMessageW(HWND__* hWnd, uint msg, ulong wParam, long lParam);

    /// <summary>
    /// Bounded wide copy. destinationSize is counted in characters, and the int result is an error
    /// code, not a length.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int wcsncpy_s(char* destination, ulong destinationSize, char* source, ulong count);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HINSTANCE__* LoadLibraryW(char* fileName);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.CStringW* CStringWConstruct(ATL.CStringW* str, char* value);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* CSimpleStringWGetString(ATL.CSimpleStringW* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __CxxUnregisterExceptionObject(void* exceptionObject, int result);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxQueryExceptionSize();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxDetectRethrow(void* exceptionPointers);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxRegisterExceptionObject(void* exceptionPointers, void* storage);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __CxxExceptionFilter(void* exception, void* type, int adjectives, void* buildCatchObject);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void CSimpleStringWDestroy(ATL.CSimpleStringW* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void CStringWDestroy(ATL.CStringW* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ATL.CStringW* CStringWConstruct(ATL.CStringW* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void freeMemory(void* memory);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* allocateMemory(ulong size);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* WideStringCStr(std.WideString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* WideStringConstruct(std.WideString* str, char* value);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* WideStringConstruct(std.WideString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void WideStringDestroy(std.WideString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ExceptionDestroy(std.exception* exception);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.exception* ExceptionConstruct(std.exception* exception, std.exception* other);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* WideStringConstruct(std.WideString* str, std.WideString* other);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* WideStringAssign(std.WideString* str, std.WideString* other);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideStringIterator* WideStringBegin(std.WideString* str, std.WideStringIterator* iterator);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideStringIterator* WideStringEnd(std.WideString* str, std.WideStringIterator* iterator);

    /// <summary>
    /// Returns a one-byte bool. AdGetContextHelpId and AdToolTip_GetToolTip test it before reading
    /// any characters.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool WideStringEmpty(std.WideString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern ulong WideStringFind(std.WideString* str, [MarshalAs(UnmanagedType.U2)] char value, ulong offset);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _invalid_parameter_noinfo();

    /// <summary>
    /// Returns a pointer to the character at index. AdGetContextHelpId reads indexes 0 to 3 through
    /// it, so a prefix it packs needs at least four characters.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* WideStringAt(std.WideString* str, ulong index);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* WideStringAppend(std.WideString* str, [MarshalAs(UnmanagedType.U2)] char value);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int CompareStringW(uint locale, uint flags, char* string1, int count1, char* string2, int count2);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetClassNameW(HWND__* hWnd, char* className, int maxCount);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* GetParent(HWND__* hWnd);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern uint GetWindowContextHelpId(HWND__* hWnd);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern char* WideStringData(std.WideString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.WideString* WideStringAssign(std.WideString* str, char* value);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.AnsiString* AnsiStringConstruct(std.AnsiString* str, sbyte* value);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.exception* ExceptionConstruct(std.exception* exception);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern std.AnsiString* AnsiStringConstruct(std.AnsiString* str, std.AnsiString* other);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void AnsiStringDestroy(std.AnsiString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern sbyte* AnsiStringCStr(std.AnsiString* str);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetCursorPos(tagPOINT* point);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int LoadStringW(HINSTANCE__* hInstance, uint id, char* buffer, int bufferMax);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* LoadResource(HINSTANCE__* hInstance, HRSRC__* resource);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HRSRC__* FindResourceW(HINSTANCE__* hInstance, char* name, char* type);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    [return: MarshalAs(UnmanagedType.U1)]
    public static extern bool WideStringEquals(std.WideString* left, std.WideString* right);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _CxxThrowException(void* exceptionObject, _s__ThrowInfo* throwInfo);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int PtInRect(tagRECT* rect, tagPOINT point);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int GetWindowRect(HWND__* hWnd, tagRECT* rect);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int IsWindowEnabled(HWND__* hWnd);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int IsWindow(HWND__* hWnd);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* WindowFromPoint(tagPOINT point);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern HWND__* ChildWindowFromPointEx(HWND__* hWndParent, tagPOINT point, uint flags);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int ScreenToClient(HWND__* hWnd, tagPOINT* point);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _getFiberPtrId();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _amsg_exit(int code);

    [MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void __security_init_cookie();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void Sleep(uint milliseconds);

    /// <summary>
    /// These module-load exception helpers receive the message last stored through assignHandle.
    /// initializeModule passes the caught exception as innerException.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string message, Exception innerException);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowModuleLoadException(string message);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void abortModuleLoad();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void ThrowNestedModuleLoadException(Exception innerException, Exception nestedException);

    /// <summary>
    /// initializeUninitializer passes defaultAppCleanUpVDllAppExit here so that it runs when the
    /// module unloads.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void RegisterModuleUninitializer(EventHandler handler);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void _cexit();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern int __FrameUnwindFilter(_EXCEPTION_POINTERS* exceptionPointers);

    /// <summary>
    /// _initatexit_m and _initatexit_app_domain keep exit-list addresses only in encoded form.
    /// Reading them back as usable addresses needs _decode_pointer.
    /// </summary>
    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encode_pointer(void* pointer);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _decode_pointer(void* pointer);

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void* _encoded_null();

    [DllImport("", EntryPoint = "", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
    [MethodImpl(MethodImplOptions.Unmanaged)]
    [SuppressUnmanagedCodeSecurity]
    public static extern void terminate();

    /// <summary>
    /// Returns service unchanged and ignores newService.
    /// </summary>
    internal static IAdApplicationFrameService* updateFrameService(IAdApplicationFrameService* service, IAdApplicationFrameService* newService)
    {
        return service;
    }

    internal static void initialize(HWND__* hParent)
    {
        if (pFrameServiceImp == null)
        {
            AdApplicationFrameHost* pHostObject = (AdApplicationFrameHost*)@new(8);
            bool constructed = false;
            try
            {
                if (pHostObject != null)
                    initialize(pHostObject, hParent);
                constructed = true;
            }
            finally
            {
                // constructed turns true only after the initializer returns. This delete therefore
                // runs only on the exception path. The same guard appears in every lazy
                // constructor below.
                if (!constructed)
                    @delete(pHostObject);
            }

            pFrameServiceImp = pHostObject;
        }
    }

    /// <summary>
    /// Returns null until initialize has created the host, and again after finalize.
    /// </summary>
    internal static AdApplicationFrameHost* getInstance()
    {
        return pFrameServiceImp;
    }

    internal static AdApplicationFrameHost* initialize(AdApplicationFrameHost* pHostObject, HWND__* hParent)
    {
        AdApplicationFrameHostImp* pHost = (AdApplicationFrameHostImp*)@new(64);
        bool constructed = false;
        try
        {
            if (pHost != null)
                pHost = initializeHostImp(pHost, hParent);
            constructed = true;
        }
        finally
        {
            if (!constructed)
                @delete(pHost);
        }

        *(AdApplicationFrameHostImp**)pHostObject = pHost;

        return pHostObject;
    }

    internal static void finalize(AdApplicationFrameHost* pHostObject)
    {
        // Tears down the window through finalizeWindow before deleting the implementation. It then
        // nulls the slot and the singleton, so getInstance returns null afterwards and
        // onComponentManagerPropertyChanged does nothing.
        AdApplicationFrameHostImp* pHost = *(AdApplicationFrameHostImp**)pHostObject;

        if (pHost != null)
        {
            finalizeWindow(pHost);

            @delete(pHost);
        }

        *(AdApplicationFrameHostImp**)pHostObject = null;

        pFrameServiceImp = null;
    }

    /// <summary>
    /// From here on, the host methods read the implementation pointer from the host's first slot
    /// and pass it along. They need a host built by initialize and not yet finalized.
    /// </summary>
    internal static void show(AdApplicationFrameHost* pHostObject, bool bShow)
    {
        updateView(*(AdApplicationFrameHostImp**)pHostObject, bShow);
    }

    internal static HWND__* view_getView(AdApplicationFrameHost* pHostObject)
    {
        return getView(*(AdApplicationFrameHostImp**)pHostObject);
    }

    internal static bool view_setOffset(AdApplicationFrameHost* pHostObject, bool bInclude)
    {
        return setOffset(*(AdApplicationFrameHostImp**)pHostObject, bInclude);
    }

    internal static bool view_setMainFrameWidth(AdApplicationFrameHost* pHostObject, double* dWidth, double* dHeight)
    {
        return setMainFrameWidth(*(AdApplicationFrameHostImp**)pHostObject, dWidth, dHeight);
    }

    internal static bool view_setAeroPadding(AdApplicationFrameHost* pHostObject, int nWidth)
    {
        return setAeroPadding(*(AdApplicationFrameHostImp**)pHostObject, nWidth);
    }

    internal static bool view_setMoveArea(AdApplicationFrameHost* pHostObject, tagPOINT* position, tagSIZE* size)
    {
        return setMoveArea(*(AdApplicationFrameHostImp**)pHostObject, position, size);
    }

    internal static bool view_refresh(AdApplicationFrameHost* pHostObject)
    {
        return refresh(*(AdApplicationFrameHostImp**)pHostObject);
    }

    internal static void setAppFrameService(AdApplicationFrameHost* pHostObject, IAdApplicationFrameService* pAppFrameService)
    {
        setAppFrameService(*(AdApplicationFrameHostImp**)pHostObject, pAppFrameService);
    }

    internal static IAdApplicationFrameService* getAppFrameService(AdApplicationFrameHost* pHostObject)
    {
        return getAppFrameService(*(AdApplicationFrameHostImp**)pHostObject);
    }

    internal static void setOffsetQAToolBar(AdApplicationFrameHost* pHostObject, bool bOffset)
    {
        setOffsetQAToolBar(*(AdApplicationFrameHostImp**)pHostObject, bOffset);
    }

    internal static bool isOffsetQAToolBar(AdApplicationFrameHost* pHostObject)
    {
        return isOffsetQAToolbar(*(AdApplicationFrameHostImp**)pHostObject);
    }

    internal static void setQAToolBarVisible(AdApplicationFrameHost* pHostObject, bool bIsVisible)
    {
        setQAToolBarVisible(*(AdApplicationFrameHostImp**)pHostObject, bIsVisible);
    }

    internal static void setGradientQAToolBar(AdApplicationFrameHost* pHostObject, uint topColor, uint bottomColor)
    {
        setGradientQAToolBar(*(AdApplicationFrameHostImp**)pHostObject, topColor, bottomColor);
    }

    internal static void setInfoCenter(AdApplicationFrameHost* pHostObject, uint topColor, uint bottomColor)
    {
        setGradientInfoCenter(*(AdApplicationFrameHostImp**)pHostObject, topColor, bottomColor);
    }

    internal static HWND__* infoCenter_getToolBar(AdApplicationFrameHost* pHostObject)
    {
        return getInfoCenter(*(AdApplicationFrameHostImp**)pHostObject);
    }

    internal static bool infoCenter_getSize(AdApplicationFrameHost* pHostObject, double* dWidth, double* dHeight)
    {
        return getInfoCenterSize(*(AdApplicationFrameHostImp**)pHostObject, dWidth, dHeight);
    }

    internal static void infoCenter_track(AdApplicationFrameHost* pHostObject, bool bTrack)
    {
        setInfoCenterTracking(*(AdApplicationFrameHostImp**)pHostObject, bTrack);
    }

    internal static bool infoCenter_getMaxWidth(AdApplicationFrameHost* pHostObject, double* width)
    {
        return getMaxWidthOfInfoCenter(*(AdApplicationFrameHostImp**)pHostObject, width);
    }

    internal static bool infoCenter_getMinWidth(AdApplicationFrameHost* pHostObject, double* width)
    {
        return getMinWidthOfInfoCenter(*(AdApplicationFrameHostImp**)pHostObject, width);
    }

    internal static void infoCenter_expand(AdApplicationFrameHost* pHostObject, bool bExpand)
    {
        setExpandOfInfoCenter(*(AdApplicationFrameHostImp**)pHostObject, bExpand);
    }

    internal static bool infoCenter_get(AdApplicationFrameHost* pHostObject, bool* bExpanded)
    {
        return getExpandOfInfoCenter(*(AdApplicationFrameHostImp**)pHostObject, bExpanded);
    }

    internal static void appButton_show(AdApplicationFrameHost* pHostObject, bool bVisible)
    {
        setApplicationButtonVisible(*(AdApplicationFrameHostImp**)pHostObject, bVisible);
    }

    internal static void appButton_enable(AdApplicationFrameHost* pHostObject, bool bEnabled)
    {
        setApplicationButtonEnabled(*(AdApplicationFrameHostImp**)pHostObject, bEnabled);
    }

    internal static void frame_enable(AdApplicationFrameHost* pHostObject, bool bEnabled)
    {
        setApplicationFrameEnabled(*(AdApplicationFrameHostImp**)pHostObject, bEnabled);
    }

    internal static void aero_enable(AdApplicationFrameHost* pHostObject, bool bEnabled)
    {
        setVistaCompositionEnabled(*(AdApplicationFrameHostImp**)pHostObject, bEnabled);
    }

    internal static void frame_show(AdApplicationFrameHost* pHostObject, bool bVisible)
    {
        setApplicationFrameVisible(*(AdApplicationFrameHostImp**)pHostObject, bVisible);
    }

    internal static void activate(AdApplicationFrameHost* pHostObject, bool bActive)
    {
        setActive(*(AdApplicationFrameHostImp**)pHostObject, bActive);
    }

    internal static bool processHelp(AdApplicationFrameHost* pHostObject)
    {
        return processHelp(*(AdApplicationFrameHostImp**)pHostObject);
    }

    /// <summary>
    /// Any change to the watched collection refreshes the frame; sender and the event details are
    /// not read.
    /// </summary>
    internal static void onCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        refreshFrame();
    }

    /// <summary>
    /// Keeps an IsVisible watch on the RibbonItem entries currently in the collection, and skips
    /// entries of other types. Old items are detached before new ones are attached. On a replace
    /// that lists the same item in both, the item therefore ends with one handler instead of none.
    /// Null args are ignored.
    /// </summary>
    internal static void onItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        if (e != null)
        {
            if (e.OldItems != null)
            {
                for (int i = 0; i < e.OldItems.Count; i++)
                {
                    RibbonItem item = e.OldItems[i] as RibbonItem;
                    if (item != null)
                        item.PropertyChanged -= new PropertyChangedEventHandler(onItemPropertyChanged);
                }
            }

            if (e.NewItems != null)
            {
                for (int i = 0; i < e.NewItems.Count; i++)
                {
                    RibbonItem item = e.NewItems[i] as RibbonItem;
                    if (item != null)
                        item.PropertyChanged += new PropertyChangedEventHandler(onItemPropertyChanged);
                }
            }
        }
    }

    /// <summary>
    /// Refreshes the frame only when the changed property is IsVisible. Other property names, and
    /// null args, are ignored.
    /// </summary>
    internal static void onItemPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        if (args != null && args.PropertyName == "IsVisible")
        {
            refreshFrame();
        }
    }

    /// <summary>
    /// Does nothing until the frame host exists. When a new Ribbon is set, its OffsetTabs is copied
    /// from the host's quick-access offset flag. On a location change, the host is shown only when
    /// the toolbar sits above the ribbon and is visible, and then the frame is refreshed. With no
    /// QuickAccessToolBar, the location change has no effect. args must not be null.
    /// </summary>
    internal static void onComponentManagerPropertyChanged(object sender, PropertyChangedEventArgs args)
    {
        AdApplicationFrameHost* pHostObject = getInstance();

        if (pHostObject != null)
        {
            if (args.PropertyName == "Ribbon" && ComponentManager.Ribbon != null)
            {
                ComponentManager.Ribbon.OffsetTabs = isOffsetQAToolBar(pHostObject);
            }
            else if (args.PropertyName == "QuickAccessToolBarLocation")
            {
                QuickAccessToolBarSource quickAccessToolBar = ComponentManager.QuickAccessToolBar;
                if (quickAccessToolBar != null)
                {
                    bool isAboveRibbon = ComponentManager.QuickAccessToolBarLocation == QuickAccessToolBarLocation.AboveRibbon && quickAccessToolBar.IsVisible;

                    show(pHostObject, isAboveRibbon);

                    refreshFrame();
                }
            }
        }
    }

    /// <summary>
    /// Each uint is unpacked with red in the low byte, green in the next and blue in the third. The
    /// top byte is dropped and alpha is always 255. For 0x00FF8040, red is 0x40, green 0x80 and
    /// blue 0xFF. pHost is not used.
    /// </summary>
    internal static void setGradientQAToolBar(AdApplicationFrameHostImp* pHost, uint topColor, uint bottomColor)
    {
        System.Windows.Media.Color top = System.Windows.Media.Color.FromArgb(255, (byte)topColor, (byte)(topColor >> 8), (byte)(topColor >> 16));
        System.Windows.Media.Color bottom = System.Windows.Media.Color.FromArgb(255, (byte)bottomColor, (byte)(bottomColor >> 8), (byte)(bottomColor >> 16));

        ComponentManager.SetQuickAccessToolBarGradientBrush(top, bottom);
    }

    /// <summary>
    /// Unpacks both colours in the same byte order as setGradientQAToolBar, then sends the pair to
    /// the info-center brush instead.
    /// </summary>
    internal static void setGradientInfoCenter(AdApplicationFrameHostImp* pHost, uint topColor, uint bottomColor)
    {
        System.Windows.Media.Color top = System.Windows.Media.Color.FromArgb(255, (byte)topColor, (byte)(topColor >> 8), (byte)(topColor >> 16));
        System.Windows.Media.Color bottom = System.Windows.Media.Color.FromArgb(255, (byte)bottomColor, (byte)(bottomColor >> 8), (byte)(bottomColor >> 16));

        ComponentManager.SetInfoCenterGradientBrush(top, bottom);
    }

    /// <summary>
    /// Returns null while there is no InfoCenterToolBarHost. Otherwise it returns the host's window
    /// handle as a native pointer.
    /// </summary>
    internal static HWND__* getInfoCenter(AdApplicationFrameHostImp* pHost)
    {
        if (ComponentManager.InfoCenterToolBarHost == null)
            return null;

        IntPtr handle = ComponentManager.InfoCenterToolBarHost.Handle;

        return (HWND__*)handle.ToPointer();
    }

    /// <summary>
    /// Writes 0 first, so width holds a defined value even on failure. Returns false when there is
    /// no info-center toolbar. width must point to writable memory.
    /// </summary>
    internal static bool getMaxWidthOfInfoCenter(AdApplicationFrameHostImp* pHost, double* width)
    {
        *width = 0d;

        ToolBarControl toolBar = ComponentManager.InfoCenterToolBar;
        if (toolBar != null)
        {
            *width = toolBar.MaxWidth;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Follows the same pattern as the maximum: 0 and false without a toolbar, MinWidth and true
    /// with one.
    /// </summary>
    internal static bool getMinWidthOfInfoCenter(AdApplicationFrameHostImp* pHost, double* width)
    {
        *width = 0d;

        ToolBarControl toolBar = ComponentManager.InfoCenterToolBar;
        if (toolBar != null)
        {
            *width = toolBar.MinWidth;
            return true;
        }

        return false;
    }

    /// <summary>
    /// The expanded state is read from whether the last item of the toolbar source is enabled. With
    /// no toolbar, or a toolbar without a source, it returns false and leaves bExpanded untouched.
    /// The source must hold at least one item.
    /// </summary>
    internal static bool getExpandOfInfoCenter(AdApplicationFrameHostImp* pHost, bool* bExpanded)
    {
        ToolBarControl toolBar = ComponentManager.InfoCenterToolBar;
        ToolBarSource source = toolBar != null ? toolBar.Source : null;

        if (source == null)
            return false;

        Collection<RibbonItem> items = source.Items;
        RibbonItem lastItem = items[items.Count - 1];

        *bExpanded = lastItem.IsEnabled;

        return true;
    }

    /// <summary>
    /// These setters ignore pHost and write straight to ComponentManager properties. They change
    /// the shared state whichever host is passed.
    /// </summary>
    internal static void setApplicationButtonVisible(AdApplicationFrameHostImp* pHost, bool bVisible)
    {
        ComponentManager.IsApplicationButtonVisible = bVisible;
    }

    internal static void setApplicationButtonEnabled(AdApplicationFrameHostImp* pHost, bool bEnabled)
    {
        ComponentManager.IsApplicationButtonEnabled = bEnabled;
    }

    internal static void setApplicationFrameEnabled(AdApplicationFrameHostImp* pHost, bool bEnabled)
    {
        ComponentManager.IsApplicationFrameEnabled = bEnabled;
    }

    internal static void setVistaCompositionEnabled(AdApplicationFrameHostImp* pHost, bool bEnabled)
    {
        ComponentManager.IsVistaCompositionEnabled = bEnabled;
    }

    /// <summary>
    /// Returns whatever ComponentManager.ProcessHelp reports; pHost is not used.
    /// </summary>
    internal static bool processHelp(AdApplicationFrameHostImp* pHost)
    {
        return ComponentManager.ProcessHelp();
    }

    internal static void setActive(AdApplicationFrameHostImp* pHost, bool bActive)
    {
        ComponentManager.IsApplicationActive = bActive;
    }

    /// <summary>
    /// The root's first slot holds a GCHandle as an IntPtr. The handle is freed and the slot
    /// zeroed. A second call would then convert a zero IntPtr, which throws instead of freeing
    /// twice. The other FrameRoot overloads below work the same way.
    /// </summary>
    [DebuggerStepThrough]
    internal static void freeHandle(FrameRootA* value)
    {
        IntPtr intPtr = *(IntPtr*)value;

        GCHandle gcHandle = (GCHandle)intPtr;

        gcHandle.Free();

        *(IntPtr*)value = IntPtr.Zero;
    }

    [DebuggerStepThrough]
    internal static void freeHandle(FrameRootB* value)
    {
        IntPtr intPtr = *(IntPtr*)value;

        GCHandle handle = (GCHandle)intPtr;

        handle.Free();

        *(IntPtr*)value = IntPtr.Zero;
    }

    [DebuggerStepThrough]
    internal static void freeHandle(FrameRootC* value)
    {
        IntPtr intPtr = *(IntPtr*)value;

        GCHandle gcHandle = (GCHandle)intPtr;

        gcHandle.Free();

        *(IntPtr*)value = IntPtr.Zero;
    }

    [DebuggerStepThrough]
    internal static void freeHandle(FrameRootD* value)
    {
        IntPtr intPtr = *(IntPtr*)value;

        GCHandle gcHandle = (GCHandle)intPtr;

        gcHandle.Free();

        *(IntPtr*)value = IntPtr.Zero;
    }

    [DebuggerStepThrough]
    internal static void freeHandle(FrameRootE* value)
    {
        IntPtr intPtr = *(IntPtr*)value;

        GCHandle handle = (GCHandle)intPtr;

        handle.Free();

        *(IntPtr*)value = IntPtr.Zero;
    }

    /// <summary>
    /// Builds the menu singleton on first use: an 8-byte block whose slot is filled by
    /// initialize(AdApplicationMenu*), which also subscribes the menu event handlers. If the
    /// initializer throws, the block is freed and the singleton stays null for a retry. Later calls
    /// return the same pointer.
    /// </summary>
    internal static AdApplicationMenu* AdApplicationMenu_getInstance()
    {
        if (pAdApplicationMenu == null)
        {
            AdApplicationMenu* pHostObject = (AdApplicationMenu*)@new(8);
            bool constructed = false;
            try
            {
                if (pHostObject != null)
                    initialize(pHostObject);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    @delete(pHostObject);
            }

            pAdApplicationMenu = pHostObject;
        }

        return pAdApplicationMenu;
    }

    /// <summary>
    /// Unsubscribes the handlers through freeHandle before deleting the implementation, then
    /// deletes the outer block and clears the singleton. With no instance it only sets the field to
    /// null again.
    /// </summary>
    internal static void AdApplicationMenu_finalizeInstance()
    {
        AdApplicationMenu* pMenu = pAdApplicationMenu;

        if (pAdApplicationMenu != null)
        {
            AdApplicationMenuImp* pHost = *(AdApplicationMenuImp**)pAdApplicationMenu;

            if (pHost != null)
            {
                freeHandle(pHost);

                @delete(pHost);
            }

            *(AdApplicationMenuImp**)pMenu = null;

            @delete(pMenu);
        }

        pAdApplicationMenu = null;
    }

    /// <summary>
    /// Allocates a 16-byte implementation, lets allocateHandle zero its first slot and subscribe
    /// the events, then stores it in the outer block. If the allocation returns null, null is
    /// stored and nothing is subscribed.
    /// </summary>
    internal static AdApplicationMenu* initialize(AdApplicationMenu* pHostObject)
    {
        AdApplicationMenuImp* pHost = (AdApplicationMenuImp*)@new(16);
        bool constructed = false;
        try
        {
            if (pHost != null)
                pHost = allocateHandle(pHost);
            constructed = true;
        }
        finally
        {
            if (!constructed)
                @delete(pHost);
        }

        *(AdApplicationMenuImp**)pHostObject = pHost;

        return pHostObject;
    }

    /// <summary>
    /// Releases the implementation the same way AdApplicationMenu_finalizeInstance does. It leaves
    /// the outer block and the pAdApplicationMenu field as they are.
    /// </summary>
    internal static void finalize(AdApplicationMenu* pHostObject)
    {
        AdApplicationMenuImp* pHost = *(AdApplicationMenuImp**)pHostObject;

        if (pHost != null)
        {
            freeHandle(pHost);

            @delete(pHost);
        }

        *(AdApplicationMenuImp**)pHostObject = null;
    }

    internal static bool isVisible(AdApplicationMenu* pHostObject)
    {
        return isVisible(*(AdApplicationMenuImp**)pHostObject);
    }

    internal static void show(AdApplicationMenu* pHostObject, bool bShow)
    {
        show(*(AdApplicationMenuImp**)pHostObject, bShow);
    }

    internal static void setPosition(AdApplicationMenu* pHostObject, tagPOINT* pos, tagSIZE* size)
    {
        setPosition(*(AdApplicationMenuImp**)pHostObject, pos, size);
    }

    /// <summary>
    /// Zeroes the first slot, then subscribes to the menu's opening and closing and adds the
    /// one-shot KeyTipsOpening handler. Each call adds another set of subscriptions, so each call
    /// must be matched by one freeHandle.
    /// </summary>
    internal static AdApplicationMenuImp* allocateHandle(AdApplicationMenuImp* pHostObject)
    {
        *(IntPtr*)pHostObject = IntPtr.Zero;

        ComponentManager.ApplicationMenu.Opening += new EventHandler<EventArgs>(initializeXP);

        ComponentManager.ApplicationMenu.Closing += new EventHandler<EventArgs>(uninitializeXP);

        ComponentManager.KeyTipsOpening += new EventHandler(initializeVista);

        return pHostObject;
    }

    /// <summary>
    /// Removes the handlers that allocateHandle added, plus cleanXP from the key-tip popup, which
    /// initializeVista may have attached. Removal works with fresh delegate objects because
    /// delegates for the same static method compare equal.
    /// </summary>
    internal static void freeHandle(AdApplicationMenuImp* pHostObject)
    {
        ComponentManager.ApplicationMenu.Opening -= new EventHandler<EventArgs>(initializeXP);

        ComponentManager.ApplicationMenu.Closing -= new EventHandler<EventArgs>(uninitializeXP);

        ComponentManager.KeyTipsOpening -= new EventHandler(initializeVista);

        ComponentManager.Settings.ApplicationButtonKeyTipPopup.Opened -= new EventHandler(cleanXP);
    }

    /// <summary>
    /// Runs on the first KeyTipsOpening after allocateHandle. It attaches cleanXP to the popup's
    /// Opened event and then unsubscribes itself, so the attachment happens once per
    /// allocateHandle.
    /// </summary>
    internal static void initializeVista(object sender, EventArgs args)
    {
        ComponentManager.Settings.ApplicationButtonKeyTipPopup.Opened += new EventHandler(cleanXP);

        ComponentManager.KeyTipsOpening -= new EventHandler(initializeVista);
    }

    /// <summary>
    /// Reads and sets the open state of the shared ApplicationMenu; the implementation pointer is
    /// not used.
    /// </summary>
    internal static bool isVisible(AdApplicationMenuImp* pHostObject)
    {
        return ComponentManager.ApplicationMenu.IsOpen;
    }

    internal static void show(AdApplicationMenuImp* pHostObject, bool bShow)
    {
        ComponentManager.ApplicationMenu.IsOpen = bShow;
    }

    /// <summary>
    /// Hands out the managed icon's native handle without copying it. The pointer stays valid only
    /// while icon is alive and not disposed.
    /// </summary>
    internal static HICON__* GetIcon(System.Drawing.Icon icon)
    {
        IntPtr handle = icon.Handle;
        return (HICON__*)handle.ToPointer();
    }

    /// <summary>
    /// Returns 1 for a null pointer or one whose first character is the terminator, and 0
    /// otherwise, as an int flag rather than a bool.
    /// </summary>
    internal static int IsNullOrEmpty(char* pszStr)
    {
        return (pszStr == null || *pszStr == '\0') ? 1 : 0;
    }

    /// <summary>
    /// Managed counterpart: 1 for null or an empty string, 0 otherwise. A string of only whitespace
    /// counts as content.
    /// </summary>
    internal static int IsNullOrEmpty(string str)
    {
        return (str == null || str == "") ? 1 : 0;
    }

    /// <summary>
    /// Copies characters up to the first terminator. A null pointer yields an empty string rather
    /// than an exception.
    /// </summary>
    internal static string WcharToString(char* value)
    {
        return new string(value);
    }

    internal static CAdTaskDialogVerificationHandler* AdGetTaskDialogVerificationHandler()
    {
        return AdGetTaskDialogVerificationHandlerImp();
    }

    /// <summary>
    /// Creates the settings dictionary singleton on first use. The inner overload allocates a
    /// GCHandle with a null target, and this method then points that handle at
    /// TaskDialog.HideableDialogSettingsDictionary. From then on, every lookup through the
    /// singleton works on that one shared managed dictionary. If the inner call throws, its 8-byte
    /// block is freed and the singleton stays null.
    /// </summary>
    internal static CAdHideableDialogSettingsDictionary* AdCreateHideableDialogSettingsDictionary()
    {
        if (pAdCreateHideableDialogSettingsDictionary == null)
        {
            CAdHideableDialogSettingsDictionary* hideableDialogSettingsDictionaryObject = (CAdHideableDialogSettingsDictionary*)@new(8);
            CAdHideableDialogSettingsDictionary* result = null;
            bool constructed = false;
            try
            {
                if (hideableDialogSettingsDictionaryObject != null)
                    result = AdCreateHideableDialogSettingsDictionary(hideableDialogSettingsDictionaryObject);
                constructed = true;
            }
            finally
            {
                if (!constructed)
                    @delete(hideableDialogSettingsDictionaryObject);
            }

            pAdCreateHideableDialogSettingsDictionary = result;

            // The outer block's first slot holds the implementation pointer. The implementation's
            // first slot in turn holds the GCHandle as an IntPtr.
            CAdImpHideableDialogSettingsDictionary* pAdImpHideableDialogSettingsDictionary = *(CAdImpHideableDialogSettingsDictionary**)result;
            HideableDialogSettingsDictionary hideableDialogSettingsDictionary = Autodesk.Windows.TaskDialog.HideableDialogSettingsDictionary;

            IntPtr value = *(IntPtr*)pAdImpHideableDialogSettingsDictionary;
            GCHandle gcHandle = (GCHandle)value;

            gcHandle.Target = hideableDialogSettingsDictionary;
        }

        return pAdCreateHideableDialogSettingsDictionary;
    }

    /// <summary>
    /// Always returns 1. A null pointer sets the title to an empty string.
    /// </summary>
    internal static int AdSetDefaultWindowTitle(char* pszTitle)
    {
        Autodesk.Windows.TaskDialog.DefaultWindowTitle = new string(pszTitle);

        return 1;
    }

    /// <summary>
    /// Wraps hIcon in a managed Icon for TaskDialog.DefaultWindowIcon and returns 1 whatever handle
    /// is passed.
    /// </summary>
    internal static int AdSetDefaultWindowIcon(HICON__* hIcon)
    {
        Autodesk.Windows.TaskDialog.DefaultWindowIcon = System.Drawing.Icon.FromHandle((IntPtr)hIcon);

        return 1;
    }

    internal static int TaskDialog_show(CAdImpTaskDialog* pTaskDlg,
        HWND__* hParent,
        bool* bVerificationFlagChecked,
        int* nRadioButtonResult)
    {
        return TaskDialog_showImp(pTaskDlg,
            hParent,
            bVerificationFlagChecked,
            nRadioButtonResult);
    }

    /// <summary>
    /// Looks up the entry by id. If it exists, its Title is replaced with a managed copy of
    /// pszValue and the method returns true. An unknown id returns false and changes nothing. The
    /// handle target is cast to Dictionary&lt;string, HideableDialogSettings&gt;, so the shared
    /// object must be one. A null pszValue stores an empty string.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_updateSetting(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        string strValue;

        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        HideableDialogSettings setting = null;

        if (!((Dictionary<string, HideableDialogSettings>)gcHandle.Target).TryGetValue(key, out setting))
            return false;

        strValue = new string(pszValue);

        setting.Title = strValue;

        return true;
    }

    /// <summary>
    /// Uses the same lookup as the Title update; on a hit it sets Category.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_updateCategory(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        string strValue;

        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        HideableDialogSettings setting = null;

        if (!((Dictionary<string, HideableDialogSettings>)gcHandle.Target).TryGetValue(key, out setting))
            return false;

        strValue = new string(pszValue);

        setting.Category = strValue;

        return true;
    }

    /// <summary>
    /// Uses the same lookup; on a hit it sets Application.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_updateAppName(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        string strValue;

        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        HideableDialogSettings setting = null;

        if (!((Dictionary<string, HideableDialogSettings>)gcHandle.Target).TryGetValue(key, out setting))
            return false;

        strValue = new string(pszValue);

        setting.Application = strValue;

        return true;
    }

    /// <summary>
    /// Uses the same lookup; on a hit it sets Preview.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_updatePreview(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        string strValue;

        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        HideableDialogSettings setting = null;

        if (!((Dictionary<string, HideableDialogSettings>)gcHandle.Target).TryGetValue(key, out setting))
            return false;

        strValue = new string(pszValue);

        setting.Preview = strValue;

        return true;
    }

    /// <summary>
    /// Returns the stored Result, or 0 for an unknown id. A 0 alone cannot tell a missing entry
    /// from a stored 0; the contains method tells them apart.
    /// </summary>
    internal static int AdCreateHideableDialogSettingsDictionary_getResult(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId)
    {
        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        HideableDialogSettings setting = null;

        if (!((Dictionary<string, HideableDialogSettings>)gcHandle.Target).TryGetValue(key, out setting))
            return 0;

        return setting.Result;
    }

    /// <summary>
    /// Stores nResult on an existing entry and returns true. An unknown id returns false, and no
    /// entry is created.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_setResult(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId,
        int nResult)
    {
        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        HideableDialogSettings setting = null;

        if (!((Dictionary<string, HideableDialogSettings>)gcHandle.Target).TryGetValue(key, out setting))
            return false;

        setting.Result = nResult;

        return true;
    }

    /// <summary>
    /// A null pszId becomes an empty key and is looked up like any other key.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_contains(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId)
    {
        string key = new string(pszId);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        return ((Dictionary<string, HideableDialogSettings>)gcHandle.Target).ContainsKey(key);
    }

    /// <summary>
    /// Returns false for a null or empty id before touching the dictionary. Each optional text is
    /// copied only when it is non-null and non-empty, so empty inputs leave the new entry's
    /// defaults unchanged. Here the handle target is cast to HideableDialogSettingsDictionary,
    /// while the lookups cast it to Dictionary&lt;string, HideableDialogSettings&gt;. The shared
    /// object must satisfy both casts.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_add(CAdImpHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszTitle,
        char* pszCategory,
        char* pszAppName,
        char* pszPreview)
    {
        if (pszId == null || *pszId == '\0')
            return false;

        HideableDialogSettings setting = new HideableDialogSettings();

        setting.Id = new string(pszId);

        if (pszTitle != null && *pszTitle != '\0')
        {
            setting.Title = new string(pszTitle);
        }

        if (pszCategory != null && *pszCategory != '\0')
        {
            setting.Category = new string(pszCategory);
        }

        if (pszAppName != null && *pszAppName != '\0')
        {
            setting.Application = new string(pszAppName);
        }

        if (pszPreview != null && *pszPreview != '\0')
        {
            setting.Preview = new string(pszPreview);
        }

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        ((HideableDialogSettingsDictionary)gcHandle.Target).Add(setting);

        return true;
    }

    /// <summary>
    /// Builds a new managed TaskDialog and fills it, via TaskDialog_copy, from the native
    /// implementation held in taskDlg's first slot. It then adds the dialog and returns true.
    /// </summary>
    internal static bool AdCreateHideableDialogSettingsDictionary_add(CAdImpHideableDialogSettingsDictionary* pDict, CAdTaskDialog* taskDlg)
    {
        Autodesk.Windows.TaskDialog pTaskDlg = new Autodesk.Windows.TaskDialog();

        TaskDialog_copy(*(CAdImpTaskDialog**)taskDlg, pTaskDlg);

        IntPtr value = *(IntPtr*)pDict;
        GCHandle gcHandle = (GCHandle)value;

        ((HideableDialogSettingsDictionary)gcHandle.Target).Add(pTaskDlg);

        return true;
    }

    /// <summary>
    /// Maps the four listed icons to their integer names; any other value returns null.
    /// </summary>
    internal static char* GetIcon(TaskDialogIcon val)
    {
        if (val == TaskDialogIcon.Information)
        {
            return (char*)TASKDLG_ICONNAME_INFO;
        }
        if (val == TaskDialogIcon.Warning)
        {
            return (char*)TASKDLG_ICONNAME_WARN;
        }
        if (val == TaskDialogIcon.Error)
        {
            return (char*)TASKDLG_ICONNAME_ERROR;
        }
        if (val == TaskDialogIcon.Shield)
        {
            return (char*)TASKDLG_ICONNAME_SHIELD;
        }

        return null;
    }

    /// <summary>
    /// Loads val from hInstance. Returns null instead of throwing when LoadIconW finds no icon.
    /// </summary>
    internal static System.Drawing.Icon GetIconFromResource(char* val, HINSTANCE__* hInstance)
    {
        HICON__* hIcon = LoadIconW(hInstance, val);

        if (hIcon == null)
        {
            return null;
        }

        System.Drawing.Icon icon = System.Drawing.Icon.FromHandle((IntPtr)hIcon);

        return icon;
    }

    /// <summary>
    /// obj carries the native dialog address as a boxed long, and unboxing it needs exactly a boxed
    /// long. A zero address ends the callback with false.
    /// </summary>
    internal static bool TaskDialogCallbackXp(ActiveTaskDialog dlg,
        TaskDialogCallbackArgs args,
        object obj)
    {
        CAdImpTaskDialog* pTaskDlg = (CAdImpTaskDialog*)(long)obj;

        if (pTaskDlg == null)
            return false;

        return TaskDialogCallback(pTaskDlg, dlg, args);
    }

    /// <summary>
    /// lpRefData holds the native dialog address. Zero returns a negative failure code. Otherwise
    /// the shared TaskDialogCallback decides, and its true becomes 1 and its false 0.
    /// </summary>
    internal static int TaskDialogCallbackVista(HWND__* hwnd, uint msg, ulong wParam, long lParam, long lpRefData)
    {
        if (lpRefData == 0)
            return unchecked((int)0x80004003);

        if (TaskDialogCallback((CAdImpTaskDialog*)lpRefData, hwnd, msg, wParam, lParam))
            return 1;

        return 0;
    }

    /// <summary>
    /// Frees the dialog root's GCHandle and zeroes the slot, the same way the FrameRoot freeHandle
    /// overloads do.
    /// </summary>
    [DebuggerStepThrough]
    internal static void cleanupObject(TaskDialogRoot* gcp)
    {
        IntPtr value = *(IntPtr*)gcp;
        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Free();

        *(IntPtr*)gcp = IntPtr.Zero;
    }

    /// <summary>
    /// Turns a context id into a help id. Only the low 16 bits decide whether the id is reserved,
    /// and reserved ids skip the prefix mixing.
    /// </summary>
    internal static ulong AdGetContextHelpId(ulong dwContextId, std.WideString* contextHelpPrefix)
    {
        ushort contextId = (ushort)dwContextId;
        bool isReservedId = false;

        // contextId - 1 is compared as unsigned, so 0 wraps to a huge value and fails, and only 1
        // through 9 pass. Such an id is rebuilt from its low 16 bits with bit 31 set: 0x00050003
        // becomes 0x80000003.
        if ((uint)(contextId - 1) <= 8u)
        {
            dwContextId = contextId | 0x80000000ul;
            isReservedId = true;
        }

        ulong helpId = dwContextId;

        // Otherwise, a non-empty prefix is packed from its first four characters, each ORed in
        // after an 8-bit shift, and XORed with the full id. Prefix "ABCD" packs to 0x41424344, and
        // with id 0x1234 the result is 0x41425170. An empty prefix leaves the id unchanged.
        if (!isReservedId && !WideStringEmpty(contextHelpPrefix))
        {
            uint prefixCode = *WideStringAt(contextHelpPrefix, 0);
            prefixCode = (prefixCode << 8) | *WideStringAt(contextHelpPrefix, 1);
            prefixCode = (prefixCode << 8) | *WideStringAt(contextHelpPrefix, 2);
            prefixCode = (prefixCode << 8) | *WideStringAt(contextHelpPrefix, 3);

            helpId = prefixCode ^ dwContextId;
        }

        return helpId;
    }

    /// <summary>
    /// Returns 1 without reading any argument or changing any state.
    /// </summary>
    internal static int AdToolTip_init(AdImpToolTip* pAdToolTip, HWND__* hParentWnd, uint dwStyle)
    {
        return 1;
    }

    /// <summary>
    /// Reads and writes the static tooltip flag; setToolTipsFlag further down forwards here.
    /// </summary>
    internal static int AdToolTip_getToolTipsFlag()
    {
        return s_bToolTipsFlag;
    }

    internal static void AdToolTip_setToolTipsFlag(int bToolTipsFlag)
    {
        s_bToolTipsFlag = bToolTipsFlag;
    }

    /// <summary>
    /// Returns null for empty content, so no tooltip text is produced. Otherwise it returns a
    /// managed copy of the text. pAdToolTip and hwnd are not used.
    /// </summary>
    internal static object AdToolTip_GetToolTip(AdImpToolTip* pAdToolTip, std.WideString* strContent, HWND__* hwnd)
    {
        if (WideStringEmpty(strContent))
            return null;

        return new string(WideStringCStr(strContent));
    }

    /// <summary>
    /// Getter and setter for the static delay value. getDelayTime and setDelayTime further down
    /// forward here.
    /// </summary>
    internal static uint AdToolTip_getDelayTime()
    {
        return s_nDelay;
    }

    internal static void AdToolTip_setDelayTime(uint nDelay)
    {
        s_nDelay = nDelay;
    }

    /// <summary>
    /// Frees the tooltip root's handle and zeroes the slot, like the other roots.
    /// </summary>
    [DebuggerStepThrough]
    internal static void freeHandle(ToolTipRoot* gcp)
    {
        IntPtr value = *(IntPtr*)gcp;
        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Free();

        *(IntPtr*)gcp = IntPtr.Zero;
    }

    /// <summary>
    /// Retargets the existing handle instead of allocating a new one. The slot must already hold a
    /// live GCHandle, and the previous target is dropped.
    /// </summary>
    [DebuggerStepThrough]
    internal static ToolTipRoot* assignHandle(ToolTipRoot* gcp, Autodesk.Internal.Windows.ToolTip obj)
    {
        IntPtr value = *(IntPtr*)gcp;
        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Target = obj;

        return gcp;
    }

    /// <summary>
    /// Casts the handle target back. It is null while nothing has been assigned, and the cast
    /// throws if the target is of another type.
    /// </summary>
    internal static Autodesk.Internal.Windows.ToolTip getHandle(ToolTipRoot* gcp)
    {
        IntPtr value = *(IntPtr*)gcp;

        GCHandle gcHandle = (GCHandle)value;

        return (Autodesk.Internal.Windows.ToolTip)gcHandle.Target;
    }

    [DebuggerStepThrough]
    internal static void freeHandle(TimerMgrRoot* gcp)
    {
        IntPtr value = *(IntPtr*)gcp;

        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Free();

        *(IntPtr*)gcp = IntPtr.Zero;
    }

    /// <summary>
    /// Works like the tooltip assignHandle: the existing handle in the slot is retargeted to
    /// pTimerMgrObj.
    /// </summary>
    [DebuggerStepThrough]
    internal static TimerMgrRoot* assignHandle(TimerMgrRoot* gcp, TimerMgr pTimerMgrObj)
    {
        IntPtr value = *(IntPtr*)gcp;

        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Target = pTimerMgrObj;

        return gcp;
    }

    internal static TimerMgr getHandle(TimerMgrRoot* gcp)
    {
        IntPtr value = *(IntPtr*)gcp;

        GCHandle gcHandle = (GCHandle)value;

        return (TimerMgr)gcHandle.Target;
    }

    /// <summary>
    /// Frees the node that the holder's first slot points to. The slot keeps the old address
    /// afterwards.
    /// </summary>
    internal static void DeleteMyNode(std.TipNodeHolder* holder)
    {
        @delete(*(void**)holder);
    }

    /// <summary>
    /// Treats the node's first field as its link pointer and returns its address, so a write
    /// through the result relinks the node.
    /// </summary>
    internal static std.TipTree._Node** _getTheNextPtr(std.TipTree._Node* _Pnode)
    {
        return (std.TipTree._Node**)_Pnode;
    }

    /// <summary>
    /// Only the block at _Ptr is freed; allocator and count are not read.
    /// </summary>
    internal static void deallocateNode(std.TipNodeAllocator* allocator, std.TipTree._Node* _Ptr, ulong count)
    {
        @delete(_Ptr);
    }

    internal static std.TipMap.const_iterator* constructIterator(std.TipMap.const_iterator* iterator)
    {
        initializeIterator(iterator);
        return iterator;
    }

    /// <summary>
    /// Reinterprets the stored value pointer as a key pointer, which relies on the key being the
    /// value's first field.
    /// </summary>
    internal static TIP_MAP_KEY* applyMapVal(std.TipMapValue* _Val)
    {
        return (TIP_MAP_KEY*)_Val;
    }

    /// <summary>
    /// Allocates an 8-byte block whose only field points back at _Tree, then stores that block in
    /// the tree's first slot. If the allocation fails, the slot gets null. _Parg and _Al are not
    /// used.
    /// </summary>
    internal static std.TipTree* makeIteratorNode(std.TipTree* _Tree, TIP_KEY_COMP* _Parg, std.TipTreeAllocator* _Al)
    {
        void* memory = @new(8);
        std._Aux_cont* proxy = null;

        if (memory != null)
        {
            *(std.TipTree**)memory = _Tree;
            proxy = (std._Aux_cont*)memory;
        }

        *(std._Aux_cont**)_Tree = proxy;

        return _Tree;
    }

    /// <summary>
    /// Swaps two bytes through a temporary. When both pointers are the same address, nothing is
    /// done.
    /// </summary>
    internal static void iter_swap(sbyte* _Left, sbyte* _Right)
    {
        if (_Left != _Right)
        {
            sbyte sb_tmp = *_Left;

            *_Left = *_Right;

            *_Right = sb_tmp;
        }
    }

    /// <summary>
    /// Takes two pointers and does nothing with them; no memory is freed.
    /// </summary>
    internal static void @delete(void* _P1, void* _P2)
    {
    }

    /// <summary>
    /// Returns the shared settings dictionary, creating it on first use.
    /// </summary>
    internal static CAdHideableDialogSettingsDictionary* getDictionaryInstance()
    {
        return AdCreateHideableDialogSettingsDictionary();
    }

    internal static int setTitle(char* pszTitle)
    {
        return AdSetDefaultWindowTitle(pszTitle);
    }

    /// <summary>
    /// With a null module, LoadIconW looks the name up among system icons. If no icon is found, 0
    /// is returned and the default window icon stays as it was.
    /// </summary>
    internal static int setIcon(char* lpIconName)
    {
        HICON__* hIcon = LoadIconW(null, lpIconName);

        if (hIcon == null)
        {
            return 0;
        }

        return AdSetDefaultWindowIcon(hIcon);
    }

    /// <summary>
    /// Works like the overload above, but looks the name up in hInstance.
    /// </summary>
    internal static int setIcon(char* lpIconName, HINSTANCE__* hInstance)
    {
        HICON__* hIcon = LoadIconW(hInstance, lpIconName);

        if (hIcon == null)
        {
            return 0;
        }

        return AdSetDefaultWindowIcon(hIcon);
    }

    internal static int setIcon(HICON__* hIcon)
    {
        return AdSetDefaultWindowIcon(hIcon);
    }

    /// <summary>
    /// Allocates the 256-byte implementation, lets TaskDialog_init set it up given the outer
    /// object, and stores it in the outer object's first slot. If TaskDialog_init throws, the block
    /// is freed. If the allocation returns null, null is stored.
    /// </summary>
    internal static CAdTaskDialog* create(CAdTaskDialog* pTaskDialogObject)
    {
        CAdImpTaskDialog* pTaskDialogImp = (CAdImpTaskDialog*)@new(256);
        bool constructed = false;
        try
        {
            if (pTaskDialogImp != null)
                pTaskDialogImp = TaskDialog_init(pTaskDialogImp, pTaskDialogObject);
            constructed = true;
        }
        finally
        {
            if (!constructed)
                @delete(pTaskDialogImp);
        }

        *(CAdImpTaskDialog**)pTaskDialogObject = pTaskDialogImp;

        return pTaskDialogObject;
    }

    /// <summary>
    /// Runs TaskDialog_exit before freeing, then nulls the slot, so a repeated call finds null and
    /// does nothing.
    /// </summary>
    internal static void freeAdTaskDialog(CAdTaskDialog* pAdTaskDialog)
    {
        CAdImpTaskDialog* pAdImpTaskDialog = *(CAdImpTaskDialog**)pAdTaskDialog;

        if (pAdImpTaskDialog != null)
        {
            TaskDialog_exit(pAdImpTaskDialog);

            @delete(pAdImpTaskDialog);

            *(CAdImpTaskDialog**)pAdTaskDialog = null;
        }
    }

    /// <summary>
    /// The CAdTaskDialog methods from here read the implementation from the first slot and forward
    /// to a TaskDialog_ function, some after loading an icon. They need create to have run and
    /// freeAdTaskDialog not to have run yet.
    /// </summary>
    internal static int isVisible(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_IsVisible(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static void setIndex(CAdTaskDialog* pAdTaskDialog, int index)
    {
        TaskDialog_setIndex(*(CAdImpTaskDialog**)pAdTaskDialog, index);
    }

    internal static int getIndex(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getIndex(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setWindowXaml(CAdTaskDialog* pAdTaskDialog,
        char* pszXamlFile,
        char* pszDictKey,
        TASKDIALOG_KEYVALUE* pKeyValues,
        int nKeyValues)
    {
        return TaskDialog_setWindowXaml(*(CAdImpTaskDialog**)pAdTaskDialog,
            pszXamlFile,
            pszDictKey,
            pKeyValues,
            nKeyValues);
    }

    internal static int setSize(CAdTaskDialog* pAdTaskDialog, int val)
    {
        return TaskDialog_setSize(*(CAdImpTaskDialog**)pAdTaskDialog, val);
    }

    internal static char* getTitle(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getTitle(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setTitle(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setTitle(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static char* getText(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getText(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setText(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setText(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static char* getExpandedInfo(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getExpandedInfo(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setExpandedInfo(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setExpandedInfo(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static char* getFooter(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getFooter(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setFooter(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setFooter(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static char* getVerificationText(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getVerificationText(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setVerificationText(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setVerificationText(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static char* getInstruction(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getInstruction(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setVerificationCheckedSetting(CAdTaskDialog* pAdTaskDialog,
        char* pszVerificationData)
    {
        return TaskDialog_setVerificationCheckedSetting(*(CAdImpTaskDialog**)pAdTaskDialog, pszVerificationData);
    }

    internal static int getEnableHyperLinks(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getEnableHyperLinks(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setEnableHyperLinks(CAdTaskDialog* pAdTaskDialog,
        int bVerification)
    {
        return TaskDialog_setEnableHyperLinks(*(CAdImpTaskDialog**)pAdTaskDialog, bVerification);
    }

    internal static char* getFooterIconFile(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getFooterIconFile(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int setFooterIconFile(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setFooterIconFile(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static HICON__* getMainIcon(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getMainIcon(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    /// <summary>
    /// With a null module, a system icon is loaded. A failed load returns 0 and leaves the dialog's
    /// main icon untouched.
    /// </summary>
    internal static int setMainIcon(CAdTaskDialog* pAdTaskDialog, char* lpIconName)
    {
        HICON__* hIcon = LoadIconW(null, lpIconName);

        if (hIcon == null)
            return 0;

        return TaskDialog_SetMainIcon(*(CAdImpTaskDialog**)pAdTaskDialog, hIcon);
    }

    /// <summary>
    /// Loads the icon from hInstance. On failure it returns 0 without calling the dialog.
    /// </summary>
    internal static int setMainIcon(CAdTaskDialog* pAdTaskDialog, char* lpIconName, HINSTANCE__* hInstance)
    {
        HICON__* hIcon = LoadIconW(hInstance, lpIconName);

        if (hIcon == null)
            return 0;

        return TaskDialog_SetMainIcon(*(CAdImpTaskDialog**)pAdTaskDialog, hIcon);
    }

    internal static int setMainIcon(CAdTaskDialog* pAdTaskDialog, HICON__* hIcon)
    {
        return TaskDialog_SetMainIcon(*(CAdImpTaskDialog**)pAdTaskDialog, hIcon);
    }

    internal static int setButtons(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_SetCancelOKButtons(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setSharedButtons(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_SetCommonButtons(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setCustomButtons(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_SetCustomButtons(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setRadioButtons(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_SetRadioButtons(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setTextOption1(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setTextOption1(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setTextOption2(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setTextOption2(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setTextOption3(CAdTaskDialog* pAdTaskDialog, char* pszVal)
    {
        return TaskDialog_setTextOption3(*(CAdImpTaskDialog**)pAdTaskDialog, pszVal);
    }

    internal static int setDefaultButton(CAdTaskDialog* pAdTaskDialog, int val)
    {
        return TaskDialog_SetDefaultCommonButton(*(CAdImpTaskDialog**)pAdTaskDialog, val);
    }

    internal static int setCustomButtonStructs(CAdTaskDialog* pAdTaskDialog,
        _TASKDIALOG_BUTTON* pButtons,
        int nButtons)
    {
        return TaskDialog_SetCustomButtonsFromStructs(*(CAdImpTaskDialog**)pAdTaskDialog, pButtons, nButtons);
    }

    internal static int setRadioButtonStructs(CAdTaskDialog* pAdTaskDialog, _TASKDIALOG_BUTTON* pButtons, int nButtons)
    {
        return TaskDialog_setRadioButtonsFromStructs(*(CAdImpTaskDialog**)pAdTaskDialog, pButtons, nButtons);
    }

    internal static int setExpandedControlText(CAdTaskDialog* pAdTaskDialog, char* val)
    {
        return TaskDialog_setExpandedControlText(*(CAdImpTaskDialog**)pAdTaskDialog, val);
    }

    internal static int setExpandedControlText(CAdTaskDialog* pAdTaskDialog, char* val, HINSTANCE__* hInstance)
    {
        return TaskDialog_setExpandedControlText(*(CAdImpTaskDialog**)pAdTaskDialog, val, hInstance);
    }

    internal static int setCollapsedControlText(CAdTaskDialog* pAdTaskDialog, char* val)
    {
        return TaskDialog_setCollapsedControlText(*(CAdImpTaskDialog**)pAdTaskDialog, val);
    }

    internal static int setCollapsedControlText(CAdTaskDialog* pAdTaskDialog, char* val, HINSTANCE__* hInstance)
    {
        return TaskDialog_setCollapsedControlText(*(CAdImpTaskDialog**)pAdTaskDialog, val, hInstance);
    }

    internal static int setProgressBarPosition(CAdTaskDialog* pAdTaskDialog, int nId)
    {
        return TaskDialog_SetProgressBarPosition(*(CAdImpTaskDialog**)pAdTaskDialog, nId);
    }

    internal static int setProgressBarState(CAdTaskDialog* pAdTaskDialog, int nId)
    {
        return TaskDialog_setProgressBarState(*(CAdImpTaskDialog**)pAdTaskDialog, nId);
    }

    internal static int setDialogWidth(CAdTaskDialog* pAdTaskDialog, uint nVal)
    {
        return TaskDialog_setDialogWidth(*(CAdImpTaskDialog**)pAdTaskDialog, nVal);
    }

    internal static int setDialogOption(CAdTaskDialog* pAdTaskDialog, uint nVal)
    {
        return TaskDialog_setDialogOption(*(CAdImpTaskDialog**)pAdTaskDialog, nVal);
    }

    internal static int setTaskDialogVerificationHandler(CAdTaskDialog* pAdTaskDialog, long pCallbackData)
    {
        return TaskDialog_setTaskDialogVerificationHandler(*(CAdImpTaskDialog**)pAdTaskDialog, pCallbackData);
    }

    /// <summary>
    /// The three show overloads forward to TaskDialog_show with growing argument lists. Only the
    /// last passes pointers through which the verification state and the chosen radio button can
    /// come back.
    /// </summary>
    internal static int show(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_show(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    internal static int show(CAdTaskDialog* pAdTaskDialog, HWND__* hParent)
    {
        return TaskDialog_show(*(CAdImpTaskDialog**)pAdTaskDialog, hParent);
    }

    internal static int show(CAdTaskDialog* pAdTaskDialog, HWND__* hParent,
        bool* bVerificationFlagChecked,
        int* nRadioButtonResult)
    {
        return TaskDialog_show(*(CAdImpTaskDialog**)pAdTaskDialog, hParent,
            bVerificationFlagChecked,
            nRadioButtonResult);
    }

    internal static char* getWindowTitle(CAdTaskDialog* pAdTaskDialog)
    {
        return TaskDialog_getWindowTitle(*(CAdImpTaskDialog**)pAdTaskDialog);
    }

    /// <summary>
    /// Uses the same construct-or-free pattern as create, with a 24-byte implementation stored in
    /// the outer object's first slot.
    /// </summary>
    internal static CAdActiveTaskDialog* AdActiveTaskDialog_init(CAdActiveTaskDialog* pAdActiveTaskDlgObject)
    {
        CAdImpActiveTaskDialog* pAdActiveTaskDlgImp = (CAdImpActiveTaskDialog*)@new(24);
        bool constructed = false;
        try
        {
            if (pAdActiveTaskDlgImp != null)
                pAdActiveTaskDlgImp = ActiveTaskDialog_init(pAdActiveTaskDlgImp, pAdActiveTaskDlgObject);
            constructed = true;
        }
        finally
        {
            if (!constructed)
                @delete(pAdActiveTaskDlgImp);
        }

        *(CAdImpActiveTaskDialog**)pAdActiveTaskDlgObject = pAdActiveTaskDlgImp;

        return pAdActiveTaskDlgObject;
    }

    /// <summary>
    /// The active-dialog methods from here read the implementation from the first slot and forward
    /// to the matching ActiveTaskDialog_ function.
    /// </summary>
    internal static int ClickButton(CAdActiveTaskDialog* pAdActiveTaskDlg, int nBtnId)
    {
        return ActiveTaskDialog_ClickButton(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, nBtnId);
    }

    internal static int SetProgressBarMarquee(CAdActiveTaskDialog* pAdActiveTaskDlg, bool bMarquee)
    {
        return ActiveTaskDialog_SetProgressBarMarquee(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, bMarquee);
    }

    internal static void SetProgressBarMarqueeStyle(CAdActiveTaskDialog* pAdActiveTaskDlg, bool startMarquee, uint speed)
    {
        ActiveTaskDialog_SetProgressBarMarqueeStyle(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, startMarquee, speed);
    }

    internal static bool SetProgressBarState(CAdActiveTaskDialog* pAdActiveTaskDlg, int newState)
    {
        return ActiveTaskDialog_SetProgressBarState(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, newState);
    }

    internal static bool SetProgressBarRange(CAdActiveTaskDialog* pAdActiveTaskDlg, int minRange, int maxRange)
    {
        return ActiveTaskDialog_SetProgressBarRange(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, minRange, maxRange);
    }

    internal static int SetProgressBarPosition(CAdActiveTaskDialog* pAdActiveTaskDlg, int newPosition)
    {
        return ActiveTaskDialog_SetProgressBarPosition(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, newPosition);
    }

    /// <summary>
    /// Each text has a set variant that returns a bool and an update variant that returns nothing.
    /// Both pass the same pointer through.
    /// </summary>
    internal static bool setContent(CAdActiveTaskDialog* pAdActiveTaskDlg, char* content)
    {
        return ActiveTaskDialog_SetContent(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, content);
    }

    internal static void updateContent(CAdActiveTaskDialog* pAdActiveTaskDlg, char* content)
    {
        ActiveTaskDialog_UpdateContent(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, content);
    }

    internal static bool setExpandedInfo(CAdActiveTaskDialog* pAdActiveTaskDlg, char* pszText)
    {
        return ActiveTaskDialog_SetExpandedInfo(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, pszText);
    }

    internal static void updateExpandedInfo(CAdActiveTaskDialog* pAdActiveTaskDlg, char* pszText)
    {
        ActiveTaskDialog_UpdateExpandedInfo(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, pszText);
    }

    internal static bool setFooter(CAdActiveTaskDialog* pAdActiveTaskDlg, char* footer)
    {
        return ActiveTaskDialog_SetFooter(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, footer);
    }

    internal static void updateFooter(CAdActiveTaskDialog* pAdActiveTaskDlg, char* footer)
    {
        ActiveTaskDialog_UpdateFooter(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, footer);
    }

    internal static bool setMainInstruction(CAdActiveTaskDialog* pAdActiveTaskDlg, char* mainInstruction)
    {
        return ActiveTaskDialog_SetMainInstruction(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, mainInstruction);
    }

    internal static void updateMainInstruction(CAdActiveTaskDialog* pAdActiveTaskDlg, char* mainInstruction)
    {
        ActiveTaskDialog_UpdateMainInstruction(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, mainInstruction);
    }

    internal static void ClickRadioButton(CAdActiveTaskDialog* pAdActiveTaskDlg, int buttonId)
    {
        ActiveTaskDialog_ClickRadioButton(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, buttonId);
    }

    internal static void EnableRadioButton(CAdActiveTaskDialog* pAdActiveTaskDlg, int buttonId, bool bEnable)
    {
        ActiveTaskDialog_EnableRadioButton(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, buttonId, bEnable);
    }

    internal static void EnableButton(CAdActiveTaskDialog* pAdActiveTaskDlg, int buttonId, bool bEnable)
    {
        ActiveTaskDialog_EnableButton(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, buttonId, bEnable);
    }

    internal static void SetVerificationFlagChecked(CAdActiveTaskDialog* pAdActiveTaskDlg, bool checkedState, bool setKeyboardFocusToCheckBox)
    {
        ActiveTaskDialog_SetVerificationFlagChecked(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, checkedState, setKeyboardFocusToCheckBox);
    }

    internal static void SetButtonElevationRequiredState(CAdActiveTaskDialog* pAdActiveTaskDlg, int buttonId, bool elevationRequired)
    {
        ActiveTaskDialog_SetButtonElevationRequiredState(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, buttonId, elevationRequired);
    }

    internal static void SetDefaultWindowIcon(CAdActiveTaskDialog* pAdActiveTaskDlg, char* val, HINSTANCE__* hInstance)
    {
        ActiveTaskDialog_SetDefaultWindowIcon(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, val, hInstance);
    }

    internal static void SetMainIcon(CAdActiveTaskDialog* pAdActiveTaskDlg, char* val, HINSTANCE__* hInstance)
    {
        ActiveTaskDialog_SetMainIcon(*(CAdImpActiveTaskDialog**)pAdActiveTaskDlg, val, hInstance);
    }

    /// <summary>
    /// Allocates the 8-byte implementation and a GCHandle with a null target, and stores the handle
    /// as an IntPtr in its first slot. Only the parameterless overload above gives the handle a
    /// target. If GCHandle.Alloc throws, the block is freed. If the allocation returns null, result
    /// stays null and null is stored in the outer object.
    /// </summary>
    internal static CAdHideableDialogSettingsDictionary* AdCreateHideableDialogSettingsDictionary(CAdHideableDialogSettingsDictionary* pAdHideableDialogSettingsDictObject)
    {
        CAdImpHideableDialogSettingsDictionary* pAdImpHideableDialogSettingsDictionaryImp = (CAdImpHideableDialogSettingsDictionary*)@new(8);
        CAdImpHideableDialogSettingsDictionary* result = null;
        bool constructed = false;
        try
        {
            if (pAdImpHideableDialogSettingsDictionaryImp != null)
            {
                GCHandle handle = GCHandle.Alloc(null);

                *(IntPtr*)pAdImpHideableDialogSettingsDictionaryImp = GCHandle.ToIntPtr(handle);

                result = pAdImpHideableDialogSettingsDictionaryImp;
            }
            constructed = true;
        }
        finally
        {
            if (!constructed)
                @delete(pAdImpHideableDialogSettingsDictionaryImp);
        }

        *(CAdImpHideableDialogSettingsDictionary**)pAdHideableDialogSettingsDictObject = result;

        return pAdHideableDialogSettingsDictObject;
    }

    internal static char* getTitle(CAdHideableDialogSettingsDictionary* pDict, char* pszId)
    {
        return AdCreateHideableDialogSettingsDictionary_getTitle(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId);
    }

    /// <summary>
    /// Forwards to the updateSetting function, which writes the Title field of the matching entry.
    /// </summary>
    internal static bool updateTitle(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        return AdCreateHideableDialogSettingsDictionary_updateSetting(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId, pszValue);
    }

    internal static char* getCategory(CAdHideableDialogSettingsDictionary* pDict, char* pszId)
    {
        return AdCreateHideableDialogSettingsDictionary_getCategory(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId);
    }

    internal static bool updateCategory(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        return AdCreateHideableDialogSettingsDictionary_updateCategory(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId, pszValue);
    }

    internal static char* getApplicationName(CAdHideableDialogSettingsDictionary* pDict, char* pszId)
    {
        return AdCreateHideableDialogSettingsDictionary_getApplicationName(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId);
    }

    internal static bool updateApplicationName(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        return AdCreateHideableDialogSettingsDictionary_updateAppName(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId, pszValue);
    }

    internal static char* getPreview(CAdHideableDialogSettingsDictionary* pDict, char* pszId)
    {
        return AdCreateHideableDialogSettingsDictionary_getPreview(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId);
    }

    internal static bool updatePreview(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszValue)
    {
        return AdCreateHideableDialogSettingsDictionary_updatePreview(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId, pszValue);
    }

    internal static int getResult(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId)
    {
        return AdCreateHideableDialogSettingsDictionary_getResult(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId);
    }

    internal static bool setResult(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId,
        int nResult)
    {
        return AdCreateHideableDialogSettingsDictionary_setResult(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId, nResult);
    }

    internal static bool contains(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId)
    {
        return AdCreateHideableDialogSettingsDictionary_contains(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId);
    }

    internal static bool add(CAdHideableDialogSettingsDictionary* pDict,
        char* pszId,
        char* pszTitle,
        char* pszCategory,
        char* pszAppName,
        char* pszPreview)
    {
        return AdCreateHideableDialogSettingsDictionary_add(*(CAdImpHideableDialogSettingsDictionary**)pDict, pszId, pszTitle, pszCategory, pszAppName, pszPreview);
    }

    internal static bool add(CAdHideableDialogSettingsDictionary* pDict, CAdTaskDialog* taskDlg)
    {
        return AdCreateHideableDialogSettingsDictionary_add(*(CAdImpHideableDialogSettingsDictionary**)pDict, taskDlg);
    }

    /// <summary>
    /// These three forward to the AdToolTip_ flag and delay accessors above.
    /// </summary>
    internal static void setToolTipsFlag(int bToolTipsFlag)
    {
        AdToolTip_setToolTipsFlag(bToolTipsFlag);
    }

    internal static uint getDelayTime()
    {
        return AdToolTip_getDelayTime();
    }

    internal static void setDelayTime(uint nDelay)
    {
        AdToolTip_setDelayTime(nDelay);
    }

    /// <summary>
    /// A __native_dllmain_reason of uint.MaxValue counts as ended. So does any
    /// __native_vcclrit_reason other than uint.MaxValue. Otherwise only the reasons 0 and 1 count
    /// as still running.
    /// </summary>
    internal static bool _mainDllEnded()
    {
        if (__native_dllmain_reason == uint.MaxValue)
            return true;

        if (__native_vcclrit_reason != uint.MaxValue)
            return true;

        return __native_dllmain_reason != 1u && __native_dllmain_reason != 0u;
    }

    /// <summary>
    /// Returns 0 and only keeps a boxed int alive; cookie is ignored.
    /// </summary>
    internal static int __dummy_atexit_function(void* cookie)
    {
        GC.KeepAlive(int.MaxValue);

        return 0;
    }

    /// <summary>
    /// For the unloadable case, the process counts as active until the exit list is done. For the
    /// loadable case, it counts as active only while the app-domain exit callback is not inhibited
    /// and native start-up is still uninitialized.
    /// </summary>
    internal static bool _fProcessActive()
    {
        return (_IsDomainNeutralUnloadable() && !_exitListDone) ||
            (_IsDomainNeutralLoadable() && !_inhibitAppDomainExitCallback && __native_startup_state == __enative_startup_state.__uninitialized);
    }

    /// <summary>
    /// The reset methods put module flags and progress states back to their starting values. None
    /// of them takes a lock.
    /// </summary>
    internal static void resetModuleInitialized()
    {
        moduleInitialized = 0;
    }

    internal static void resetModuleUninitializing()
    {
        moduleUninitializing = 0;
    }

    internal static void resetStateFlag()
    {
        stateFlag = false;
    }

    internal static void resetFirstProgress()
    {
        firstProgress = Crt.Progress.State.Uninitialized;
    }

    internal static void resetSecondProgress()
    {
        secondProgress = Crt.Progress.State.Uninitialized;
    }

    internal static void resetThirdProgress()
    {
        thirdProgress = Crt.Progress.State.Uninitialized;
    }

    internal static void resetFourthProgress()
    {
        fourthProgress = Crt.Progress.State.Uninitialized;
    }

    /// <summary>
    /// Stores the failure text first. If initializeDefaultDomain throws, initializeModule's handler
    /// then reports this step.
    /// </summary>
    internal static void initializeDefaultAppDomain(Crt.LanguageSupport* pins)
    {
        assignHandle((StringRoot*)pins, "The C++ module failed to load while attempting to initialize the default appdomain.\n");

        initializeDefaultDomain();
    }

    /// <summary>
    /// Records the text describing a failure here, then registers the unload cleanup handler.
    /// </summary>
    [DebuggerStepThrough]
    internal static void initializeUninitializer(Crt.LanguageSupport* pins)
    {
        assignHandle((StringRoot*)pins, "The C++ module failed to load during registration for the unload events.\n");

        RegisterModuleUninitializer(new EventHandler(defaultAppCleanUpVDllAppExit));
    }

    /// <summary>
    /// Runs the app exit callback. missingDLLError uses it during a failed load.
    /// </summary>
    internal static void _initiateExitListAppExitCb()
    {
        _app_exit_callback();
    }

    /// <summary>
    /// Runs the exit callback, then clears _exitListDone. When _inhibitAtExits is set, it also runs
    /// _cexit, returns native start-up to uninitialized and clears the flag, so a later call skips
    /// _cexit. It always returns 0.
    /// </summary>
    internal static int dllAtexitWrapper(void* cookie)
    {
        _exit_callback();

        _exitListDone = false;

        if (_inhibitAtExits)
        {
            _cexit();

            __native_startup_state = __enative_startup_state.__uninitialized;

            _inhibitAtExits = false;
        }

        _inhibitAppDomainExitCallback = false;

        return 0;
    }

    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [PrePrepareMethod]
    internal static void defaultAppCleanUpVDllAppExit(object source, EventArgs arguments)
    {
        // Interlocked.Exchange returns the old value, so only the first caller after
        // initialization sees 0 and goes on; repeated or concurrent unload events skip the body.
        // The decrement result tells whether this was the last counted thread. Only then does
        // _onexit_worker run, after the app exit callback.
        if (moduleInitialized != 0 &&
            Interlocked.Exchange(ref moduleUninitializing, 1) == 0)
        {
            bool executeAppExitCallback = Interlocked.Decrement(ref __native_thread_count) == 0;

            _app_exit_callback();

            if (executeAppExitCallback)
                _onexit_worker();
        }
    }

    /// <summary>
    /// Undoes the thread-count increment from initializeModule and runs the same exit steps as
    /// unload. If this cleanup throws, ThrowNestedModuleLoadException reports the original load
    /// failure and the cleanup failure together. For a throw that is not an Exception, null is
    /// passed as the nested one.
    /// </summary>
    [DebuggerStepThrough]
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    internal static void missingDLLError(Crt.LanguageSupport* pins, Exception innerException)
    {
        try
        {
            bool executeAppExitCallback = Interlocked.Decrement(ref __native_thread_count) == 0;

            _initiateExitListAppExitCb();
            if (executeAppExitCallback)
                _onexit_worker();
        }
        catch (Exception e)
        {
            ThrowNestedModuleLoadException(innerException, e);
        }
        catch
        {
            ThrowNestedModuleLoadException(innerException, null);
        }
    }

    /// <summary>
    /// Runs module start-up inside a constrained region. The message slot is set before any work,
    /// so the catch blocks can report the last step that stored its text.
    /// </summary>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
    [DebuggerStepThrough]
    internal static void initializeModule(Crt.LanguageSupport* pins)
    {
        bool executeOnexitWorkerForUnExpectedFailure = false;

        RuntimeHelpers.PrepareConstrainedRegions();
        try
        {
            assignHandle((StringRoot*)pins, "The C++ module failed to load.\n");

            RuntimeHelpers.PrepareConstrainedRegions();
            // The increment sits in the finally block of an empty try. Finally blocks in a
            // constrained region are not interrupted by a thread abort, so the count and the flag
            // always change together.
            try
            {
            }
            finally
            {
                Interlocked.Increment(ref __native_thread_count);
                executeOnexitWorkerForUnExpectedFailure = true;
            }

            initializeModuleParts(pins);
        }
        catch (Exception e)
        {
            // Cleanup runs only if the increment happened, which keeps __native_thread_count
            // balanced. The load exception is thrown either way and carries the text stored by the
            // step that failed.
            if (executeOnexitWorkerForUnExpectedFailure)
            {
                missingDLLError(pins, e);
            }

            ThrowModuleLoadException(getExceptionMessage((StringRoot*)pins), e);
        }
        catch
        {
            if (executeOnexitWorkerForUnExpectedFailure)
            {
                missingDLLError(pins, null);
            }

            ThrowModuleLoadException(getExceptionMessage((StringRoot*)pins), null);
        }
    }

    /// <summary>
    /// ctor allocates the message handle that assignHandle and getExceptionMessage use, and dtor
    /// frees it.
    /// </summary>
    internal static Crt.LanguageSupport* ctor(Crt.LanguageSupport* pAdLanguage)
    {
        AdNew((StringRoot*)pAdLanguage);

        return pAdLanguage;
    }

    internal static void dtor(Crt.LanguageSupport* phostObject)
    {
        AdDelete((StringRoot*)phostObject);
    }

    /// <summary>
    /// Allocates a normal GCHandle with a null target and stores it as an IntPtr in the first slot.
    /// assignHandle supplies the string later.
    /// </summary>
    [DebuggerStepThrough]
    internal static StringRoot* AdNew(StringRoot* ins)
    {
        GCHandle handle = GCHandle.Alloc(null);

        *(IntPtr*)ins = GCHandle.ToIntPtr(handle);

        return ins;
    }

    /// <summary>
    /// Frees the message handle and zeroes the slot; a second call would convert a zero IntPtr and
    /// throw.
    /// </summary>
    [DebuggerStepThrough]
    internal static void AdDelete(StringRoot* ins)
    {
        IntPtr value = *(IntPtr*)ins;
        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Free();

        *(IntPtr*)ins = IntPtr.Zero;
    }

    /// <summary>
    /// Retargets the existing handle, so AdNew must have run first. Each call replaces the previous
    /// message.
    /// </summary>
    [DebuggerStepThrough]
    internal static StringRoot* assignHandle(StringRoot* ins, string message)
    {
        IntPtr value = *(IntPtr*)ins;
        GCHandle gcHandle = (GCHandle)value;

        gcHandle.Target = message;

        return ins;
    }

    /// <summary>
    /// Returns the last stored message, or null if none has been assigned.
    /// </summary>
    internal static string getExceptionMessage(StringRoot* ins)
    {
        IntPtr value = *(IntPtr*)ins;
        GCHandle gcHandle = (GCHandle)value;

        return (string)gcHandle.Target;
    }

    /// <summary>
    /// Rebuilds a GCHandle from the raw lockHandle and returns it boxed. It returns null when no
    /// handle is stored, which the ValueType return type allows.
    /// </summary>
    [DebuggerStepThrough]
    internal static ValueType getLockHandle()
    {
        if (lockHandle != null)
        {
            IntPtr value = new IntPtr(lockHandle);

            return GCHandle.FromIntPtr(value);
        }

        return null;
    }

    /// <summary>
    /// The lock counts as created exactly when getLockObject returns a non-null object.
    /// </summary>
    [DebuggerStepThrough]
    internal static bool isLockCreated()
    {
        return getLockObject() != null;
    }

    /// <summary>
    /// The first reference creates the lock object and resets the count to 0 before counting
    /// itself, so after that call lockRefCount is 1. Later calls only increment.
    /// </summary>
    [DebuggerStepThrough]
    internal static void addLockReference()
    {
        if (!isLockCreated())
        {
            object lockObject = new object();

            lockHandle = null;
            setLockObject(lockObject);

            lockRefCount = 0;
        }

        lockRefCount = lockRefCount + 1;
    }

    /// <summary>
    /// Returns true only when the monitor was entered. With no lock, nothing happens and false is
    /// returned.
    /// </summary>
    [DebuggerStepThrough]
    internal static bool enterLock()
    {
        bool entered = false;

        if (isLockCreated())
        {
            Monitor.Enter(getLockObject());
            entered = true;
        }

        return entered;
    }

    /// <summary>
    /// Exits the monitor when the lock exists. Monitor.Exit throws if the current thread does not
    /// hold it.
    /// </summary>
    [DebuggerStepThrough]
    internal static bool exitLock()
    {
        bool exited = false;

        if (isLockCreated())
        {
            Monitor.Exit(getLockObject());
            exited = true;
        }

        return exited;
    }

    /// <summary>
    /// Adds a reference, creating the lock if needed, and reports whether the lock now exists. Each
    /// releaseLock undoes one reference.
    /// </summary>
    [DebuggerStepThrough]
    internal static bool acquireLock()
    {
        addLockReference();

        return isLockCreated();
    }

    /// <summary>
    /// Drops one reference. When the count reaches 0, the lock object is cleared, and the next
    /// addLockReference creates a new one.
    /// </summary>
    [DebuggerStepThrough]
    internal static void releaseLock()
    {
        lockRefCount = lockRefCount - 1;

        if (lockRefCount == 0)
        {
            clearLockObject();
        }
    }

    /// <summary>
    /// Sets up the module exit list: 256 bytes of unmanaged memory hold 32 entries of 8 bytes each.
    /// Start and end are stored encoded and equal, which marks an empty list. Returns 1 when the
    /// lock was acquired. Otherwise it returns 0 and allocates nothing.
    /// </summary>
    [DebuggerStepThrough]
    internal static int _initatexit_m()
    {
        int _RetValue = 0;

        if (acquireLock() == true)
        {
            IntPtr pointer = Marshal.AllocHGlobal(256);

            _first_exit_proc_list = (delegate*<void>*)_encode_pointer(pointer.ToPointer());

            _last_exit_proc_list = _first_exit_proc_list;

            _exit_list_size_m = 32;

            _RetValue = 1;
        }

        return _RetValue;
    }

    /// <summary>
    /// Does the same set-up for the app-domain list, but returns 1 even when acquireLock fails and
    /// nothing was allocated.
    /// </summary>
    [DebuggerStepThrough]
    internal static int _initatexit_app_domain()
    {
        if (acquireLock() == true)
        {
            IntPtr pointer = Marshal.AllocHGlobal(256);

            __onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(pointer.ToPointer());

            __onexitend_app_domain = __onexitbegin_app_domain;

            __exit_list_size_app_domain = 32;
        }

        return 1;
    }

    /// <summary>
    /// Returns the handle of the module that contains Crt.ThisModule, which get_module_functions
    /// uses to resolve method tokens.
    /// </summary>
    [DebuggerStepThrough]
    internal static ModuleHandle getCurrentModuleHandle()
    {
        return typeof(Crt.ThisModule).Module.ModuleHandle;
    }

    /// <summary>
    /// The incoming pointer value is treated as a metadata token. It is narrowed to int, resolved
    /// as a method in this module, and the method's native entry point is returned as a function
    /// pointer.
    /// </summary>
    [DebuggerStepThrough]
    internal static delegate*<void*> get_module_functions(delegate*<void*> methodToken)
    {
        ModuleHandle moduleHandle = getCurrentModuleHandle();

        RuntimeMethodHandle methodHandle = moduleHandle.ResolveMethodHandle((int)(nint)methodToken);

        IntPtr pointer = methodHandle.GetFunctionPointer();

        return (delegate*<void*>)pointer.ToPointer();
    }
}
