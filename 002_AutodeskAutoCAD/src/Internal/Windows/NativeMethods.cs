/*
 * Exposes Win32 entry points for loading a module, reading its string resources and extracting
 * icons from files. A module handle from LoadLibrary can be passed to LoadString and is released
 * with FreeLibrary. Icon handles returned by the extract calls are released with DestroyIcon.
 */
using System.Text;
using System.Runtime.InteropServices;
using System;

namespace Autodesk.AutoCAD.Internal.Windows
{
    internal static class NativeMethods
    {
        [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
        public static extern bool DestroyIcon(IntPtr handle);

        [DllImport("kernel32.dll", EntryPoint = "LoadLibrary")]
        public static extern IntPtr LoadLibrary(string dllname);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr hModule);

        /// <summary>
        /// Returns the number of characters copied. nBufferMax caps that count, so a longer
        /// resource string comes back cut short.
        /// </summary>
        [DllImport("user32.dll", EntryPoint = "LoadString")]
        public static extern int LoadString(IntPtr hInstance, int uID, StringBuilder lpBuffer, int nBufferMax);

        [DllImport("Shell32.dll", EntryPoint = "ExtractIcon")]
        public static extern IntPtr ExtractIcon(IntPtr hInst, string lpszExeFileName, int nIconIndex);

        /// <summary>
        /// Fills the two arrays with up to nIcons handles each, so each array must have at least
        /// that many slots.
        /// </summary>
        [DllImport("Shell32.dll", EntryPoint = "ExtractIconEx")]
        public static extern int ExtractIconEx(string lpszFile, int nIconIndex, IntPtr[] phIconLarge, IntPtr[] phIconSmall, int nIcons);
    }
}
