using System.Text.Json;
using Pelsara.App.Properties;

namespace Pelsara.App.Controllers;

/// <summary>
/// The application's state: taken from the command line, or restored from the state an
/// elevation restart saved in the settings, which is then cleared.
/// </summary>
public class ApplicationStateService
{
    private const string BackgroundFlag = "--background";

    public ApplicationStateService(string[] args)
    {
        BackgroundMode = args.Contains(BackgroundFlag);

        var savedState = Settings.Default.AppState;
        if (string.IsNullOrEmpty(savedState))
            return;

        var state = JsonSerializer.Deserialize<StartupAppState>(Convert.FromBase64String(savedState));
        BackgroundMode = state?.BackgroundMode ?? BackgroundMode;
        PelsaraUpdateActivation = state?.PelsaraUpdateActivation ?? false;

        Settings.Default.AppState = "";
        Settings.Default.Save();
    }

    public bool BackgroundMode { get; }

    public bool PelsaraUpdateActivation { get; set; }
}
