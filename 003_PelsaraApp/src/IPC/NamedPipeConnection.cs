/*
 * Speaks a line-based request and reply protocol over a local named pipe. Each request and each
 * reply is a MessageEnvelope serialized to one JSON line, and the payload is serialized again as
 * JSON inside Data. Connect is the only way to create an instance, and it disposes the pipe when
 * connecting fails or times out. IsUsable lets the pool decide whether to keep a connection.
 */
using System.IO;
using System.IO.Pipes;
using System.Text.Json;

namespace Pelsara.App.IPC;

/// <summary>
/// A client connection to a named pipe: one MessageEnvelope JSON line per request and per reply.
/// </summary>
public sealed class NamedPipeConnection : IInterProcessConnection
{
    private readonly NamedPipeClientStream _pipe;
    private readonly StreamReader _reader;
    private readonly StreamWriter _writer;
    private bool _disposed;

    private NamedPipeConnection(NamedPipeClientStream pipe)
    {
        _pipe = pipe;
        _reader = new StreamReader(pipe);
        // AutoFlush pushes each request line into the pipe before the reply is awaited, with no
        // explicit flush.
        _writer = new StreamWriter(pipe) { AutoFlush = true };
    }

    public bool IsUsable => !_disposed && _pipe.IsConnected;

    public static async Task<NamedPipeConnection> Connect(string pipeName, TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        var pipe = new NamedPipeClientStream(".", pipeName, PipeDirection.InOut, PipeOptions.Asynchronous);
        try
        {
            await pipe.ConnectAsync(timeout, cancellationToken);
            return new NamedPipeConnection(pipe);
        }
        catch
        {
            await pipe.DisposeAsync();
            throw;
        }
    }

    public async Task<TOut> SendAndWaitReplyAsync<TIn, TOut>(string requestName, string expectedResponse, TIn request,
        CancellationToken cancellationToken)
    {
        var envelope = new MessageEnvelope { Message = requestName, Data = JsonSerializer.Serialize(request) };
        await _writer.WriteLineAsync(JsonSerializer.Serialize(envelope).AsMemory(), cancellationToken);

        // A null line means the server closed the pipe before replying.
        var line = await _reader.ReadLineAsync(cancellationToken)
                   ?? throw new IOException($"The connection closed before the reply to '{requestName}'.");
        var reply = JsonSerializer.Deserialize<MessageEnvelope>(line);
        // For example, a GetCatlets request must be answered with CatletList; any other reply
        // name, or an unparsable reply, throws.
        if (reply?.Message != expectedResponse)
            throw new InvalidOperationException(
                $"Expected '{expectedResponse}' as reply to '{requestName}' but received '{reply?.Message}'.");

        return JsonSerializer.Deserialize<TOut>(reply.Data)!;
    }

    public void Dispose()
    {
        _disposed = true;
        _pipe.Dispose();
    }
}
