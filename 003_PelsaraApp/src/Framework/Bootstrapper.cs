using System.IO;
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Pelsara.App.Controllers;
using Pelsara.App.Services;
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
    public static string LogFolder { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "pelsara", "app", "logs");

    public IHost Bootstrap(bool designMode, string[] args)
    {
        Log.Logger = new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.File(Path.Combine(LogFolder, "pelsara-app-.log"), rollingInterval: RollingInterval.Day)
            .CreateLogger();

        var container = new Container();
        container.Options.DefaultScopedLifestyle = new ThreadScopedLifestyle();

        var host = Host.CreateDefaultBuilder(args)
            .UseSerilog()
            .ConfigureServices((_, services) =>
            {
                services.AddSingleton(container);
                services.AddMemoryCache();
                services.AddSimpleInjector(container, options =>
                {
                    options.AddLogging();
                });
            })
            .Build()
            .UseSimpleInjector(container);

        // one messenger: the windows use WeakReferenceMessenger.Default directly
        container.RegisterInstance<IMessenger>(WeakReferenceMessenger.Default);
        container.RegisterConditional(typeof(Microsoft.Extensions.Logging.ILogger),
            c => typeof(Logger<>).MakeGenericType(c.Consumer!.ImplementationType),
            Lifestyle.Singleton, _ => true);
        container.RegisterSingleton(() => new ApplicationStateService(args));

        container.Register<MainWindow>();
        container.RegisterSingleton<ViewModels.MainViewModel>();
        container.Register<ViewModels.Pages.Apps.AppsViewModel>();
        container.Register(typeof(IViewModelAccessor<>), typeof(ViewModelAccessor<>), Lifestyle.Singleton);

        container.RegisterSingleton<ISystemInfoService, SystemInfoService>();
        container.RegisterSingleton<IPowerShellLauncherService, PowerShellLauncherService>();
        container.RegisterSingleton<IPowershellScriptHost, PowershellScriptHost>();
        container.RegisterSingleton<ClientEnvironment>();
        container.RegisterSingleton<DefaultEnvironment>(container.GetInstance<ClientEnvironment>);

        return host;
    }
}
