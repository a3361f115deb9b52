/*
 * Runs a PowerShell script with named parameters, passes installation messages to a callback, and
 * returns an array of results.
 */
using Pelsara.App.ViewModels.ViewData.Installations;

namespace Pelsara.App.Services;

public interface IPowershellScriptHost
{
    Task<object[]> RunScript(
        string script,
        Dictionary<string, object> parameters,
        Action<InstallationMessage> reportProgress,
        CancellationToken cancellationToken);
}
