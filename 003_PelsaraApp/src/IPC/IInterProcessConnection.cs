namespace Pelsara.App.IPC;

public interface IInterProcessConnection : IDisposable
{
    /// <summary>
    /// Sends the request under requestName and returns the reply's data; fails when the reply is
    /// not the expected response.
    /// </summary>
    Task<TOut> SendAndWaitReplyAsync<TIn, TOut>(string requestName, string expectedResponse, TIn request,
        CancellationToken cancellationToken);
}
