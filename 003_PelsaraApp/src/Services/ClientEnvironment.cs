/*
 * Extends DefaultEnvironment in two ways. It memoizes the admin check for the object's lifetime.
 * For non-admin users it checks processes with a WMI Win32_Process query whose result is cached
 * for ten seconds. Admin users get the base check, and this class does not cache that result.
 * Lookup failures are logged and reported as not running.
 */
using System;
using System.Management;
using Pelsara.IdentityModel.Clients;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Pelsara.App.Services;

public class ClientEnvironment : DefaultEnvironment
{
    private readonly ILogger _logger;
    private readonly IMemoryCache _cache;
    private bool? _isAdminUser;

    public ClientEnvironment(
        ILogger logger,
        IMemoryCache cache)
    {
        _logger = logger;
        _cache = cache;
    }

    public override bool IsWindowsAdminUser
    {
        get
        {
            // The base check is evaluated on the first read only; later reads return the stored
            // value.
            if (_isAdminUser.HasValue)
                return _isAdminUser.Value;
            
            _isAdminUser = base.IsWindowsAdminUser;
            return _isAdminUser.GetValueOrDefault();
        }
    }

    public override bool IsProcessRunning(string processName, int processId)
    {
        // Example: name "pelsara-zero" with id 1234 gives the key "pelsara-zero:1234".
        var key = $"{processName}:{processId}";
        // A hit skips the query; entries are stored below with a ten-second absolute expiry.
        if(_cache.TryGetValue(key, out object? result) && result != null)
            return (bool)result;
        try
        {
            if (IsWindowsAdminUser)
                return base.IsProcessRunning(processName, processId);

            // This escapes backslashes and single quotes for the WQL string literal. The query
            // appends .exe, so "pelsara-zero" matches "pelsara-zero.exe".
            var escapedName = processName?.Replace("\\", "\\\\").Replace("'", "\\'");
            using var searcher = new ManagementObjectSearcher($"SELECT ProcessId FROM Win32_Process WHERE Name = '{escapedName}.exe' AND ProcessId = {processId}");
            using var results = searcher.Get();
            var isRunning = results.Count > 0;
            _cache.Set(key, isRunning, DateTimeOffset.Now.AddSeconds(10));
            return isRunning;
        }
        catch (Exception e)
        {
            _logger.LogDebug(e, "Failed to lookup process state in client environment.");
        }

        // Reached only when the lookup threw; this false result is not cached.
        return false;
    }
}
