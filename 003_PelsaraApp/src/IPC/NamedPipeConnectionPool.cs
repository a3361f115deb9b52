/*
 * Reuses idle connections to one named pipe and connects a new one, with a two-second timeout,
 * when no usable idle connection is left. Dead connections found while searching are disposed.
 * Released connections are kept only while still connected.
 */
using System.Collections.Concurrent;

namespace Pelsara.App.IPC;

/// <summary>
/// Pools the connections to the local pelsara-zero service's named pipe.
/// </summary>
public class NamedPipeConnectionPool : IInterProcessConnectionPool
{
    private static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(2);
    private readonly string _pipeName;
    private readonly ConcurrentBag<NamedPipeConnection> _idleConnections = new();

    public NamedPipeConnectionPool(string pipeName)
    {
        _pipeName = pipeName;
    }

    public async Task<IInterProcessConnection> OpenConnection(CancellationToken cancellationToken)
    {
        // For example, with two idle connections where the first is dead, the first is disposed
        // and the second is returned.
        while (_idleConnections.TryTake(out var connection))
        {
            if (connection.IsUsable)
                return connection;
            connection.Dispose();
        }

        return await NamedPipeConnection.Connect(_pipeName, ConnectTimeout, cancellationToken);
    }

    public void ReleaseConnection(IInterProcessConnection connection)
    {
        if (connection is NamedPipeConnection { IsUsable: true } usableConnection)
            _idleConnections.Add(usableConnection);
        else
            connection.Dispose();
    }
}
