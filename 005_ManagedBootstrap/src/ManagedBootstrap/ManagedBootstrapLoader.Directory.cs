using System;
using MaxSDK;

namespace ManagedBootstrap
{
    partial class ManagedBootstrapLoader
    {
        // The folder of managed UI assemblies, as the host's path configuration gives it.
        void InitAssemblyDirectory()
        {
            mAssemblyDirectory = HostPaths.ManagedAssembliesDirectory;
        }
    }
}
