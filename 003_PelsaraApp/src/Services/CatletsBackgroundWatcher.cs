/*
 * Refreshes catlets through the reader service once at startup and then every minute. It also
 * listens on the messenger for installation mode messages. While an installation is active,
 * refreshes are skipped, and when an installation ends a refresh runs at once. The messenger
 * registration lasts only while ExecuteAsync runs and is removed in finally. Refresh failures are
 * logged at debug level and never end the loop.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.Messaging;
using Pelsara.App.Messages;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace Pelsara.App.Services;

public class CatletsBackgroundWatcher: BackgroundService, IRecipient<InstallationModeMessage>
{
    private readonly ICatletReaderService _catletReaderService;
    private readonly ILogger<CatletsBackgroundWatcher> _logger;
    private readonly IMessenger _messenger;
    /// <summary>
    /// Holds the state from the latest InstallationModeMessage; while true, UpdateCatlets returns
    /// without refreshing.
    /// </summary>
    private bool _inInstallation;

    public CatletsBackgroundWatcher(ICatletReaderService catletReaderService,
        ILogger<CatletsBackgroundWatcher> logger, IMessenger messenger)
    {
        _catletReaderService = catletReaderService;
        _logger = logger;
        _messenger = messenger;
    }

    protected override async Task ExecuteAsync(System.Threading.CancellationToken stoppingToken)
    {
        try
        {

            _messenger.Register<InstallationModeMessage>(this);
            await UpdateCatlets(stoppingToken);

            using var clientsUpdater = new System.Threading.PeriodicTimer(TimeSpan.FromMinutes(1));

            try
            {
                // When the stopping token is cancelled, this throws OperationCanceledException,
                // which the empty catch below absorbs to end the loop quietly.
                while (await clientsUpdater.WaitForNextTickAsync(stoppingToken))
                {
                    await UpdateCatlets(stoppingToken);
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

    private async Task UpdateCatlets(System.Threading.CancellationToken cancellationToken)
    {
        if(_inInstallation)
            return;

        try
        {
            await _catletReaderService.RefreshCatlets(cancellationToken);

        }
        catch (Exception ex)
        {
            _logger.LogDebug( ex, "Error in catlet background update");
        }
    }

    /// <summary>
    /// The method is async void, so it catches everything itself; an escaping exception would have
    /// no awaiting caller.
    /// </summary>
    public async void Receive(InstallationModeMessage message)
    {
        try
        {
            var oldInstallation = _inInstallation;
            _inInstallation = message.ActiveInstallation;
            // Only a change from active to inactive continues: old true with new false refreshes,
            // and every other pair returns.
            if(!oldInstallation || _inInstallation)
                return;

            // Passes default, so this refresh cannot be cancelled.
            await UpdateCatlets(default);
        }
        catch (Exception ex)
        {
            _logger.LogDebug(ex, "Error in catlet background update");
        }
    }
}
