namespace Pelsara.App.Services;

public interface IPowerShellEventService
{
    /// <summary>
    /// Makes the event pipe's name known to the PowerShell sessions the app starts.
    /// </summary>
    void SetPipeName(string pipeName);

    void ProcessPowerShellEvent(string eventType, object message);
}
