/*
 * Asks for a fresh catlet list, which the implementation then broadcasts on the messenger.
 */
namespace Pelsara.App.Services;

public interface ICatletReaderService
{
    Task RefreshCatlets(CancellationToken cancellationToken);
}
