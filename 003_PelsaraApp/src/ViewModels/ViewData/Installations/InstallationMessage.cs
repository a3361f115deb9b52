namespace Pelsara.App.ViewModels.ViewData.Installations;

/// <summary>
/// One message of an installation script; Progress runs from 0 to 1 when the script reports it.
/// </summary>
public class InstallationMessage
{
    public string Key { get; init; } = string.Empty;
    public string Message { get; init; } = string.Empty;
    public InstallationMessageType Type { get; init; }
    public double? Progress { get; init; }
}
