using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Pelsara.App.Messages;

namespace Pelsara.App.Services;

/// <summary>
/// Hands the event pipe's name to PowerShell sessions and the events they report to the app.
/// </summary>
public class PowerShellEventService : IPowerShellEventService
{
    /// <summary>
    /// The environment variable through which started PowerShell sessions find the event pipe.
    /// </summary>
    public const string PipeNameVariable = "PELSARA_APP_EVENTS_PIPE";

    private readonly IMessenger _messenger;
    private readonly ILogger<PowerShellEventService> _logger;

    public PowerShellEventService(IMessenger messenger, ILogger<PowerShellEventService> logger)
    {
        _messenger = messenger;
        _logger = logger;
    }

    public void SetPipeName(string pipeName)
    {
        Environment.SetEnvironmentVariable(PipeNameVariable, pipeName);
    }

    public void ProcessPowerShellEvent(string eventType, object message)
    {
        _logger.LogInformation("PowerShell event {EventType}: {@Message}", eventType, message);

        switch (message)
        {
            case ClientCreatedEvent clientCreated:
                _messenger.Send(clientCreated);
                break;
            case OperationStartedEvent operationStarted:
                _messenger.Send(operationStarted);
                break;
            case OperationCompletedEvent operationCompleted:
                _messenger.Send(operationCompleted);
                break;
            case PowerShellCustomEvent customEvent:
                _messenger.Send(customEvent);
                break;
        }
    }
}
