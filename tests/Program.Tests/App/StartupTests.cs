using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Pelsara.App.Controllers;
using Pelsara.App.Framework;
using Pelsara.App.Messages;
using Pelsara.App.Properties;
using Pelsara.App.Services;
using Pelsara.App.ViewModels;
using Pelsara.App.ViewModels.Pages.Apps;
using SimpleInjector;
using Xunit;

namespace Program.Tests.App;

public class StartupTests
{
    [Fact]
    public async Task The_host_starts_with_the_container_and_its_watchers_read_from_pelsara_zero()
    {
        using var zero = new ZeroServer();
        var lists = Channel.CreateUnbounded<CatletsChangedMessage>();
        WeakReferenceMessenger.Default.Register<CatletsChangedMessage>(lists, (_, m) => lists.Writer.TryWrite(m));

        using var host = new Bootstrapper().Bootstrap(false, [$"--ZeroPipeName={zero.PipeName}", "--background"]);
        var container = host.Services.GetRequiredService<Container>();
        await host.StartAsync();
        var catlets = await lists.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(15));
        await host.StopAsync();
        WeakReferenceMessenger.Default.UnregisterAll(lists);

        Assert.Single(catlets.Catlets);
        Assert.Same(WeakReferenceMessenger.Default, container.GetInstance<IMessenger>());
        Assert.True(container.GetInstance<ApplicationStateService>().BackgroundMode);
        // what MainWindow's constructor takes
        Assert.IsType<MainViewModel>(container.GetInstance<IViewModelAccessor<MainViewModel>>().Current);
        container.GetInstance<AppsViewModel>();
        Assert.NotEmpty(Directory.EnumerateFiles(Bootstrapper.LogFolder, "pelsara-app-*.log"));
    }

    [Fact]
    public async Task A_failed_clients_refresh_leaves_the_watcher_and_the_host_running()
    {
        using var host = new Bootstrapper().Bootstrap(false, ["--ZeroPipeName=zero-test-nobody-listens"]);
        var clientsWatcher = host.Services.GetServices<IHostedService>().OfType<PelsaraClientsBackgroundWatcher>().Single();
        var reader = host.Services.GetRequiredService<Container>().GetInstance<IPelsaraConfigurationReaderService>();

        await host.StartAsync();
        // the watcher registers right before its first refresh; a refresh started after that fails after it
        await Task.Run(async () =>
        {
            while (!WeakReferenceMessenger.Default.IsRegistered<InstallationModeMessage>(clientsWatcher))
                await Task.Delay(10);
        }).WaitAsync(TimeSpan.FromSeconds(15));
        await Assert.ThrowsAnyAsync<Exception>(() => reader.RefreshClients(CancellationToken.None));
        await Task.Delay(500);

        Assert.False(clientsWatcher.ExecuteTask!.IsCompleted);
        Assert.False(host.Services.GetRequiredService<IHostApplicationLifetime>().ApplicationStopping.IsCancellationRequested);
        await host.StopAsync();
    }

    [Fact]
    public void The_state_saved_for_an_elevated_restart_is_restored_once()
    {
        Settings.Default.AppState = Convert.ToBase64String(JsonSerializer.SerializeToUtf8Bytes(
            new StartupAppState { BackgroundMode = true, PelsaraUpdateActivation = true }));
        Settings.Default.Save();

        var restored = new ApplicationStateService([]);
        var next = new ApplicationStateService([]);

        Assert.True(restored.BackgroundMode);
        Assert.True(restored.PelsaraUpdateActivation);
        Assert.False(next.BackgroundMode);
        Assert.Equal("", Settings.Default.AppState);
    }
}
