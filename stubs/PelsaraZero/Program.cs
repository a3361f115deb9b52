// Stand-in for the pelsara-zero service: serves the catlets and clients of a data file on a pipe.
// Usage: PelsaraZero.Stub <pipe-name> <data.json>, where the file holds {"Catlets": [...], "Clients": [...]}.
using System.Text.Json;
using PelsaraZero.Stub;

if (args.Length != 2)
{
    Console.Error.WriteLine("usage: PelsaraZero.Stub <pipe-name> <data.json>");
    return 1;
}

using var data = JsonDocument.Parse(File.ReadAllText(args[1]));
var server = new PelsaraZeroPipeServer(args[0],
    data.RootElement.GetProperty("Catlets").GetRawText(),
    data.RootElement.GetProperty("Clients").GetRawText());

using var stop = new CancellationTokenSource();
Console.CancelKeyPress += (_, e) =>
{
    e.Cancel = true;
    stop.Cancel();
};
Console.WriteLine($"pelsara-zero stand-in listening on pipe '{args[0]}'; Ctrl+C stops it.");
await server.RunAsync(stop.Token);
return 0;
