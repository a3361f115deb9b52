/*
 * Sends a GetClients request to pelsara-zero expecting a ClientList reply, keeps the list, and
 * then broadcasts it as a ClientsChangedMessage.
 */
using CommunityToolkit.Mvvm.Messaging;
using Pelsara.App.IPC;
using Pelsara.App.Messages;

namespace Pelsara.App.Services.BackgroundSync;

/// <summary>
/// Reads the configured clients from pelsara-zero and sends the list on the messenger.
/// </summary>
public class PelsaraConfigurationReaderService : PelsaraAppPipeClientBase, IPelsaraConfigurationReaderService
{
    private readonly IMessenger _messenger;

    public PelsaraConfigurationReaderService(IInterProcessConnectionPool connectionPool, IMessenger messenger)
        : base(connectionPool)
    {
        _messenger = messenger;
    }

    public IReadOnlyList<PelsaraClient> Clients { get; private set; } = [];

    public async Task RefreshClients(CancellationToken cancellationToken)
    {
        // If the request throws, Clients keeps its previous list and no message is sent.
        Clients = await SendAndWaitReplyAsync<object?, PelsaraClient[]>("GetClients", "ClientList", null, cancellationToken);
        _messenger.Send(new ClientsChangedMessage(Clients));
    }
}
