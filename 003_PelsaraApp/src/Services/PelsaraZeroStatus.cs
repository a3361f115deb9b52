using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Pelsara.App.Services;

public static class PelsaraZeroStatus
{
    /// <summary>
    /// True when a pelsara-zero process is running; a failing lookup counts as not running.
    /// </summary>
    public static bool IsRunning(ILogger logger)
    {
        try
        {
            var processes = Process.GetProcessesByName("pelsara-zero");
            foreach (var process in processes)
                process.Dispose();
            return processes.Length > 0;
        }
        catch (Exception ex)
        {
            logger.LogDebug(ex, "Failed to look up the pelsara-zero process");
            return false;
        }
    }
}
