/*
 * Collects a snapshot of the host machine and caches it for reuse. The snapshot covers Windows
 * edition, CPU, memory, virtualization and Hyper-V state, which pelsara tools are present, IPv4
 * networks, the VC runtime, PowerShell 7 and Windows Terminal paths, and the app version.
 * UpdateSystemInformation opens one out-of-process Windows PowerShell 5.1 runspace and hands it to
 * the checks that run cmdlets, while calling the WMI, registry, file-system and network helpers
 * directly. GetCachedSystemInfo returns the stored record or triggers a refresh, SetSystemInfo
 * overwrites it, and a one-slot semaphore serializes refreshes. Several helpers log and return a
 * fallback value on failure, whereas a failure reaching the refresh itself is logged and rethrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Management;
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using NETWORKLIST;

namespace Pelsara.App.Services;

/// <summary>
/// Holds one cached SystemInfo per instance; every field besides the cache is set once in the
/// constructor.
/// </summary>
public class SystemInfoService : ISystemInfoService
{
    private ILogger _log;
    /// <summary>
    /// COM network list manager created once and queried live on each HasInternetConnection call.
    /// </summary>
    private readonly INetworkListManager _networkListManager;
    /// <summary>
    /// Latch backing PendingRestart; once true it never returns to false.
    /// </summary>
    private bool _pendingRestart;
    /// <summary>
    /// Last successfully collected or externally supplied snapshot; null until the first refresh or
    /// SetSystemInfo call.
    /// </summary>
    private SystemInfo? _currentSystemInfo;
    /// <summary>
    /// Initial count 1, so at most one UpdateSystemInformation runs at a time.
    /// </summary>
    private readonly SemaphoreSlim _lock;

    public SystemInfoService(ILogger log)
    {
        _log = log;
        _networkListManager = new NetworkListManagerClass();
        _lock = new SemaphoreSlim(1);
    }

    /// <summary>
    /// Returns the cache without locking when it is filled; otherwise waits out any running refresh
    /// and collects only if the cache is still empty afterwards.
    /// </summary>
    public async ValueTask<SystemInfo> GetCachedSystemInfo(CancellationToken cancellationToken)
    {
        if (_currentSystemInfo != null)
            return _currentSystemInfo;

        // Acquiring and immediately releasing acts as a barrier: if a refresh holds the lock, this
        // waits until it has stored its result so the re-check below can see it. A cancelled token
        // makes WaitAsync throw before any collection starts.
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        _lock.Release();

        // Two callers that both find the cache empty here each run a full collection, one after
        // the other, because UpdateSystemInformation takes the lock itself.
        if (_currentSystemInfo == null)
            return await UpdateSystemInformation(cancellationToken).ConfigureAwait(false);

        return _currentSystemInfo;
    }

    public bool HasInternetConnection()
    {
        // Read live from the COM object on each call, so the value can differ from the one stored
        // in the snapshot.
        return _networkListManager.IsConnectedToInternet;
    }

    /// <summary>
    /// Setting true latches: a later false is ignored. Setting false while it is still false
    /// changes nothing, so only true ever has an effect.
    /// </summary>
    public bool PendingRestart
    {
        get => _pendingRestart;
        set
        {
            if (_pendingRestart)
                return;
            _pendingRestart = value;
        }
    }

    /// <summary>
    /// Replaces the cache without taking the lock; the next GetCachedSystemInfo returns this record
    /// without collecting anything.
    /// </summary>
    public void SetSystemInfo(SystemInfo systemInfo)
    {
        _currentSystemInfo = systemInfo;
    }

    /// <summary>
    /// Holds the semaphore for the whole collection and releases it in the finally block, including
    /// when a check throws or the token is cancelled.
    /// </summary>
    public async ValueTask<SystemInfo> UpdateSystemInformation(CancellationToken cancellationToken)
    {
        await _lock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            _log.LogDebug("Updating system info");
            
            // Starts a separate Windows PowerShell 5.1 process to host the runspace; both are
            // disposed when the method exits.
            using var runSpaceProcess = new PowerShellProcessInstance(
                new Version(5, 1), null, null, false);
            using var runSpace = 
                RunspaceFactory.CreateOutOfProcessRunspace(new TypeTable([]), 
                    runSpaceProcess);
            // The runspace must be open before the helpers create PowerShell instances on it; it
            // is shared by the Hyper-V service, pelsara module and Hyper-V module checks.
            runSpace.Open();

            // Computed first because CheckVirtualizationEnabled takes it as an argument below.
            var hyperVInstalled = await CheckHyperVInstalled(runSpace, cancellationToken).ConfigureAwait(false);
            var (version, isWindowsHome) = GetWindowsVersion();
            var appsInstalled = await GetPelsaraAppsInstalled(runSpace, cancellationToken).ConfigureAwait(false);
            var pelsaraZeroRunning = false;
            // The running check only happens when the pelsara-zero executable was found; otherwise
            // the value stays false.
            if (appsInstalled.Contains("pelsara-zero"))
            {
                pelsaraZeroRunning = PelsaraZeroStatus.IsRunning(_log);
            }
            
            var powerShell7Path = DetectPowerShell7();
            var windowsTerminalPath = DetectWindowsTerminal();
            var appVersion = GetAppVersion();
            var windowsVersion = Environment.OSVersion.Version.ToString();
            
            // Arguments are evaluated in order, so CheckHyperVPowerShellInstalled runs while the
            // runspace is still open, and RebootPending captures the latch at this moment. The
            // architecture is that of the running process, lowercased, for example X64 becoming
            // x64.
            var systemInfo = new SystemInfo(
                Version: version,
                IsWindowsHome: isWindowsHome,
                OperatingSystemArchitecture: RuntimeInformation.ProcessArchitecture.ToString().ToLowerInvariant(),
                CpuCores: Environment.ProcessorCount,
                MemoryBytes: GC.GetGCMemoryInfo().TotalAvailableMemoryBytes,
                appsInstalled,
                VirtualizationEnabled: CheckVirtualizationEnabled(hyperVInstalled),
                HyperVInstalled: hyperVInstalled,
                HyperVPowerShellInstalled: await CheckHyperVPowerShellInstalled(runSpace, cancellationToken)
                    .ConfigureAwait(false),
                HasInternetConnection: HasInternetConnection(),
                RebootPending: PendingRestart,
                Ipv4Networks: GetIpV4Networks().ToArray(),
                VcRuntimeVersion: GetVcRuntimeVersion(),
                PelsaraZeroRunning: pelsaraZeroRunning,
                PowerShell7Path: powerShell7Path,
                WindowsTerminalPath: windowsTerminalPath,
                AppVersion: appVersion,
                WindowsVersion: windowsVersion);

            _log.LogTrace("Dumping new systemInfo: {@systeminfo}", systemInfo);
            // The cache is replaced only on success; if any step throws, the previous snapshot
            // stays in place.
            _currentSystemInfo = systemInfo;
            return systemInfo;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error collecting system information");
            throw;
        }
        finally
        {
            _lock.Release();
        }
    }



    /// <summary>
    /// Reads the Version value under the x64 VC runtime key and strips leading 'v' characters
    /// before parsing, so v14.38.33130.00 becomes 14.38.33130.0. A missing key, empty or unparsable
    /// value, or registry error yields new Version(), which is 0.0.
    /// </summary>
    private Version GetVcRuntimeVersion()
    {
        try
        {
            using var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\14.0\VC\Runtimes\x64");
            if (key != null)
            {
                var version = key.GetValue("Version")?.ToString();
                if (!string.IsNullOrEmpty(version))
                {
                    _log.LogTrace("VC Runtime Version: {Version}", version);
                    if (Version.TryParse(version.TrimStart('v'), out var parsedVersion))
                    {
                        return parsedVersion;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error reading VC Runtime version from registry");
        }

        return new Version();
    }

    /// <summary>
    /// Uses the first Win32_OperatingSystem row only and returns from inside the loop; the fallback
    /// below runs only when WMI returns no rows. Exceptions from the query are not caught here.
    /// </summary>
    private (string versionString, bool isWindowsHome) GetWindowsVersion()
    {
        _log.LogTrace("Reading Windows Version");

        using var models = new ManagementObjectSearcher(
            @"SELECT Caption,OperatingSystemSKU FROM Win32_OperatingSystem");

        using var wmiVersion = models.Get();
        foreach (var result in wmiVersion)
        {
            var caption = result["Caption"]?.ToString() ?? string.Empty;
            _log.LogTrace("Windows Version: {Caption}", caption);
            // Falls back to 0 when the property is missing or not boxed as a uint; 0 is not in the
            // list below, so only the caption test can then mark the edition as Home.
            var sku = (result["OperatingSystemSKU"] as uint?) ?? 0;
            _log.LogTrace("Operating System SKU: {Sku}", sku);
            
            // https://learn.microsoft.com/de-de/windows/win32/cimwin32prov/win32-operatingsystem
            var windowsHomeSkus = new[] 
            { 
                101,
                99,
                98,
                100,
                2,
                5,
                3,
                26,
                11,
                47,
                68,
                66
            };

            // Either test is enough: a caption containing home in any casing, or a SKU found in
            // the list.
            var isWindowsHome = caption.Contains("home", StringComparison.OrdinalIgnoreCase) ||
                             Array.Exists(windowsHomeSkus, h => h == sku);
            
            _log.LogTrace("Is Windows Home: {IsWindowsHome}", isWindowsHome);
            
            return (caption, isWindowsHome);
        }

        _log.LogWarning("Could not determine Windows Version via WMI, using fallback version detection");
        // The fallback applies the same case-insensitive home substring test to the runtime's
        // version string.
        return (Environment.OSVersion.VersionString, 
            Environment.OSVersion.VersionString.Contains("home", StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// Returns names in a fixed order: pelsara-zero, pelsara-packer, pelsara-compute-client,
    /// pelsara-identity-client, each included only if found. The two executables are looked up on
    /// the PATH first and then at a default location; the two modules are looked up through the
    /// PowerShell runspace.
    /// </summary>
    private async ValueTask<string[]> GetPelsaraAppsInstalled(Runspace runSpace, CancellationToken cancellationToken)
    {
        var result = new List<string>();

        _log.LogTrace("Checking for Pelsara Apps");
        var pelsaraZeroLocation = FilePathHelper.GetFullPathFromWindows("pelsara-zero.exe");

        if(pelsaraZeroLocation != null)
        {
            _log.LogTrace("Found pelsara-zero at {ExecutablePath}", pelsaraZeroLocation);
        }
        
        
        // The default path for pelsara-zero is under Program Files, whereas pelsara-packer below
        // defaults to the per-user local application data folder.
        if (pelsaraZeroLocation == null)
        {
            _log.LogTrace("pelsara-zero not found in PATH, checking default installation path");
            pelsaraZeroLocation = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                "pelsara", "zero", "bin", "pelsara-zero.exe");
        }

        // The existence check applies to both a PATH hit and the default path, so a path that no
        // longer exists is not reported.
        if (File.Exists(pelsaraZeroLocation))
        {
            _log.LogTrace("Found pelsara-zero at {ExecutablePath}", pelsaraZeroLocation);
            result.Add("pelsara-zero");
        }

        _log.LogTrace("Checking for pelsara-packer");
        var packerLocation = FilePathHelper.GetFullPathFromWindows("pelsara-packer.exe");
        
        if (packerLocation != null)
        {
            _log.LogTrace("Found pelsara-packer at {ExecutablePath}",
                packerLocation);
        }

        if (packerLocation == null)
        {
            _log.LogTrace("pelsara-packer not found in PATH, checking default installation path");
            packerLocation = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                "pelsara", "packer", "bin", "pelsara-packer.exe");
        }

        if (File.Exists(packerLocation))
        {
            _log.LogTrace("Found pelsara-packer at {ExecutablePath}", packerLocation);
            result.Add("pelsara-packer");
        }

        // Each query gets its own PowerShell instance so the second Get-Module is not appended to
        // the first pipeline.
        var powershell = PowerShell.Create(runSpace);
        try
        {

            _log.LogTrace($"Checking for pelsara-compute-client");
            // ListAvailable finds modules on the module path even when they are not loaded, and
            // SilentlyContinue turns a missing module into an empty result. WaitAsync only
            // abandons the wait on cancellation; the finally block still disposes the instance.
            var pelsaraComputeResult = await powershell.AddCommand("Get-Module")
                .AddParameter("Name", "Pelsara.ComputeClient")
                .AddParameter("ListAvailable")
                .AddParameter("ErrorAction", "SilentlyContinue").InvokeAsync().WaitAsync(cancellationToken)
                .ConfigureAwait(false);

            
            if (pelsaraComputeResult.Count > 0)
            {
                _log.LogTrace("Found pelsara-compute-client");
                result.Add("pelsara-compute-client");
            }

        }
        finally
        {
            powershell.Dispose();
        }
        powershell = PowerShell.Create(runSpace);
        try
        {
            _log.LogTrace($"Checking for pelsara-identity-client");
            var pelsaraIdentityResult = await powershell.AddCommand("Get-Module")
                .AddParameter("Name", "Pelsara.IdentityClient")
                .AddParameter("ListAvailable")
                .AddParameter("ErrorAction", "SilentlyContinue").InvokeAsync().WaitAsync(cancellationToken)
                .ConfigureAwait(false);

            if (pelsaraIdentityResult.Count > 0)
            {
                _log.LogTrace("Found pelsara-identity-client");
                result.Add("pelsara-identity-client");
            }
        }
        finally
        {
            powershell.Dispose();
        }

        return result.ToArray();
    }

    /// <summary>
    /// Returns true as soon as WMI reports a running hypervisor, whatever the Hyper-V argument
    /// says. Otherwise it requires both the firmware virtualization flag and VM monitor mode
    /// extensions on the first processor, so firmware true with extensions false gives false. Any
    /// exception gives false.
    /// </summary>
    private bool CheckVirtualizationEnabled(bool hyperVInstalled)
    {
        try
        {
            _log.LogTrace("Checking if virtualization is enabled");

            using var computerModel = new ManagementObjectSearcher(
                "SELECT * FROM Win32_ComputerSystem");

            using var computers = computerModel.Get();
            // Only the first Win32_ComputerSystem row is read; a missing row or null property
            // leaves null, which falls through to the processor checks.
            var hypervisorPresent = (bool?)computers.Cast<ManagementObject>()
                .FirstOrDefault()?["HypervisorPresent"];

            _log.LogTrace("Hypervisor Present: {HypervisorPresent}",
                hypervisorPresent);

            if (hypervisorPresent == true)
            {
                if (hyperVInstalled)
                {
                    _log.LogTrace("Hypervisor present and Hyper-V installed");

                    return true;
                }
                return true;
            }


            using var processorModel = new ManagementObjectSearcher(
                "SELECT * FROM Win32_Processor");

            using var processors = processorModel.Get();
            var processor = processors.Cast<ManagementObject>()
                .FirstOrDefault();

            // A missing processor row or null property counts as false.
            var virtualizationSetting = (bool?)processor?["VirtualizationFirmwareEnabled"] ?? false;
            var vmMonitorModeExtensions = (bool?)processor?["VMMonitorModeExtensions"] ?? false;

            _log.LogTrace(
                "Virtualization Enabled: {VirtualizationEnabled}, VM Monitor Mode Extensions: {VmMonitorModeExtensions}",
                virtualizationSetting,
                vmMonitorModeExtensions);

            if (hypervisorPresent == true)
            {
                if (virtualizationSetting)
                {
                _log.LogTrace(
                    "Hypervisor present and virtualization enabled, do not check for VmMonitorModeExtensions");
                return true;
                }
            }

            return virtualizationSetting && vmMonitorModeExtensions;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error checking virtualization status");

            return false;
        }
    }

    /// <summary>
    /// Looks for the vmms service by name; any returned service counts, whatever its status. Errors
    /// other than a missing service propagate to UpdateSystemInformation.
    /// </summary>
    private async ValueTask<bool> CheckHyperVInstalled(Runspace runSpace, CancellationToken cancellationToken)
    {
        var powershell = PowerShell.Create(runSpace);
        try
        {
            _log.LogTrace($"Checking for Hyper-V Service");

            var result = await powershell.AddCommand("Get-Service")
                .AddParameter("Name", "vmms")
                .AddParameter("ErrorAction", "SilentlyContinue").InvokeAsync().WaitAsync(cancellationToken)
                .ConfigureAwait(false);

           
            _log.LogTrace($"Hyper-V Service found: {{found}}", result.Count > 0);
            return result.Count > 0;
        }
        finally
        {
            powershell.Dispose();
        }
    }

    /// <summary>
    /// Tests whether the Get-VM command can be resolved inside the 5.1 runspace, which stands in
    /// for the Hyper-V PowerShell module being available.
    /// </summary>
    private async ValueTask<bool> CheckHyperVPowerShellInstalled(Runspace runSpace, CancellationToken cancellationToken)
    {
        var powerShell = PowerShell.Create(runSpace);
        try
        {
            _log.LogTrace($"Checking for Hyper-V PowerShell Module");

            var result = await powerShell.AddCommand("Get-Command")
                .AddParameter("Name", "Get-VM")
                .AddParameter("ErrorAction", "SilentlyContinue")
                .InvokeAsync()
                .WaitAsync(cancellationToken)
                .ConfigureAwait(false);
           
            _log.LogTrace($"Hyper-V PowerShell Module found: {{found}}", result.Count > 0);
            return result.Count > 0;

        }
        finally
        {
            powerShell.Dispose();
        }
    }

    private IEnumerable<string> GetIpV4Networks()
    {
        _log.LogTrace(
            "Getting IPv4 Networks");

        try
        {
            var networks = NetworkInterface.GetAllNetworkInterfaces()
                .Select(ni => ni.GetIPProperties())
                .SelectMany(ipProps => ipProps.UnicastAddresses,
                    (ipProps, ip) => new { ipProps, ip })
                .Where(c => c.ip.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(c =>
                {
                    var baseAddress = GetNetworkBaseAddress(c.ip.Address, c.ip.PrefixLength);
                    return new { c, baseAddress };
                })
                .Select(c =>
                    new IPNetwork(c.baseAddress, c.c.ip.PrefixLength))
                .Select(nw => nw.ToString());

            // Materialized inside the try so that errors raised while enumerating interfaces are
            // caught and turn into an empty result.
            return networks.ToArray();
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error getting IPv4 Networks");
            return [];
        }
    }

    private static IPAddress GetNetworkBaseAddress(IPAddress address, int prefixLength)
    {
        var addressBytes = address.GetAddressBytes();
        var mask = ~((1 << (32 - prefixLength)) - 1);
        var maskBytes = BitConverter.GetBytes(mask);
        if (BitConverter.IsLittleEndian)
            Array.Reverse(maskBytes);

        for (var i = 0; i < addressBytes.Length; i++)
        {
            addressBytes[i] &= maskBytes[i];
        }

        return new IPAddress(addressBytes);
    }

    /// <summary>
    /// Searches in order: the PATH, then version-named folders under Program Files\PowerShell from
    /// newest to oldest, then Program Files\PowerShell\7. Returns the first pwsh.exe found, or null
    /// when nothing is found or an error occurs.
    /// </summary>
    private string? DetectPowerShell7()
    {
        try
        {
            _log.LogTrace("Checking for PowerShell 7");
            
            var pwshPath = FilePathHelper.GetFullPathFromWindows("pwsh.exe");
            if (!string.IsNullOrEmpty(pwshPath) && File.Exists(pwshPath))
            {
                _log.LogTrace("Found PowerShell 7 in PATH at {Path}", pwshPath);
                return pwshPath;
            }
            
            var programFilesPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            var pwshDirectory = Path.Combine(programFilesPath, "PowerShell");
            
            if (Directory.Exists(pwshDirectory))
            {
                // Version.Parse cannot throw here because the Where clause keeps only names that
                // TryParse accepts; ordering by Version puts 7.10 above 7.9.
                var versionDirs = Directory.GetDirectories(pwshDirectory)
                    .Where(dir => Version.TryParse(Path.GetFileName(dir), out _))
                    .OrderByDescending(dir => Version.Parse(Path.GetFileName(dir)))
                    .ToList();
                
                foreach (var versionDir in versionDirs)
                {
                    var exePath = Path.Combine(versionDir, "pwsh.exe");
                    if (File.Exists(exePath))
                    {
                        _log.LogTrace("Found PowerShell 7 at {Path}", exePath);
                        return exePath;
                    }
                }
            }
            
            // A folder named just 7 fails Version.TryParse, which needs at least two components,
            // so the scan above skips it and it is checked explicitly here.
            var commonPath = Path.Combine(programFilesPath, "PowerShell", "7", "pwsh.exe");
            if (File.Exists(commonPath))
            {
                _log.LogTrace("Found PowerShell 7 at {Path}", commonPath);
                return commonPath;
            }
            
            _log.LogTrace("PowerShell 7 not found");
            return null;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error detecting PowerShell 7");
            return null;
        }
    }
    
    /// <summary>
    /// Requires both a Microsoft.WindowsTerminal package folder and the wt.exe launcher under
    /// WindowsApps. It returns the launcher path, not the package path, and null when either is
    /// missing.
    /// </summary>
    private string? DetectWindowsTerminal()
    {
        try
        {
            _log.LogTrace("Checking for Windows Terminal");
            
            var localAppDataPath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
            var packagesDirectory = Path.Combine(localAppDataPath, "Packages");
            
            if (!Directory.Exists(packagesDirectory))
            {
                _log.LogTrace("Packages directory not found: {PackagesDir}", packagesDirectory);
                return null;
            }
            
            var wtDirs = Directory.GetDirectories(packagesDirectory, "Microsoft.WindowsTerminal*");
            
            if (wtDirs.Length == 0)
            {
                _log.LogTrace("No Windows Terminal packages found in {PackagesDir}", packagesDirectory);
                return null;
            }
            
            _log.LogTrace("Found {Count} Windows Terminal package(s): {Packages}", 
                wtDirs.Length, 
                string.Join(", ", wtDirs.Select(Path.GetFileName)));
            
            var wtPath = Path.Combine(localAppDataPath, "Microsoft", "WindowsApps", "wt.exe");
            
            if (!File.Exists(wtPath))
            {
                _log.LogTrace("Windows Terminal launcher not found at {Path}", wtPath);
                return null;
            }
            
            _log.LogTrace("Found Windows Terminal launcher at {Path}", wtPath);
            return wtPath;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error detecting Windows Terminal");
            return null;
        }
    }
    
    /// <summary>
    /// Reads the product version of pelsara-app.exe in the application base directory and drops
    /// everything from the first plus sign, so 1.4.2+5f3c becomes 1.4.2. A missing file or any
    /// other error gives unknown.
    /// </summary>
    private string GetAppVersion()
    {
        try
        {
            _log.LogTrace("Getting application version");
            
            var appExePath = Path.Combine(AppContext.BaseDirectory, "pelsara-app.exe");
            var fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(appExePath);
            
            var version = fileVersionInfo.ProductVersion ?? "unknown";

            if (version.Contains('+'))
            {
                var versionParts = version.Split('+');
                if (versionParts.Length > 1)
                {
                    version = versionParts[0];
                }
            }
            
            _log.LogTrace("Application version: {Version}", version);
            return version;
        }
        catch (Exception ex)
        {
            _log.LogError(ex, "Error getting application version");
            return "unknown";
        }
    }
}
