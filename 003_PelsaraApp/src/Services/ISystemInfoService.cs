namespace Pelsara.App.Services;

public interface ISystemInfoService
{
    /// <summary>
    /// The last collected system information; collects it when there is none yet.
    /// </summary>
    ValueTask<SystemInfo> GetCachedSystemInfo(CancellationToken cancellationToken);
}
