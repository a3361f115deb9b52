using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Pelsara.App.IPC;
using Pelsara.App.Messages;
using Pelsara.App.Services;
using Pelsara.App.Services.BackgroundSync;
using Xunit;

namespace Program.Tests.App;

public class BackgroundSyncTests
{
    private static readonly TimeSpan Wait = TimeSpan.FromSeconds(15);

    private static Channel<T> Listen<T>(IMessenger messenger) where T : class
    {
        var channel = Channel.CreateUnbounded<T>();
        messenger.Register<T>(channel, (_, message) => channel.Writer.TryWrite(message));
        return channel;
    }

    [Fact]
    public async Task The_catlets_watcher_refreshes_at_start_and_once_after_an_installation()
    {
        using var zero = new ZeroServer();
        var messenger = new StrongReferenceMessenger();
        var lists = Listen<CatletsChangedMessage>(messenger);
        var reader = new CatletReaderService(new NamedPipeConnectionPool(zero.PipeName), messenger);
        using var watcher = new CatletsBackgroundWatcher(reader, NullLogger<CatletsBackgroundWatcher>.Instance, messenger);

        await watcher.StartAsync(CancellationToken.None);
        var first = await lists.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        Assert.Equal(new Catlet("c-1", "build-agent"), Assert.Single(first.Catlets));

        messenger.Send(new InstallationModeMessage(true));
        Assert.False(lists.Reader.TryRead(out _));
        messenger.Send(new InstallationModeMessage(false));
        var afterInstallation = await lists.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        messenger.Send(new InstallationModeMessage(false));

        await watcher.StopAsync(CancellationToken.None);
        Assert.False(lists.Reader.TryRead(out _));
        Assert.Same(afterInstallation.Catlets, reader.Catlets);
    }

    [Fact]
    public async Task A_failing_catlet_refresh_is_logged_and_the_watcher_goes_on()
    {
        var messenger = new StrongReferenceMessenger();
        var logger = new ListLogger<CatletsBackgroundWatcher>();
        var reader = new CatletReaderService(new NamedPipeConnectionPool("zero-test-nobody-listens"), messenger);
        using var watcher = new CatletsBackgroundWatcher(reader, logger, messenger);

        await watcher.StartAsync(CancellationToken.None);
        var deadline = DateTime.UtcNow + Wait;
        while (logger.Entries.Count == 0 && DateTime.UtcNow < deadline)
            await Task.Delay(100);

        Assert.Equal(LogLevel.Debug, Assert.Single(logger.Entries).Level);
        Assert.False(watcher.ExecuteTask!.IsCompleted);
        await watcher.StopAsync(CancellationToken.None);
    }

    [Fact]
    public async Task The_clients_watcher_refreshes_at_start_and_after_an_installation()
    {
        using var zero = new ZeroServer();
        var messenger = new StrongReferenceMessenger();
        var lists = Listen<ClientsChangedMessage>(messenger);
        var reader = new PelsaraConfigurationReaderService(new NamedPipeConnectionPool(zero.PipeName), messenger);
        using var watcher = new PelsaraClientsBackgroundWatcher(reader,
            NullLogger<PelsaraClientsBackgroundWatcher>.Instance, messenger);

        await watcher.StartAsync(CancellationToken.None);
        var first = await lists.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        Assert.Equal("system-client", Assert.Single(first.Clients).ClientId);

        messenger.Send(new InstallationModeMessage(true));
        messenger.Send(new InstallationModeMessage(false));
        await lists.Reader.ReadAsync().AsTask().WaitAsync(Wait);
        await watcher.StopAsync(CancellationToken.None);
    }

    [Fact]
    public async Task A_wrong_reply_throws_and_its_connection_is_not_handed_out_again()
    {
        using var zero = new ZeroServer();
        var pool = new RecordingPool(new NamedPipeConnectionPool(zero.PipeName));
        var client = new PelsaraAppPipeClientBase(pool);

        await Assert.ThrowsAsync<InvalidOperationException>(() =>
            client.SendAndWaitReplyAsync<object?, Catlet[]>("GetCatlets", "ClientList", null, CancellationToken.None));
        var catlets = await client.SendAndWaitReplyAsync<object?, Catlet[]>("GetCatlets", "CatletList", null, CancellationToken.None);
        await client.SendAndWaitReplyAsync<object?, PelsaraClient[]>("GetClients", "ClientList", null, CancellationToken.None);

        Assert.Equal("build-agent", Assert.Single(catlets).Name);
        Assert.Equal(3, pool.Opened.Count);
        Assert.False(((NamedPipeConnection)pool.Opened[0]).IsUsable);
        Assert.NotSame(pool.Opened[0], pool.Opened[1]);
        Assert.Same(pool.Opened[1], pool.Opened[2]);
    }

    [Fact]
    public void PowerShell_events_reach_recipients_of_their_type_and_sessions_find_the_pipe()
    {
        var messenger = new StrongReferenceMessenger();
        var events = Listen<ClientCreatedEvent>(messenger);
        var service = new PowerShellEventService(messenger, NullLogger<PowerShellEventService>.Instance);
        var clientCreated = new ClientCreatedEvent("c-2", "Build client", "zero");

        service.ProcessPowerShellEvent("ClientCreated", clientCreated);
        service.SetPipeName("pelsara-app-events-test");

        Assert.True(events.Reader.TryRead(out var received));
        Assert.Same(clientCreated, received);
        Assert.Equal("pelsara-app-events-test", Environment.GetEnvironmentVariable(PowerShellEventService.PipeNameVariable));
    }
}
