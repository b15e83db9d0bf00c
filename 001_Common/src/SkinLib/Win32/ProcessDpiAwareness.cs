/*
 * Explicit values keep the integers exchanged with shcore.dll fixed even if members are reordered.
 */
namespace SkinLib.Win32
{
    /// <summary>
    /// 进程的DPI感知级别（与shcore.dll的PROCESS_DPI_AWARENESS取值相同）
    /// </summary>
    public enum ProcessDpiAwareness
    {
        DpiUnaware = 0,
        SystemDpiAware = 1,
        PerMonitorDpiAware = 2
    }
}
