using System.Configuration;

namespace Pelsara.App.Properties;

/// <summary>
/// The user's settings, saved in the user's configuration file.
/// </summary>
internal sealed class Settings : ApplicationSettingsBase
{
    public static Settings Default { get; } = (Settings)Synchronized(new Settings());

    /// <summary>
    /// Base64 JSON of the StartupAppState handed to an elevated restart; empty otherwise.
    /// </summary>
    [UserScopedSetting]
    [DefaultSettingValue("")]
    public string AppState
    {
        get => (string)this[nameof(AppState)];
        set => this[nameof(AppState)] = value;
    }
}
