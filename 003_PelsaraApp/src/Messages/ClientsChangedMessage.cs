using Pelsara.App.Services.BackgroundSync;

namespace Pelsara.App.Messages;

/// <summary>
/// The client list as last read from pelsara-zero.
/// </summary>
public record ClientsChangedMessage(IReadOnlyList<PelsaraClient> Clients);
