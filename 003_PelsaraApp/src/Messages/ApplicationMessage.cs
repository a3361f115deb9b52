namespace Pelsara.App.Messages;

/// <summary>
/// A request to the application itself; Payload carries what the type needs, e.g. the
/// StartupAppState for StartupElevationRequired.
/// </summary>
public class ApplicationMessage
{
    public ApplicationMessageType Type { get; init; }
    public object? Payload { get; init; }
}
