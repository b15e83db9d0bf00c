using SkinLib.Win32;
using System;
using System.ComponentModel;
using System.Windows;


namespace SkinLib
{   public static class ModernUIHelper
    {
        private static bool? isInDesignMode;

        public static bool IsInDesignMode
        {
            get
            {
                // A null value means design mode has not been checked yet. After the first read,
                // the result is cached for the life of the process.
                if (!ModernUIHelper.isInDesignMode.HasValue)
                    ModernUIHelper.isInDesignMode = DesignerProperties.GetIsInDesignMode(new DependencyObject());
                return ModernUIHelper.isInDesignMode.Value;
            }
        }

        public static ProcessDpiAwareness GetDpiAwereness()
        {
            if (OSVersionHelper.IsWindows8Point1OrGreater)
            {
                ProcessDpiAwareness awareness;
                // The call returns an HRESULT. Any nonzero value is thrown as a Win32Exception.
                int hresult = NativeMethods.GetProcessDpiAwareness(IntPtr.Zero, out awareness);
                if (hresult != 0)
                    throw new Win32Exception(hresult);
                return awareness;
            }
            // Systems older than Vista are reported as system-aware.
            if (!OSVersionHelper.IsWindowsVistaOrGreater)
                return ProcessDpiAwareness.SystemDpiAware;
            if (NativeMethods.IsProcessDPIAware())
                return ProcessDpiAwareness.SystemDpiAware;
            return ProcessDpiAwareness.DpiUnaware;
        }

        /// <summary>
        /// Returns true if the process ends up per-monitor aware, or, on systems older than Windows
        /// 8.1 that have no per-monitor awareness, if it is made system-aware. A process that is
        /// already system-aware returns false and is left unchanged.
        /// </summary>
        public static bool TrySetPerMonitorDpiAware()
        {
            ProcessDpiAwareness dpiAwereness = ModernUIHelper.GetDpiAwereness();
            if (dpiAwereness == ProcessDpiAwareness.DpiUnaware)
            {
                if (OSVersionHelper.IsWindows8Point1OrGreater)
                    return NativeMethods.SetProcessDpiAwareness(ProcessDpiAwareness.PerMonitorDpiAware) == 0;
                // SetProcessDPIAware returns a BOOL, nonzero on success.
                return NativeMethods.SetProcessDPIAware() != 0;
            }
            return dpiAwereness == ProcessDpiAwareness.PerMonitorDpiAware;
        }
    }
}
