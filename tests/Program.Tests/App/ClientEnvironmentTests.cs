using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging.Abstractions;
using Pelsara.App.Services;
using Xunit;

namespace Program.Tests.App;

public class ClientEnvironmentTests
{
    [Fact]
    public void A_cached_process_state_is_answered_from_the_cache()
    {
        using var cache = new MemoryCache(new MemoryCacheOptions());
        var environment = new ClientEnvironment(NullLogger.Instance, cache);
        cache.Set("pelsara-zero:999999", true);

        Assert.True(environment.IsProcessRunning("pelsara-zero", 999999));
        Assert.False(environment.IsProcessRunning("pelsara-zero", 999998));
    }
}
