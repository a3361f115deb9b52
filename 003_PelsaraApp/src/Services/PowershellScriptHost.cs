/*
 * Runs a script in a separate Windows PowerShell 5.1 process and forwards its information,
 * warning, error and progress streams to the caller's callback as installation messages. RunScript
 * opens an out-of-process runspace, binds the script and its parameters, attaches the stream
 * handlers, and then starts the pipeline asynchronously. A cancellation registration stops the
 * pipeline. Progress events reuse the key and text of the most recent error through two captured
 * locals. The pipeline's output objects are returned as an array.
 */
using System.Management.Automation;
using System.Management.Automation.Runspaces;
using Pelsara.App.ViewModels.ViewData.Installations;

namespace Pelsara.App.Services;

internal class PowershellScriptHost : IPowershellScriptHost
{
    public async Task<object[]> RunScript(
        string script, 
        Dictionary<string, object> parameters, 
        Action<InstallationMessage> reportProgress,
        CancellationToken cancellationToken)
    {
        // The child process is Windows PowerShell 5.1, with no credential, no initialization
        // script and no 32-bit process.
        using var powerShellProcessInstance = new PowerShellProcessInstance(
            new Version(5, 1),
            null, 
            null,
            false);

        using var processRunSpace = RunspaceFactory.CreateOutOfProcessRunspace(
            new TypeTable(Array.Empty<string>()),
            powerShellProcessInstance);

        processRunSpace.Open();

        using var powershell = PowerShell.Create(processRunSpace);
        powershell.AddScript(script);
        foreach (var parameter in parameters)
            powershell.AddParameter(parameter.Key, parameter.Value);

        // Only the error handler writes these and only the progress handler reads them, so each
        // progress event carries the latest error. Before any error, it carries these initial
        // values.
        var lastProgressKey = "";
        var lastProgressMessage = "";

        powershell.Streams.Information.DataAdded += (_, args) =>
        {
            var info = powershell.Streams.Information[args.Index];
            var message = info.ToString();

            // The key hashes the timestamp plus the text, and string hashes in .NET vary per
            // process, so keys are comparable only within one run.
            var key = (info.TimeGenerated+message).GetHashCode().ToString();

            reportProgress(new InstallationMessage
            {
                Key = key,
                Message = message,
                Type = InstallationMessageType.Info
            });
        };

        powershell.Streams.Warning.DataAdded += (_, args) =>
        {
            var info = powershell.Streams.Warning[args.Index];
            var message =info.ToString();

            var key = (info.FullyQualifiedWarningId+ message).GetHashCode().ToString();

            reportProgress(new InstallationMessage
            {
                Key = key,
                Message = message,
                Type = InstallationMessageType.Info
            });
        };

        powershell.Streams.Error.DataAdded += (_, args) =>
        {
            var info = powershell.Streams.Error[args.Index];
            var message =info.ToString();

            var key = (info.FullyQualifiedErrorId + message).GetHashCode().ToString();

            reportProgress(new InstallationMessage
            {
                Key = key,
                Message = message,
                Type = InstallationMessageType.Error
            });

            lastProgressKey = key;
            lastProgressMessage = message;
        };

        powershell.Streams.Progress.DataAdded += (_, args) =>
        {
            var info = powershell.Streams.Progress[args.Index];
            // PercentComplete runs from 0 to 100, for example 45 becomes 0.45; -1 means no
            // percentage and becomes -0.01.
            var progress = info.PercentComplete * 1d / 100d;
            reportProgress(new InstallationMessage
            {
                Key = lastProgressKey,
                Message = lastProgressMessage,
                Type = InstallationMessageType.Info,
                Progress = progress
            });
        };


        var task = powershell.InvokeAsync();

        // If the token is already cancelled, Register runs the callback at once. Disposing the
        // registration at method exit stops later cancellations from calling Stop. Any exception
        // from Stop is logged rather than thrown.
        await using var _ = cancellationToken.Register(() =>
        {
            try
            {
                powershell.Stop();
            }
            catch (Exception e)
            {
                Serilog.Log.Logger.Error(e, "Exception while trying to close powershell script runner.");
            }
        });

        var results = await task;

        return results.Select(r => r).ToArray<object>();
    }

}
