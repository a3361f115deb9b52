namespace Pelsara.App.Messages;

/// <summary>
/// Asks the main window to show the page at Path, e.g. ["apps"].
/// </summary>
public record GotoPathMessage(string[] Path);
