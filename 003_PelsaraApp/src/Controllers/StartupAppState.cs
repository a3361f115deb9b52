namespace Pelsara.App.Controllers;

/// <summary>
/// The application state handed from an instance to its elevated restart.
/// </summary>
public class StartupAppState
{
    public bool BackgroundMode { get; set; }
    public bool PelsaraUpdateActivation { get; set; }
}
