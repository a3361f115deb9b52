/*
 * Installs components by running external executables: an MSI through msiexec, and a package
 * through the package manager executable under Program Files. Both entry points wrap the caller's
 * progress reporter in a FakeProgressReporter, start it before the process runs and complete it
 * only after a successful exit. ExecuteProcess launches the process hidden and blocks until it
 * exits. It turns a failed start or a non-zero exit code into an InstallerException tagged with
 * the given component.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace InstallerStub
{
    public static class MsixCoreInstaller
    {
        public static async Task InstallMsi(string msiPath, ILogger logger, IProgressReporter progressReporter)
        {
            using (var fakeProgressReporter = new FakeProgressReporter(progressReporter))
            {
                // The MSI log sits beside the package with .log appended, so dir\setup.msi gives
                // dir\setup.msi.log.
                var msiLogPath = Path.Combine(Path.GetDirectoryName(msiPath), Path.GetFileName(msiPath) + ".log");
                try
                {
                    fakeProgressReporter.Start();
                    // /quiet suppresses msiexec's UI, and /l* writes a log with all information to
                    // the path above.
                    await ExecuteProcess("msiexec.exe", $"/i \"{msiPath}\" /quiet /l* \"{msiLogPath}\"", logger,
                        InstallerComponent.MsixCoreMsi);
                    await fakeProgressReporter.Complete();
                }
                finally
                {
                    // Runs on success and on failure, so the MSI log is copied into the installer
                    // log whenever msiexec created it.
                    if (File.Exists(msiLogPath))
                        using (var logReader = new StreamReader(msiLogPath))
                        {
                            var log = await logReader.ReadToEndAsync();
                            await logger.LogInformation(log);
                        }
                }
            }
        }


        public static async Task InstallPackage(string packagePath, ILogger logger, IProgressReporter progressReporter)
        {
            using (var fakeProgressReporter = new FakeProgressReporter(progressReporter))
            {
                fakeProgressReporter.Start();
                // The executable path is built from the current process's Program Files folder.
                await ExecuteProcess(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
                        "msixmgr",
                        "msixmgr.exe"),
                    $"-quietUX -AddPackage \"{packagePath}\"", logger, InstallerComponent.MsixCore);
                await fakeProgressReporter.Complete();
            }
        }

        /// <summary>
        /// Logs the full command line first so a failing call can be reproduced from the log.
        /// </summary>
        private static async Task ExecuteProcess(
            string executablePath, string arguments, ILogger logger, InstallerComponent component)
        {
            await logger.LogInformation($"Executing process '{executablePath} {arguments}'");
            using (var process = new Process())
            {
                // Starts the tool without a shell and without a window, so it runs invisibly and
                // its exit code can be read directly.
                process.StartInfo = new ProcessStartInfo(executablePath, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                if (!process.Start())
                {
                    var errorMessage = $"Process '{executablePath} {arguments}' failed to start";
                    await logger.LogError("Process execution failed: " + errorMessage);
                    throw new InstallerException(component, ErrorCodes.ProcessNotStarted,
                        errorMessage);
                }

                // WaitForExit blocks the calling thread until the process ends.
                process.WaitForExit();

                if (process.ExitCode != 0)
                {
                    var errorMessage =
                        $"Process '{executablePath} {arguments}' fails with non-zero exit code {process.ExitCode}";
                    await logger.LogError("Process execution failed: " + errorMessage);
                    // The exit code itself becomes the error code, so a process exiting with 5
                    // yields code 5 for the given component.
                    throw new InstallerException(component, process.ExitCode,
                        errorMessage);
                }

            }
        }
    }
}
