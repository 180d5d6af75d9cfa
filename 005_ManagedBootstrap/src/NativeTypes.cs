// The native types this mixed-mode module names: Windows, C runtime and C++ library types, and the
// module's own native classes. Their native code is not in the repository; the module only passes
// pointers to most of them, so those are opaque structs. The own classes keep the fields the managed
// half reads (gcroot handles are stored as GCHandle values, as ModuleGlobals does elsewhere).

// Windows
public struct HWND__ { }
public struct HINSTANCE__ { }
public struct HDC__ { }
public struct tagRECT
{
    public int left;
    public int top;
    public int right;
    public int bottom;
}
public struct tagWINDOWINFO { }

// C runtime and C++/CLI start-up
public struct _EXCEPTION_POINTERS { }
public struct _s__ThrowInfo { }
public struct GcRootString { }
public struct GcHandleBi { }
public struct GcHandleBw { }
public struct GcHandleBx { }
public struct GcHandleBz { }
public enum __enative_startup_state
{
    __uninitialized,
}

namespace CrtImplementationDetails
{
    internal class Progress
    {
        internal enum State
        {
            NotStarted,
        }
    }

    internal struct LanguageSupport { }

    internal class ThisModule { }
}

namespace CppImplementationDetails
{
    internal struct NativeStaticBlock { }
}

// C++ standard library instantiations
namespace std
{
    public struct NativeString { }
    public struct exception { }
    public struct length_error { }
    public struct ActionTableMapHolder { }
    public struct ActionTableMap
    {
        public struct iterator { }
        public struct const_iterator { }
    }
    public struct ActionTableInsertResult { }
    public struct ActionTablePair { }
    public struct ActionTableList { }
    public struct TreeBase { }
    public struct TreeValueBase { }
    public struct TreeCompareBase { }
    public struct TreeAllocBase { }
    public struct TreeNodeBase { }
    public struct VectorBase { }
    public struct VectorValueBase { }
    public struct CuiFrameMapHolder { }
    public struct CuiFrameMap
    {
        public struct iterator { }
        public struct const_iterator { }
    }
    public struct CuiFrameInsertResult { }
    public struct CuiFramePair { }
    public struct HashBase { }
    public struct HashValueBase { }
    public struct HashCompareBase { }
    public struct HashAllocBase { }
    public struct HashNodeBase { }
}

namespace ManagedServices
{
    internal struct ManagedCStr { }
}

namespace ManagedBootstrap
{
    // The class descriptor of the plug-in; mActionItems: gcroot<List<IntPtr>> of its ManagedBootstrapActionItem*.
    internal struct ManagedBootstrapClassDesc
    {
        internal long mActionItems;
    }

    // The global utility plug-in instance.
    internal struct ManagedBootstrapPlugin { }

    // An action item for one CUI entry; mEntry: gcroot<ManagedCUIEntry>, mId: its id in the action table.
    internal struct ManagedBootstrapActionItem
    {
        internal long mEntry;
        internal int mId;
    }

    internal struct ManagedCUIFrame { }

    // Makes the dockable frames; mFrames: gcroot<Dictionary<String, IntPtr>> of the frames by window title.
    internal struct ManagedCUIFrameFactory
    {
        internal long mFrames;
    }

    internal struct ManagedToolBarMsgHandler { }
    internal struct ManagedToolBarPosData { }

    // A frame window of the host holding a WPF element; mSource: gcroot<HwndSource>, mListener: gcroot<WPFManagedElementListener>.
    internal unsafe struct WPFManagedCUIFrame
    {
        internal HWND__* mHwnd;
        internal long mSource;
        internal long mListener;
    }
}
