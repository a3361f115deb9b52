using Microsoft.Extensions.Hosting;

namespace Pelsara.App.Framework;

public interface IBootstrapper
{
    /// <summary>
    /// Builds the application's host; the host is not started yet.
    /// </summary>
    /// <param name="designMode">True when the app is only built for a designer, without its background services.</param>
    /// <param name="args">The command line.</param>
    IHost Bootstrap(bool designMode, string[] args);
}
