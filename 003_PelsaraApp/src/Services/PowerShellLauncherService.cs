using System.Diagnostics;
using Microsoft.Extensions.Logging;

namespace Pelsara.App.Services;

/// <summary>
/// Service for launching PowerShell sessions, preferring Windows Terminal with PowerShell 7.
/// </summary>
public class PowerShellLauncherService : IPowerShellLauncherService
{
    /// <summary>
    /// Resolves the terminal and PowerShell 7 paths used on every launch; either path may be null
    /// or empty, and each then falls back.
    /// </summary>
    private readonly ISystemInfoService _systemInfoService;
    private readonly ILogger<PowerShellLauncherService> _logger;

    public PowerShellLauncherService(
        ISystemInfoService systemInfoService,
        ILogger<PowerShellLauncherService> logger)
    {
        _systemInfoService = systemInfoService;
        _logger = logger;
    }

    /// <summary>
    /// Launch a PowerShell session with the specified options.
    /// </summary>
    public async ValueTask<Process> Launch(
        PowerShellLaunchOptions options,
        CancellationToken cancellationToken)
    {
        // System info is read from the service's cache, so paths reflect its last scan rather than
        // a fresh lookup.
        var systemInfo = await _systemInfoService.GetCachedSystemInfo(cancellationToken);

        var processInfo = BuildProcessStartInfo(systemInfo, options);

        var operationType = string.IsNullOrEmpty(options.ScriptPath)
            ? "interactive PowerShell"
            : $"PowerShell script: {options.ScriptPath}";
        _logger.LogDebug("Launching {OperationType}: {FileName} {Arguments}",
            operationType, processInfo.FileName, processInfo.Arguments);

        // Assumes Process.Start returns a process; with UseShellExecute it can return null, and
        // the null-forgiving operator hides that.
        return Process.Start(processInfo)!;
    }

    /// <summary>
    /// Build the process start info, preferring Windows Terminal with PowerShell 7.
    /// </summary>
    private ProcessStartInfo BuildProcessStartInfo(SystemInfo systemInfo, PowerShellLaunchOptions options)
    {
        var workingDir = options.WorkingDirectory
                         ?? Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);

        // An empty or null ScriptPath means an interactive session with no -File argument.
        var isInteractive = string.IsNullOrEmpty(options.ScriptPath);
        var hasTerminal = !string.IsNullOrEmpty(systemInfo.WindowsTerminalPath);

        // Determine which PowerShell version to use
        string powershellExe;
        if (!string.IsNullOrEmpty(systemInfo.PowerShell7Path))
        {
            // PowerShell 7+ is preferred
            powershellExe = systemInfo.PowerShell7Path;
            _logger.LogTrace("Using PowerShell 7: {Path}", powershellExe);
        }
        else
        {
            // Fallback to Windows PowerShell 5.1
            powershellExe = "powershell.exe";
            _logger.LogTrace("Using PowerShell 5.1 (fallback)");
        }

        // Windows Terminal wins whenever a path is known; PowerShell 7 vs 5.1 is chosen
        // independently and passed to either launcher.
        if (hasTerminal)
        {
            // Use Windows Terminal with new tab in the same window
            var wtExe = systemInfo.WindowsTerminalPath!;
            _logger.LogTrace("Using Windows Terminal: {Path}", wtExe);

            return BuildTerminalProcessStartInfo(wtExe, powershellExe, options, workingDir, isInteractive);
        }
        else
        {
            // Direct PowerShell - no Windows Terminal available
            _logger.LogTrace("Using direct PowerShell execution");

            return BuildDirectPowerShellProcessStartInfo(powershellExe, options, workingDir, isInteractive);
        }
    }

    /// <summary>
    /// Build process info using Windows Terminal.
    /// </summary>
    private ProcessStartInfo BuildTerminalProcessStartInfo(
        string terminalPath,
        string powershellExe,
        PowerShellLaunchOptions options,
        string workingDir,
        bool isInteractive)
    {
        var wtArgs = new List<string>();

        // Add new tab arguments: -w 0 targets most recent window, new-tab creates new tab
        wtArgs.Add("-w");
        // Window id 0 is the most recently used terminal window, so the session opens as a tab
        // there rather than as a new window.
        wtArgs.Add("0");
        wtArgs.Add("new-tab");

        // Set starting directory
        wtArgs.Add("-d");
        // Quoted so working directories with spaces stay one argument; a trailing backslash is
        // doubled so it does not escape the closing quote. A path containing a quote would still
        // split.
        wtArgs.Add($"\"{workingDir}{(workingDir.EndsWith('\\') ? "\\" : "")}\"");

        // PowerShell command to run
        wtArgs.Add(powershellExe);

        // Add PowerShell arguments
        if (!isInteractive && !string.IsNullOrEmpty(options.ScriptPath))
        {
            if (options.KeepWindowOpen)
            {
                // -NoExit must precede -File, because PowerShell treats everything after the -File
                // path as script arguments.
                wtArgs.Add("-NoExit");
            }

            wtArgs.Add("-File");
            wtArgs.Add($"\"{options.ScriptPath}\"");
        }

        var psi = new ProcessStartInfo
        {
            FileName = terminalPath,
            Arguments = string.Join(" ", wtArgs),
            UseShellExecute = true
        };

        // With runas the terminal itself is elevated, so the tab and the shell inside it inherit
        // elevation.
        if (options.RequireElevation)
        {
            // The runas verb only takes effect with UseShellExecute set to true.
            psi.Verb = "runas";
            _logger.LogTrace("Terminal will be launched with elevation");
        }

        return psi;
    }

    /// <summary>
    /// Build process info for direct PowerShell execution.
    /// </summary>
    private ProcessStartInfo BuildDirectPowerShellProcessStartInfo(
        string powershellExe,
        PowerShellLaunchOptions options,
        string workingDir,
        bool isInteractive)
    {
        var psArgs = new List<string>();

        if (!isInteractive && !string.IsNullOrEmpty(options.ScriptPath))
        {
            if (options.KeepWindowOpen)
            {
                psArgs.Add("-NoExit");
            }

            psArgs.Add("-File");
            psArgs.Add($"\"{options.ScriptPath}\"");
        }

        // Working directory is set on the process here, whereas the terminal path receives it via
        // -d.
        var psi = new ProcessStartInfo
        {
            FileName = powershellExe,
            Arguments = string.Join(" ", psArgs),
            UseShellExecute = true,
            WorkingDirectory = workingDir
        };

        if (options.RequireElevation)
        {
            psi.Verb = "runas";
            _logger.LogTrace("PowerShell will be launched with elevation");
        }

        return psi;
    }
}
