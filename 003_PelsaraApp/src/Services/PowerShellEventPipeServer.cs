/*
 * Hosts a named pipe that accepts one JSON line per connection and turns it into a typed event for
 * IPowerShellEventService. The line is a MessageEnvelope whose Message must be "PowerShellEvent".
 * Its Data is parsed into PowerShellEventData, and EventType selects a converter. The pipe name is
 * handed to the event service before listening starts. Connections are served one at a time: each
 * server stream is created, awaited, read and disposed before the next one exists. A bad message
 * is logged and dropped without stopping the accept loop.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using Pelsara.App.IPC;
using Pelsara.App.Messages;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using CommunityToolkit.Mvvm.Messaging;

namespace Pelsara.App.Services;

/// <summary>
/// Background service that hosts a named pipe server to receive PowerShell events
/// and convert them to IMessenger events for the app
/// </summary>
public class PowerShellEventPipeServer : BackgroundService
{
    private readonly IPowerShellEventService _eventService;
    private readonly ILogger<PowerShellEventPipeServer> _logger;
    private readonly string _pipeName;

    public PowerShellEventPipeServer(
        IPowerShellEventService eventService,
        ILogger<PowerShellEventPipeServer> logger)
    {
        _eventService = eventService;
        _logger = logger;
        // The "N" format gives 32 hex digits with no hyphens, so each instance gets a fresh name
        // that clients can only learn through the event service.
        _pipeName = $"pelsara-app-events-{Guid.NewGuid():N}";
    }

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        // Only the first created stream requests FirstPipeInstance, which makes creation fail if a
        // pipe with this name already exists.
        bool firstStream = true;
        _logger.LogInformation("Starting PowerShell event pipe server on: {PipeName}", _pipeName);
        
        // Set the pipe name in the event service so it can be used by environments
        _eventService.SetPipeName(_pipeName);

        try
        {
            // Create ACL that allows current user and blocks everyone else
            var pipeSecurity = new PipeSecurity();
            // User is the SID from the process token, and the null-forgiving operator assumes it
            // is present. This is the only access rule added.
            var currentUser = System.Security.Principal.WindowsIdentity.GetCurrent();
            pipeSecurity.AddAccessRule(new PipeAccessRule(
                currentUser.User!, 
                PipeAccessRights.FullControl, 
                System.Security.AccessControl.AccessControlType.Allow));
            
            while (!stoppingToken.IsCancellationRequested)
            {
                var options = PipeOptions.Asynchronous;
                if (firstStream)
                {
                    options |= PipeOptions.FirstPipeInstance;
                    firstStream = false;
                }

                // Creates an inbound, message-mode pipe that allows up to 10 instances, uses
                // default buffer sizes (0) and applies the ACL above.
                var pipeServer = NamedPipeServerStreamAcl.Create(
                    _pipeName,
                    PipeDirection.In,
                    10,
                    PipeTransmissionMode.Message,
                    options,
                    0,
                    0,
                    pipeSecurity);

                try
                {
                    _logger.LogTrace("PowerShell event pipe server waiting for connection on: {PipeName}", _pipeName);
                    
                    // On shutdown this throws OperationCanceledException. The catch filter below
                    // skips it once cancellation is requested, so it leaves ExecuteAsync unlogged.
                    await pipeServer.WaitForConnectionAsync(stoppingToken);
                    
                    _logger.LogTrace("PowerShell event pipe client connected");

                    await HandleEventClient(pipeServer, stoppingToken);
                }
                finally
                {
                    if (pipeServer != null)
                        await pipeServer.DisposeAsync();
                }
            }
        }
        catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
        {
            // Any other failure, such as pipe creation throwing, is logged and ends the server,
            // because this catch sits outside the loop.
            _logger.LogError(ex, "Fatal error in PowerShell event pipe server");
        }
    }

    /// <summary>
    /// Reads only the first line of a connection and ignores anything after it. Every failure,
    /// including cancellation during the read, is logged here rather than rethrown, so the caller's
    /// loop goes on to check the token.
    /// </summary>
    private async Task HandleEventClient(NamedPipeServerStream pipeServer, CancellationToken stoppingToken)
    {
        try
        {
            // The reader disposes the pipe stream when it goes out of scope; the caller's finally
            // disposes it again.
            using var reader = new StreamReader(pipeServer);

            // Returns null if the client disconnects without sending a line, which the blank check
            // below handles.
            var messageJson = await reader.ReadLineAsync(stoppingToken);
            if (string.IsNullOrWhiteSpace(messageJson))
            {
                _logger.LogWarning("PowerShell event pipe: Empty message received");
                return;
            }

            _logger.LogTrace("PowerShell event pipe: Received message: {Message}", messageJson);

            // Parse the message envelope
            var envelope = JsonSerializer.Deserialize<MessageEnvelope>(messageJson);
            // Malformed JSON throws JsonException and is caught below. A literal JSON null gives a
            // null envelope, which fails this check.
            if (envelope?.Message != "PowerShellEvent")
            {
                _logger.LogWarning("PowerShell event pipe: Unexpected message type: {MessageType}", envelope?.Message);
                return;
            }

            // Parse the PowerShell event data
            var eventData = JsonSerializer.Deserialize<PowerShellEventData>(envelope.Data);
            if (eventData == null)
            {
                _logger.LogWarning("PowerShell event pipe: Failed to deserialize event data");
                return;
            }

            _logger.LogDebug("PowerShell event pipe: Processing event '{EventType}' with data: {@Data}",
                eventData.EventType, eventData.Data);

            // Convert PowerShell event to typed message
            object? message = eventData.EventType switch
            {
                "ClientCreated" => CreateClientCreatedEvent(eventData.Data),
                "OperationStarted" => CreateOperationStartedEvent(eventData.Data),
                "OperationCompleted" => CreateOperationCompletedEvent(eventData.Data),
                _ => CreateCustomEvent(eventData.EventType, eventData.Data)
            };

            // Null can only come from the three named converters, when their data is invalid or
            // lacks an id; CreateCustomEvent never returns null.
            if (message != null)
            {
                // Route through PowerShellEventService
                _eventService.ProcessPowerShellEvent(eventData.EventType, message);
            }
            else
            {
                _logger.LogWarning("PowerShell event pipe: Failed to create message for event type '{EventType}'", eventData.EventType);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "PowerShell event pipe: Error processing event message");
        }
    }

    /// <summary>
    /// Returns null when the data does not deserialize or ClientId is null or empty; name and
    /// configuration pass through unchecked.
    /// </summary>
    private static object? CreateClientCreatedEvent(JsonElement data)
    {
        try
        {
            var clientData = JsonSerializer.Deserialize<ClientCreatedData>(data);
            if (clientData != null && !string.IsNullOrEmpty(clientData.ClientId))
            {
                return new ClientCreatedEvent(
                    clientData.ClientId, 
                    clientData.ClientName, 
                    clientData.Configuration);
            }
        }
        catch (JsonException)
        {
            // Invalid client created data, ignore
        }
        return null;
    }

    /// <summary>
    /// Returns null on invalid data or an empty OperationId; the other three strings pass through
    /// as given.
    /// </summary>
    private static object? CreateOperationStartedEvent(JsonElement data)
    {
        try
        {
            var operationData = JsonSerializer.Deserialize<OperationStartedData>(data);
            if (operationData != null && !string.IsNullOrEmpty(operationData.OperationId))
            {
                return new OperationStartedEvent(
                    operationData.OperationId, 
                    operationData.OperationType, 
                    operationData.Description, 
                    operationData.CredentialsId);
            }
        }
        catch (JsonException)
        {
            // Invalid operation started data, ignore
        }
        return null;
    }

    /// <summary>
    /// Returns null on invalid data or an empty OperationId; Success defaults to false when absent,
    /// and Error may be null.
    /// </summary>
    private static object? CreateOperationCompletedEvent(JsonElement data)
    {
        try
        {
            var operationData = JsonSerializer.Deserialize<OperationCompletedData>(data);
            if (operationData != null && !string.IsNullOrEmpty(operationData.OperationId))
            {
                return new OperationCompletedEvent(
                    operationData.OperationId, 
                    operationData.Success, operationData.CredentialsId, 
                    operationData.Error);
            }
        }
        catch (JsonException)
        {
            // Invalid operation completed data, ignore
        }
        return null;
    }

    /// <summary>
    /// Always produces an event, with an empty dictionary for JSON null or invalid data. Values
    /// typed as object come back from System.Text.Json as JsonElement instances.
    /// </summary>
    private static object? CreateCustomEvent(string eventType, JsonElement data)
    {
        try
        {
            var dataDict = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, object>>(data);
            return new PowerShellCustomEvent(eventType, dataDict ?? new());
        }
        catch (JsonException)
        {
            // Invalid custom event data, create with empty dictionary
            return new PowerShellCustomEvent(eventType, new());
        }
    }

    /// <summary>
    /// PowerShell event data structure
    /// </summary>
    private class PowerShellEventData
    {
        /// <summary>
        /// Default serializer options are used, so JSON property names must match these names
        /// exactly, including case.
        /// </summary>
        public string EventType { get; set; } = string.Empty;
        /// <summary>
        /// Kept as a raw JsonElement so the converter chosen by EventType can deserialize it into
        /// its own shape.
        /// </summary>
        public JsonElement Data { get; set; }
        public string Timestamp { get; set; } = string.Empty;
    }

    /// <summary>
    /// PowerShell ClientCreated event data structure
    /// </summary>
    private class ClientCreatedData
    {
        public string ClientId { get; set; } = string.Empty;
        public string ClientName { get; set; } = string.Empty;
        public string Configuration { get; set; } = string.Empty;
    }

    /// <summary>
    /// PowerShell OperationStarted event data structure
    /// </summary>
    private class OperationStartedData
    {
        public string OperationId { get; set; } = string.Empty;
        public string OperationType { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;
        public string CredentialsId { get; set; } = string.Empty;
    }

    /// <summary>
    /// PowerShell OperationCompleted event data structure
    /// </summary>
    private class OperationCompletedData
    {
        public string OperationId { get; set; } = string.Empty;
        public string CredentialsId { get; set; } = string.Empty;
        public bool Success { get; set; }
        public string? Error { get; set; }
    }
}
