// Stand-in for the 3D host's native SDK types that ManagedBootstrap's module names. They are native
// C++ classes of the host: the module only passes pointers to them, so each is an opaque struct here.
namespace MaxSDK.AssetManagement
{
    public struct AssetId { }
}

namespace MaxSDK.Util
{
    public struct Noncopyable { }
    public struct Path { }
}

namespace MaxSDK
{
    public struct ToolBarHandlerPtr { }
}

// Result of the host's save and load calls.
public enum IOResult { }

public struct Class_ID { }
public struct Interface_ID { }
public struct IPoint2 { }
public struct CStr { }
public struct BaseInterface { }
public struct InterfaceServer { }
public struct BaseInterfaceServer { }
public struct ActionItem { }
public struct MacroEntry { }
public struct IMenu { }
public struct CUIFrameMgr { }
public struct ActionTable { }
public struct ActionCallback { }
public struct MaxIcon { }
public struct Interface { }
public struct NativeInterfaceTwelve { }
public struct ClassDesc { }
public struct ReferenceTarget { }
public struct INode { }
public struct Manipulator { }
public struct ISave { }
public struct ILoad { }
public struct ParamBlockDesc2 { }
public struct IObjParam { }
public struct ReferenceMaker { }
public struct Animatable { }
public struct IParamMap2 { }
public struct ParamMap2UserDlgProc { }
public struct Box2 { }
public struct FPInterface { }
public struct IPathConfigMgr { }
public struct GUP { }
public struct DllDir { }
public struct BitmapManager { }
public struct ITreeEnumProc { }
public struct ICUIFrame { }
public struct CUIPosData { }
public struct CUIFrameMsgHandler { }
public struct NotifyInfo { }
