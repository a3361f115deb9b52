/*
 * Sends a GetCatlets request to pelsara-zero expecting a CatletList reply, keeps the list, and
 * then broadcasts it as a CatletsChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging;
using Pelsara.App.IPC;
using Pelsara.App.Messages;

namespace Pelsara.App.Services.BackgroundSync;

/// <summary>
/// Reads the catlets from pelsara-zero and sends the list on the messenger.
/// </summary>
public class CatletReaderService : PelsaraAppPipeClientBase, ICatletReaderService
{
    private readonly IMessenger _messenger;

    public CatletReaderService(IInterProcessConnectionPool connectionPool, IMessenger messenger) : base(connectionPool)
    {
        _messenger = messenger;
    }

    public IReadOnlyList<Catlet> Catlets { get; private set; } = [];

    public async Task RefreshCatlets(CancellationToken cancellationToken)
    {
        // If the request throws, Catlets keeps its previous list and no message is sent.
        Catlets = await SendAndWaitReplyAsync<object?, Catlet[]>("GetCatlets", "CatletList", null, cancellationToken);
        _messenger.Send(new CatletsChangedMessage(Catlets));
    }
}
