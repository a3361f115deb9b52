using System.Collections.Generic;

namespace Pelsara.App.Messages;

// Events that PowerShell sessions started by the app report over the event pipe.

public record ClientCreatedEvent(string ClientId, string ClientName, string Configuration);

public record OperationStartedEvent(string OperationId, string OperationType, string Description, string CredentialsId);

public record OperationCompletedEvent(string OperationId, bool Success, string CredentialsId, string? Error);

public record PowerShellCustomEvent(string EventType, Dictionary<string, object> Data);
