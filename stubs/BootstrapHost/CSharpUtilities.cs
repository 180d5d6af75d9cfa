// Stand-in for the 3D host's managed helper library (CSharpUtilities): only what ManagedBootstrap uses.
using System.Collections.Generic;

namespace CSharpUtilities
{
    public static class ArrayProducer
    {
        public static T[] ToArray<T>(IEnumerable<T> items)
        {
            return new List<T>(items).ToArray();
        }
    }
}
