using Pelsara.App.Services.BackgroundSync;

namespace Pelsara.App.Messages;

/// <summary>
/// The catlet list as last read from pelsara-zero.
/// </summary>
public record CatletsChangedMessage(IReadOnlyList<Catlet> Catlets);
