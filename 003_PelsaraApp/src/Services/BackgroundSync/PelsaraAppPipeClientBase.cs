/*
 * Sends a request over a connection borrowed from an inter-process connection pool, awaits a typed
 * reply, and then hands the connection back to the pool.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelsara.App.IPC;

namespace Pelsara.App.Services.BackgroundSync
{
    public class PelsaraAppPipeClientBase
    {
        private readonly IInterProcessConnectionPool _connectionPool;

        public PelsaraAppPipeClientBase(IInterProcessConnectionPool connectionPool)
        {
            _connectionPool = connectionPool;
        }

        public async Task<TOut> SendAndWaitReplyAsync<TIn, TOut>(string requestName, string expectedResponse, TIn request, CancellationToken cancellation)
        {
            var connection = await _connectionPool.OpenConnection(cancellation);
            try
            {
                return await connection.SendAndWaitReplyAsync<TIn, TOut>(requestName,expectedResponse, request, cancellation);
            }
            catch (System.Exception)
            {
                // On any failure, including cancellation, the connection is disposed before the
                // finally block still returns it to the pool, and the exception is rethrown
                // unchanged.
                connection.Dispose();
                throw;
            }
            finally
            {
                // This runs on success and failure alike, so each opened connection is released
                // once.
                _connectionPool.ReleaseConnection(connection);
            }
        }
    }
}
