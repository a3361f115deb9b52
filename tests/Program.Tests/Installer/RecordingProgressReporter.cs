using System.Collections.Generic;
using System.Threading.Tasks;
using InstallerStub;

namespace Program.Tests.Installer;

public sealed class RecordingProgressReporter : IProgressReporter
{
    public List<double> Progress { get; } = new();
    public List<string> Messages { get; } = new();

    public Task<double> GetCurrentProgress() => Task.FromResult(Progress.Count == 0 ? 0 : Progress[^1]);

    public Task SetProgress(double progress)
    {
        lock (Progress) Progress.Add(progress);
        return Task.CompletedTask;
    }

    public Task SetMessage(string message)
    {
        Messages.Add(message);
        return Task.CompletedTask;
    }
}
