namespace Pelsara.App.IPC;

public interface IInterProcessConnectionPool
{
    /// <summary>
    /// Hands out an idle connection, or connects a new one.
    /// </summary>
    Task<IInterProcessConnection> OpenConnection(CancellationToken cancellationToken);

    /// <summary>
    /// Takes a connection back; it is kept for reuse only while it is still usable.
    /// </summary>
    void ReleaseConnection(IInterProcessConnection connection);
}
