namespace Autodesk.AutoCAD.Internal
{
    using System.Diagnostics;

    public static class DebugUtil
    {
        [Conditional("DEBUG")]
        public static void Assert(bool condition)
        {
            Debug.Assert(condition);
        }

        [Conditional("DEBUG")]
        public static void Assert(bool condition, string message)
        {
            Debug.Assert(condition, message);
        }

        public static bool Verify(bool condition)
        {
            Debug.Assert(condition);
            return condition;
        }
    }
}
