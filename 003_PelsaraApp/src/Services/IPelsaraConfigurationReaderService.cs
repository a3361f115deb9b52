/*
 * Asks for a fresh client list, which the implementation then broadcasts on the messenger.
 */
namespace Pelsara.App.Services;

public interface IPelsaraConfigurationReaderService
{
    Task RefreshClients(CancellationToken cancellationToken);
}
