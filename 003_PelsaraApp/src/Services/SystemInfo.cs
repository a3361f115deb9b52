namespace Pelsara.App.Services;

/// <summary>
/// What the app knows of the machine it runs on.
/// </summary>
public record SystemInfo(
    string Version,
    bool IsWindowsHome,
    string OperatingSystemArchitecture,
    int CpuCores,
    long MemoryBytes,
    string[] AppsInstalled,
    bool VirtualizationEnabled,
    bool HyperVInstalled,
    bool HyperVPowerShellInstalled,
    bool HasInternetConnection,
    bool RebootPending,
    string[] Ipv4Networks,
    Version VcRuntimeVersion,
    bool PelsaraZeroRunning,
    string? PowerShell7Path,
    string? WindowsTerminalPath,
    string AppVersion,
    string WindowsVersion);
