using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Pelsara.App.Services;
using Xunit;

namespace Program.Tests.App;

public class PowerShellLauncherServiceTests
{
    // harmless programs of this machine stand in for Windows Terminal and PowerShell 7
    private const string Terminal = "/bin/true";
    private const string PowerShell7 = "/bin/echo";

    private static async Task<System.Diagnostics.ProcessStartInfo> Launch(string? terminal, string? powerShell7,
        PowerShellLaunchOptions options)
    {
        var systemInfoService = new SystemInfoService(NullLogger.Instance);
        systemInfoService.SetSystemInfo(new SystemInfo("Windows 11 Pro", false, "x64", 4, 1L << 33, [], true, true,
            true, true, false, [], new Version(), false, powerShell7, terminal, "0.4.2", "10.0.22631"));
        var launcher = new PowerShellLauncherService(systemInfoService, NullLogger<PowerShellLauncherService>.Instance);

        using var process = await launcher.Launch(options, CancellationToken.None);
        await process.WaitForExitAsync();
        return process.StartInfo;
    }

    [Fact]
    public async Task A_script_opens_in_a_terminal_tab_with_PowerShell_7_and_NoExit_before_File()
    {
        var workingDirectory = Path.GetTempPath();

        var startInfo = await Launch(Terminal, PowerShell7,
            new PowerShellLaunchOptions { ScriptPath = "install.ps1", WorkingDirectory = workingDirectory, KeepWindowOpen = true });

        Assert.Equal(Terminal, startInfo.FileName);
        Assert.Equal($"-w 0 new-tab -d \"{workingDirectory}\" {PowerShell7} -NoExit -File \"install.ps1\"", startInfo.Arguments);

        // a drive root's backslash must not escape the closing quote
        var rootStartInfo = await Launch(Terminal, PowerShell7, new PowerShellLaunchOptions { WorkingDirectory = @"C:\" });
        Assert.Equal($@"-w 0 new-tab -d ""C:\\"" {PowerShell7}", rootStartInfo.Arguments);
    }

    [Fact]
    public async Task Without_PowerShell_7_the_terminal_runs_Windows_PowerShell()
    {
        var startInfo = await Launch(Terminal, null, new PowerShellLaunchOptions());

        Assert.Equal(Terminal, startInfo.FileName);
        Assert.EndsWith("powershell.exe", startInfo.Arguments);
    }

    [Fact]
    public async Task Without_a_terminal_PowerShell_runs_directly_in_the_working_directory()
    {
        var workingDirectory = Path.GetTempPath();

        var startInfo = await Launch(null, PowerShell7,
            new PowerShellLaunchOptions { ScriptPath = "install.ps1", WorkingDirectory = workingDirectory });

        Assert.Equal(PowerShell7, startInfo.FileName);
        Assert.Equal("-File \"install.ps1\"", startInfo.Arguments);
        Assert.Equal(workingDirectory, startInfo.WorkingDirectory);
    }
}
