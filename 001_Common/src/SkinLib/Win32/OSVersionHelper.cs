/*
 * Both properties go through one private comparison of Environment.OSVersion against a major.minor
 * pair, and any platform other than Win32NT gives false.
 */
using System;

namespace SkinLib.Win32
{
    /// <summary>
    /// 根据当前运行的操作系统版本判断Windows版本
    /// </summary>
    public static class OSVersionHelper
    {
        /// <summary>
        /// Windows Vista（6.0）或更高
        /// </summary>
        public static bool IsWindowsVistaOrGreater
        {
            get { return IsWindowsVersionOrGreater(6, 0); }
        }

        /// <summary>
        /// Windows 8.1（6.3）或更高
        /// </summary>
        public static bool IsWindows8Point1OrGreater
        {
            get { return IsWindowsVersionOrGreater(6, 3); }
        }

        private static bool IsWindowsVersionOrGreater(int major, int minor)
        {
            OperatingSystem os = Environment.OSVersion;
            // Version compares component by component: 6.2.9200 against 6.3 is false because 2 <
            // 3, while 10.0 against 6.3 is true on the major part alone.
            return os.Platform == PlatformID.Win32NT && os.Version >= new Version(major, minor);
        }
    }
}
