namespace Pelsara.App.IPC;

/// <summary>
/// One message between processes, sent as one JSON line: its name and its data as JSON.
/// </summary>
public class MessageEnvelope
{
    public string Message { get; set; } = string.Empty;
    public string Data { get; set; } = string.Empty;
}
