// Stand-in for the 3D host's path configuration (what its path manager answers): the folders the host
// was started with. The host sets them at start; ManagedBootstrap reads the folder of managed UI assemblies.
namespace MaxSDK
{
    public static class HostPaths
    {
        public static string ManagedAssembliesDirectory { get; set; }
    }
}
