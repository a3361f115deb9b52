/*
 * Refreshes client configurations through the configuration reader service at startup and then
 * every five minutes. It pauses while an installation is in progress, as reported by
 * InstallationModeMessage. When an installation finishes, it refreshes immediately with a
 * ten-second limit. The messenger registration is tied to ExecuteAsync and removed in finally.
 * Refresh errors are logged at debug level and never end the loop.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Pelsara.App.Messages;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Pelsara.App.Services;

public class PelsaraClientsBackgroundWatcher : BackgroundService, IRecipient<InstallationModeMessage>
{
    private readonly IPelsaraConfigurationReaderService _configurationReaderService;
    private readonly ILogger<PelsaraClientsBackgroundWatcher> _logger;
    private readonly IMessenger _messenger;
    /// <summary>
    /// Set from the latest InstallationModeMessage; while true, UpdateClients returns without
    /// calling the reader service.
    /// </summary>
    private bool _inInstallation;

    public PelsaraClientsBackgroundWatcher(IPelsaraConfigurationReaderService configurationReaderService,
        ILogger<PelsaraClientsBackgroundWatcher> logger, IMessenger messenger)
    {
        _configurationReaderService = configurationReaderService;
        _logger = logger;
        _messenger = messenger;
    }

    protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
    {
        try
        {
            _messenger.Register<InstallationModeMessage>(this);
            await UpdateClients(stoppingToken);

            using var clientsUpdater = new System.Threading.PeriodicTimer(TimeSpan.FromMinutes(5));

            try
            {
                // Cancelling the stopping token raises OperationCanceledException here, and the
                // empty catch below turns it into a normal exit.
                while (await clientsUpdater.WaitForNextTickAsync(stoppingToken))
                {
                    await UpdateClients(stoppingToken);
                }
            }
            catch (OperationCanceledException)
            {

            }
        }
        finally
        {
            _messenger.UnregisterAll(this);
        }
    }

    private async Task UpdateClients(CancellationToken cancellationToken)
    {
        if(_inInstallation)
            return;

        try
        {
            await _configurationReaderService.RefreshClients(cancellationToken);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Error in client background update");
        }
    }

    /// <summary>
    /// The method is async void, so all exceptions are caught and logged here; none can reach a
    /// caller.
    /// </summary>
    public async void Receive(InstallationModeMessage message)
    {
        try
        {
            var oldInstallation = _inInstallation;
            _inInstallation = message.ActiveInstallation;
            // Continues only on the change from active to inactive: old true with new false
            // refreshes, and any other combination returns.
            if (!oldInstallation || _inInstallation)
                return;

            // The handler has no stopping token, so this own token caps the post-installation
            // refresh at ten seconds.
            using var ctx = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            await UpdateClients(ctx.Token);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error during installation mode change");
        }
    }
}
