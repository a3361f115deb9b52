/*
 * Points Serilog at a daily log file under local application data, builds a generic host whose
 * services are bridged to a SimpleInjector container, and then registers the app's services on
 * that container. The pipe server and both background watchers are added as hosted services only
 * outside design mode. The registrations come after Build because the pelsara-zero pipe name is
 * read from the built host's configuration. The host is returned without being started.
 */
using System.IO;
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Configuration;
using Pelsara.App.Controllers;
using Pelsara.App.IPC;
using Pelsara.App.Services;
using Pelsara.App.Services.BackgroundSync;
using Pelsara.IdentityModel.Clients;
using Serilog;
using SimpleInjector;
using SimpleInjector.Lifestyles;

namespace Pelsara.App.Framework;

/// <summary>
/// Builds the host with the SimpleInjector container and the app's log file.
/// </summary>
public class Bootstrapper : IBootstrapper
{
    /// <summary>
    /// Resolves to LocalApplicationData\pelsara\app\logs once, when the type is first used.
    /// </summary>
    public static string LogFolder { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pelsara", "app", "logs");

    public IHost Bootstrap(bool designMode, string[] args)
    {
        // With a daily rolling interval, Serilog inserts the date before the extension, so each
        // day gets its own pelsara-app-<date>.log file.
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.File(Path.Combine(LogFolder, "pelsara-app-.log"), rollingInterval: RollingInterval.Day)
            .CreateLogger();

        var container = new Container();
        // Scoped services live for a scope that is begun on a particular thread.
        container.Options.DefaultScopedLifestyle = new ThreadScopedLifestyle();
        // windows and view models are created as they are asked for
        container.Options.ResolveUnregisteredConcreteTypes = true;

        var host = Host.CreateDefaultBuilder(args)
            .UseSerilog()
            .ConfigureServices((_, services) =>
            {
                services.AddSingleton(container);
                services.AddMemoryCache();
                services.AddSimpleInjector(container, options =>
                {
                    // ILogger<T>, and ILogger as a logger of its consumer's type
                    options.AddLogging();
                    // Design mode stops here, so a designer gets logging but no pipe server and no
                    // watchers.
                    if (designMode)
                        return;

                    options.AddHostedService<PowerShellEventPipeServer>();
                    options.AddHostedService<CatletsBackgroundWatcher>();
                    options.AddHostedService<PelsaraClientsBackgroundWatcher>();
                });
            })
            .Build()
            .UseSimpleInjector(container);

        // one messenger: the windows use WeakReferenceMessenger.Default directly
        container.RegisterInstance<IMessenger>(WeakReferenceMessenger.Default);
        // The delegate defers building ApplicationStateService, which reads and clears the saved
        // state, until it is first resolved; as a singleton this happens once.
        container.RegisterSingleton(() => new ApplicationStateService(args));

        // This open generic registration maps IViewModelAccessor<T> to ViewModelAccessor<T> for
        // every T. It uses the container's default lifestyle.
        container.Register(typeof(IViewModelAccessor<>), typeof(ViewModelAccessor<>));

        container.RegisterSingleton<ISystemInfoService, SystemInfoService>();
        container.RegisterSingleton<IPowerShellLauncherService, PowerShellLauncherService>();
        container.RegisterSingleton<IPowershellScriptHost, PowershellScriptHost>();
        container.RegisterSingleton<ClientEnvironment>();
        // DefaultEnvironment resolves to the same ClientEnvironment singleton instance.
        container.RegisterSingleton<DefaultEnvironment>(container.GetInstance<ClientEnvironment>);

        // the local pelsara-zero service; --ZeroPipeName=NAME on the command line names another pipe
        var zeroPipeName = host.Services.GetRequiredService<IConfiguration>()["ZeroPipeName"] ?? "pelsara-zero";
        // One pool instance is shared by every service that talks to pelsara-zero.
        container.RegisterInstance<IInterProcessConnectionPool>(new NamedPipeConnectionPool(zeroPipeName));
        container.RegisterSingleton<ICatletReaderService, CatletReaderService>();
        container.RegisterSingleton<IPelsaraConfigurationReaderService, PelsaraConfigurationReaderService>();
        container.RegisterSingleton<IPowerShellEventService, PowerShellEventService>();

        return host;
    }
}
