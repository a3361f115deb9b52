/*
 * Installs an MSIX package by running Add-AppxPackage in an out-of-process PowerShell 5.1
 * runspace. AddAppxPackage returns null on success or the error text otherwise. InstallPackage
 * extracts the hexadecimal HRESULTs from that text and retries once after a delay if any falls in
 * the certificate facility. On final failure it writes the Appx logs named in the text to the
 * logger, then throws an InstallerException with the largest HRESULT found. Log retrieval uses the
 * same runspace setup with Get-AppxLog and never lets its own errors escape.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace InstallerStub
{
    public class MsixInstaller
    {
        public static async Task InstallPackage(string path, ILogger logger, IProgressReporter progressReporter)
        {
            using (var fakeProgressReporter = new FakeProgressReporter(progressReporter))
            {
                fakeProgressReporter.Start();
                // A null result means the call finished without errors, so the method returns at
                // once.
                var message = await AddAppxPackage(path, logger, fakeProgressReporter);
                if (message == null)
                    return;

                // For example, text containing 0x800B0100 yields one value, and text with no
                // eight-digit hex codes yields an empty list.
                var hResults = GetHResults(message);

                // Workaround if certificate is not trusted
                if (hResults.Any(IsCertificateIssue))
                {
                    // newly installed certificate needs some moment, otherwise you are receiving
                    // 0x800B0100 - (The app package had an unsigned or tampered file, or the
                    // digital signing certificate is not valid. (Exception from HRESULT: 0x800B0100))
                    // Very ugly and unclean workaround, but it works.
                    await Task.Delay(5000);
                    // Only one retry is made, and its result replaces the first attempt's message
                    // and HRESULTs.
                    message = await AddAppxPackage(path, logger, fakeProgressReporter);
                    if (message == null)
                        return;

                    hResults = GetHResults(message);
                }

                // Reached only after a failed attempt. The Appx logs referenced in the error text
                // are written before throwing.
                await DumpAppxLogs(message, logger);
                await fakeProgressReporter.Complete();
                // GetBestHResult picks the error code, and the full error text becomes the
                // exception message.
                throw new InstallerException(InstallerComponent.Msix, GetBestHResult(hResults), message);
            }
        }

        private static async Task<string> AddAppxPackage(string path, ILogger logger,
            IProgressReporter progressReporter)
        {
            using (var ps = System.Management.Automation.PowerShell.Create())
            {
                // The two switches let the cmdlet install over a running app and over any
                // installed version instead of failing on those cases.
                ps
                    .AddCommand("Add-AppxPackage")
                    .AddParameter("Path", path)
                    .AddParameter("ForceApplicationShutdown")
                    .AddParameter("ForceUpdateFromAnyVersion");

                // The cmdlet runs in a separate PowerShell 5.1 process rather than in this one.
                // That process is released when this using block ends.
                using (var commandTarget =
                       new System.Management.Automation.Runspaces.PowerShellProcessInstance(
                           new Version(5, 1), // the version of PowerShell we want to connect to, i.e. v5.1
                           null, // when executing out-of-process commands we don't want process credentials
                           null, // use this if you want to use a custom host (i.e. a custom PSHost)
                           false // make this true if you want to create a UI PowerShell process
                       ))
                {
                    using (var runspace =
                           System.Management.Automation.Runspaces.RunspaceFactory.CreateOutOfProcessRunspace(
                               new System.Management.Automation.Runspaces.TypeTable(Array.Empty<string>()),
                               commandTarget))
                    {
                        // The runspace must be opened and assigned to ps before BeginInvoke.
                        runspace.Open();

                        ps.Runspace = runspace;

                        // Each progress record's percentage is logged and forwarded to the
                        // reporter passed in, which InstallPackage supplies as the
                        // FakeProgressReporter. The handlers are async lambdas, so the invocation
                        // does not wait for them.
                        ps.Streams.Progress.DataAdding += async (e, args) =>
                        {
                            var progressRecord = (System.Management.Automation.ProgressRecord)args.ItemAdded;
                            await logger.LogVerbose(
                                $"Progress reported: id={progressRecord.ActivityId}, percent={progressRecord.PercentComplete}");
                            await progressReporter.SetProgress(progressRecord.PercentComplete);
                        };

                        // Information, warning and error records are copied to the logger at the
                        // matching level.
                        ps.Streams.Information.DataAdding += async (e, args) =>
                        {
                            var informationRecord = (System.Management.Automation.InformationRecord)args.ItemAdded;
                            await logger.LogInformation($"{informationRecord}");
                        };

                        ps.Streams.Warning.DataAdding += async (e, args) =>
                        {
                            var warningRecord = (System.Management.Automation.WarningRecord)args.ItemAdded;
                            await logger.LogWarning($"{warningRecord}");
                        };

                        ps.Streams.Error.DataAdding += async (e, args) =>
                        {
                            var errorRecord = (System.Management.Automation.ErrorRecord)args.ItemAdded;
                            await logger.LogError($"{errorRecord}");

                        };

                        // Stop makes non-terminating errors terminating, so the pipeline halts at
                        // the first failure.
                        var psInvocationSettings = new System.Management.Automation.PSInvocationSettings
                            { ErrorActionPreference = System.Management.Automation.ActionPreference.Stop };
                        try
                        {
                            // FromAsync turns the Begin/End pair into an awaitable task, and
                            // EndInvoke rethrows failures from the pipeline.
                            await System.Threading.Tasks.Task.Factory.FromAsync(
                                ps.BeginInvoke<object>(null, psInvocationSettings, null, null), ps.EndInvoke);
                        }
                        catch (System.Management.Automation.RemoteException ex)
                        {
                            // A failure raised in the remote process stops the pipeline; its text
                            // is returned like the error stream's, so its HRESULTs are parsed.
                            return ex.Message;
                        }

                        // If no exception was thrown, the records in the error stream are joined
                        // one per line. No errors means success, reported as null.
                        return ps.HadErrors
                            ? string.Join(Environment.NewLine, ps.Streams.Error.Select(e => e.ToString()))
                            : null;
                    }
                }
            }
        }

        private static async Task DumpAppxLogs(string message, ILogger logger)
        {
            try
            {
                // Matches ids written as "[ActivityId] " followed by hex digits and dashes.
                // Distinct removes repeats so each log is fetched once.
                var regex = new Regex(@"\[ActivityId\] ([0-9a-fA-F-]+)");
                var activities = regex.Matches(message)
                    .Cast<Match>()
                    .Select(m => m.Groups[1].Value)
                    .Distinct();

                // Logs are fetched one after another, each in its own PowerShell process.
                foreach (var activityId in activities)
                    await DumpAppxLog(activityId, logger);
            }
            catch (Exception e)
            {
                // Log fetching is diagnostic only. Failures are logged and swallowed so
                // InstallPackage can still throw its InstallerException.
                await logger.LogError(e, $"Failed to fetch Appx logs");
            }
        }

        private static async Task DumpAppxLog(string activityId, ILogger logger)
        {
            try
            {
                using (var ps = System.Management.Automation.PowerShell.Create())
                {
                    // Out-String renders the log entries as text, so the result holds strings
                    // ready to join.
                    ps
                        .AddCommand("Get-AppxLog")
                        .AddParameter("ActivityId", activityId)
                        .AddCommand("Out-String");

                    using (var commandTarget =
                           new System.Management.Automation.Runspaces.PowerShellProcessInstance(
                               new Version(5, 1), // the version of PowerShell we want to connect to, i.e. v5.1
                               null, // when executing out-of-process commands we don't want process credentials
                               null, // use this if you want to use a custom host (i.e. a custom PSHost)
                               false // make this true if you want to create a UI PowerShell process
                           ))
                    {
                        using (var runspace =
                               System.Management.Automation.Runspaces.RunspaceFactory.CreateOutOfProcessRunspace(
                                   new System.Management.Automation.Runspaces.TypeTable(Array.Empty<string>()),
                                   commandTarget))
                        {
                            runspace.Open();
                            ps.Runspace = runspace;

                            var psInvocationSettings =
                                new System.Management.Automation.PSInvocationSettings
                                    { ErrorActionPreference = System.Management.Automation.ActionPreference.Stop };

                            var result = await System.Threading.Tasks.Task.Factory.FromAsync(
                                ps.BeginInvoke<object>(null, psInvocationSettings, null, null), ps.EndInvoke);

                            // Every result object is written one per line under a header naming
                            // the activity.
                            await logger.LogInformation($"Appx log for activity {activityId}:{Environment.NewLine}" +
                                                        $"{string.Join(Environment.NewLine, result.Select(r => r.ToString()))}");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Per-activity failures are logged and swallowed, so one failed lookup does not
                // stop the rest.
                await logger.LogError(e, $"Failed to fetch Appx log for activity {activityId}");
            }
        }

        private static IReadOnlyList<int> GetHResults(string message)
        {
            // Captures every 0x-prefixed run of exactly eight hex digits. Parsed into a signed
            // 32-bit int, a code with the high bit set, such as 0x800B0100, becomes negative.
            var regex = new Regex(@"0x([0-9a-fA-F]{8})");
            try
            {
                return regex.Matches(message)
                    .Cast<Match>()
                    .Select(m => m.Groups[1].Value)
                    .Select(v => int.Parse(v, NumberStyles.HexNumber))
                    .ToList();
            }
            catch
            {
                // A parse failure returns a single placeholder code instead of throwing.
                return new[] { ErrorCodes.MsixInvalidHResult };
            }
        }

        private static int GetBestHResult(IReadOnlyList<int> hResults)
        {
            // The numerically largest value wins, so values 2 and 5 give 5. FirstOrDefault returns
            // 0 for an empty list, and a 0 result maps to MsixNoHResult.
            var hResult = hResults.OrderByDescending(r => r).FirstOrDefault();
            return hResult == 0 ? ErrorCodes.MsixNoHResult : hResult;
        }

        /// <summary>
        /// Reads the 11-bit facility field (bits 16 to 26) of the HRESULT. For 0x800B0100, shifting
        /// by 16 leaves 0x800B in the low bits (sign-extended for the negative int), and masking
        /// with 0x7FF leaves 0x00B, so it counts as a certificate issue.
        /// </summary>
        private static bool IsCertificateIssue(int hResult)
        {
            // 0x0B consists of 11 
            return ((hResult >> 16) & 0x7FF) == 0x0B;
        }
    }
}
