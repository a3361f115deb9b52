// Stand-in for the pelsara-zero service, a server that commands other machines and is not
// rebuilt here: it listens on a named pipe and answers the app's two requests, GetCatlets and
// GetClients, one JSON envelope line each, from the lists it is given.
using System.IO.Pipes;
using System.Text.Json;

namespace PelsaraZero.Stub;

public sealed class PelsaraZeroPipeServer
{
    private readonly string _pipeName;
    private readonly string _catletsJson;
    private readonly string _clientsJson;

    /// <param name="pipeName">The pipe to listen on.</param>
    /// <param name="catletsJson">The catlets, as a JSON array.</param>
    /// <param name="clientsJson">The clients, as a JSON array.</param>
    public PelsaraZeroPipeServer(string pipeName, string catletsJson, string clientsJson)
    {
        _pipeName = pipeName;
        _catletsJson = catletsJson;
        _clientsJson = clientsJson;
    }

    /// <summary>
    /// Serves each connection until it closes, until cancelled.
    /// </summary>
    public async Task RunAsync(CancellationToken cancellationToken)
    {
        while (!cancellationToken.IsCancellationRequested)
        {
            var pipe = new NamedPipeServerStream(_pipeName, PipeDirection.InOut,
                NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
            try
            {
                await pipe.WaitForConnectionAsync(cancellationToken);
            }
            catch (OperationCanceledException)
            {
                await pipe.DisposeAsync();
                return;
            }

            _ = Serve(pipe, cancellationToken);
        }
    }

    private async Task Serve(NamedPipeServerStream pipe, CancellationToken cancellationToken)
    {
        await using var _ = pipe;
        using var reader = new StreamReader(pipe);
        var writer = new StreamWriter(pipe) { AutoFlush = true };
        try
        {
            while (await reader.ReadLineAsync(cancellationToken) is { } line)
            {
                var request = JsonSerializer.Deserialize<Envelope>(line);
                var reply = request?.Message switch
                {
                    "GetCatlets" => new Envelope("CatletList", _catletsJson),
                    "GetClients" => new Envelope("ClientList", _clientsJson),
                    _ => new Envelope("Error", JsonSerializer.Serialize($"Unknown request '{request?.Message}'"))
                };
                await writer.WriteLineAsync(JsonSerializer.Serialize(reply));
            }
        }
        catch (Exception e) when (e is OperationCanceledException or IOException)
        {
            // the client went away or the server stops
        }
    }

    private record Envelope(string Message, string Data);
}
