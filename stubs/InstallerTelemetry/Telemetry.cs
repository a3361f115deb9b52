// Stand-in for the installer's analytics service, which can't be had here: each event is
// recorded locally, one JSON line in the temp folder, instead of being sent.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;

namespace InstallerStub;

public static class Telemetry
{
    private static readonly string FilePath = Path.Combine(Path.GetTempPath(), "pelsara-app-installer-telemetry.jsonl");

    public static Task TrackSuccess(IReadOnlyDictionary<string, string> systemInfo)
    {
        return Record(new { Event = "InstallationSucceeded", SystemInfo = systemInfo });
    }

    public static Task TrackFailure(string message, string errorCode, IReadOnlyDictionary<string, string> systemInfo)
    {
        return Record(new { Event = "InstallationFailed", Message = message, ErrorCode = errorCode, SystemInfo = systemInfo });
    }

    private static Task Record(object telemetryEvent)
    {
        var line = JsonSerializer.Serialize(new { Timestamp = DateTimeOffset.UtcNow, Data = telemetryEvent });
        return File.AppendAllTextAsync(FilePath, line + Environment.NewLine);
    }
}
