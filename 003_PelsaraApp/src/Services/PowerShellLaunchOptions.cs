namespace Pelsara.App.Services;

/// <summary>
/// A PowerShell session to launch: interactive when ScriptPath is empty, in the user's profile
/// folder when WorkingDirectory is null.
/// </summary>
public record PowerShellLaunchOptions
{
    public string? ScriptPath { get; init; }
    public string? WorkingDirectory { get; init; }
    public bool KeepWindowOpen { get; init; }
    public bool RequireElevation { get; init; }
}
