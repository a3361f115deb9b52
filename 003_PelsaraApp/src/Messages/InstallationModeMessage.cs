namespace Pelsara.App.Messages;

/// <summary>
/// Sent when an installation starts (true) and when it ends (false).
/// </summary>
public record InstallationModeMessage(bool ActiveInstallation);
