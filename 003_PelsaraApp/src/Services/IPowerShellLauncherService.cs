/*
 * Starts a PowerShell process as the given launch options describe.
 */
using System.Diagnostics;

namespace Pelsara.App.Services;

public interface IPowerShellLauncherService
{
    ValueTask<Process> Launch(PowerShellLaunchOptions options, CancellationToken cancellationToken);
}
