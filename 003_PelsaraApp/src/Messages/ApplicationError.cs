namespace Pelsara.App.Messages;

/// <summary>
/// An error the application shows to the user.
/// </summary>
public record ApplicationError(string Message);
