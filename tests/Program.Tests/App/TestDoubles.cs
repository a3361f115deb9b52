using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Pelsara.App.IPC;
using PelsaraZero.Stub;

namespace Program.Tests.App;

public sealed class ListLogger<T> : ILogger<T>
{
    public List<(LogLevel Level, Exception? Exception)> Entries { get; } = new();

    public IDisposable? BeginScope<TState>(TState state) where TState : notnull => null;
    public bool IsEnabled(LogLevel logLevel) => true;

    public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception? exception,
        Func<TState, Exception?, string> formatter)
    {
        lock (Entries) Entries.Add((logLevel, exception));
    }
}

/// <summary>
/// Records every connection the real pool hands out.
/// </summary>
public sealed class RecordingPool(IInterProcessConnectionPool pool) : IInterProcessConnectionPool
{
    public List<IInterProcessConnection> Opened { get; } = new();

    public async Task<IInterProcessConnection> OpenConnection(CancellationToken cancellationToken)
    {
        var connection = await pool.OpenConnection(cancellationToken);
        Opened.Add(connection);
        return connection;
    }

    public void ReleaseConnection(IInterProcessConnection connection) => pool.ReleaseConnection(connection);
}

/// <summary>
/// The pelsara-zero stand-in on a pipe of the test's own, until disposed.
/// </summary>
public sealed class ZeroServer : IDisposable
{
    public const string Catlets = """[{"Id":"c-1","Name":"build-agent"}]""";
    public const string Clients = """[{"ClientId":"system-client","ClientName":"System client","Configuration":"zero"}]""";

    private readonly CancellationTokenSource _stop = new();

    public ZeroServer()
    {
        _ = new PelsaraZeroPipeServer(PipeName, Catlets, Clients).RunAsync(_stop.Token);
    }

    public string PipeName { get; } = "zero-test-" + Guid.NewGuid().ToString("N")[..12];

    public void Dispose() => _stop.Cancel();
}
