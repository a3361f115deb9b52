/*
 * Tells whether the process runs in the Administrators role, and relaunches the same executable
 * with the runas verb so Windows asks for elevation.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;
using System.Threading.Tasks;

namespace InstallerStub;

public static class ElevationHelper
{
    public static bool IsElevated()
    {
        var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    public static async Task<bool> RestartElevated()
    {
        // The --ignore-mutex argument lets the new instance get past App.EnsureSingleInstance
        // while this instance still holds the named mutex.
        var info = new ProcessStartInfo
        {
            FileName = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Process.GetCurrentProcess().ProcessName + ".exe"),
            Arguments = "--ignore-mutex",
            UseShellExecute = true,
            Verb = "runas"
        };

        try
        {
            var process = Process.Start(info);
            if (process == null) return false;

            // Success means the child is still running and reports Responding. If it exits first,
            // Start returns null or starting it throws, the result is false.
            while (!process.HasExited)
            {
                if (process.Responding) return true;
                await Task.Delay(100);
            }

            return false;
        }
        catch
        {
            return false;
        }
    }
}
