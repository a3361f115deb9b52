/*
 * A client configured in pelsara-zero: its identifier, name and configuration.
 */
namespace Pelsara.App.Services.BackgroundSync;

public record PelsaraClient(string ClientId, string ClientName, string Configuration);
