/*
 * Declares the native DPI-awareness calls. The shcore.dll pair exists from Windows 8.1, works with
 * ProcessDpiAwareness levels and returns an HRESULT. The user32.dll pair exists from Vista and
 * only queries or switches on system-wide awareness.
 */
using System;
using System.Runtime.InteropServices;

namespace SkinLib.Win32
{
    /// <summary>
    /// DPI相关的Win32调用
    /// </summary>
    internal static class NativeMethods
    {
        [DllImport("shcore.dll")]
        internal static extern int GetProcessDpiAwareness(IntPtr hprocess, out ProcessDpiAwareness awareness);

        [DllImport("shcore.dll")]
        internal static extern int SetProcessDpiAwareness(ProcessDpiAwareness awareness);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool IsProcessDPIAware();

        [DllImport("user32.dll")]
        internal static extern int SetProcessDPIAware();
    }
}
