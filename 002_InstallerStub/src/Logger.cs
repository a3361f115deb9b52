/*
 * Appends timestamped, level-prefixed lines to a text file. The semaphore makes concurrent async
 * callers write one whole line at a time, and AutoFlush pushes each line to the file as it is
 * written.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace InstallerStub;

public sealed class Logger : ILogger, IDisposable
{
    private readonly StreamWriter _writer;
    private readonly SemaphoreSlim _semaphore = new(1, 1);

    public Logger(string filePath)
    {
        // A StreamWriter opened on a path creates or overwrites the file, so each Logger starts a
        // fresh log.
        _writer = new StreamWriter(filePath);
        _writer.AutoFlush = true;
    }

    public Task LogError(string message)
    {
        return WriteLine("ERROR: " + message);
    }

    public Task LogError(Exception ex, string message)
    {
        return WriteLine($"ERROR: {message}{Environment.NewLine}{ex}");
    }

    public Task LogInformation(string message)
    {
        return WriteLine("INFO: " + message);
    }

    public Task LogWarning(string message)
    {
        return WriteLine("WARN: " + message);
    }

    public Task LogVerbose(string message)
    {
        return WriteLine("VERBOSE: " + message);
    }

    public async Task WriteLine(string message)
    {
        await _semaphore.WaitAsync();
        try
        {
            // Timestamps are UTC in the sortable 's' format, with no time-zone suffix.
            await _writer.WriteLineAsync($"{DateTimeOffset.UtcNow:s} {message}");
        }
        finally
        {
            _semaphore.Release();
        }
    }

    public void Dispose()
    {
        _writer.Dispose();
    }
}
