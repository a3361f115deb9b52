/*
 * Connects a generic host to WPF startup and exit, and turns application messages into window and
 * process actions. Init must run before OnStartup, because startup reads the stored host and fails
 * without it. OnStartup takes the SimpleInjector container from the host and registers handlers on
 * the container's messenger for shutdown, showing the main window and restarting with elevation.
 * It then starts the host in the background and either shows the main window or uses a hidden
 * background window. Window activation broadcasts hotkey messages on the default weak messenger,
 * and OnExit stops the host with a five-second limit.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using CommunityToolkit.Mvvm.Messaging;
using Pelsara.App.Controllers;
using Pelsara.App.Framework;
using Pelsara.App.Messages;
using Pelsara.App.Properties;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SimpleInjector;
using Microsoft.Toolkit.Uwp.Notifications;
using Pelsara.App.Services;
using Serilog;
using SimpleInjector.Lifestyles;
using System.IO;
using System.Text.Json;

namespace Pelsara.App
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App
    {
        private IHost? _host;

        public IServiceProvider? Services { get; private set; }

        public static App? Instance { get; private set; }

        public void Init(IBootstrapper bootstrapper, string[] args)
        {
            // The host is only stored here; OnStartup throws if it is still null.
            _host = bootstrapper.Bootstrap(false, args);
            Instance = this;
         
        } 

        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                // The exception is caught at the end of OnStartup, logged as fatal, and the app
                // shuts down with exit code 1.
                if (_host == null) 
                    throw new NullReferenceException("Startup error. Host should not be null");

                // Sets the default Language of every FrameworkElement to the current culture, so
                // bindings format numbers and dates in that culture; it must run before any window
                // is built.
                FrameworkElement.LanguageProperty.OverrideMetadata(
                    typeof(FrameworkElement),
                    new FrameworkPropertyMetadata(
                        System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));

                // The container itself becomes Services, so later lookups such as the MainWindow
                // resolution go through SimpleInjector.
                var container = _host.Services.GetRequiredService<Container>();
                Services = container;

                IMessenger messenger = container.GetRequiredService<IMessenger>();

                // The UI thread's dispatcher is captured because messages can be sent from other
                // threads.
                var dispatcher = Dispatcher.CurrentDispatcher;
                
                messenger.Register<ApplicationMessage>(this, (_, m) =>
                {
                    
                    switch (m.Type)
                    {
                        case ApplicationMessageType.ApplicationShutdown:
                            dispatcher.BeginInvoke(() => Shutdown());
                            break;

                        case ApplicationMessageType.ShowMainWindow:


                            Dispatcher.BeginInvoke(() =>
                            {
                                // The thread scope lets scoped registrations behind MainWindow
                                // resolve; it is disposed when the lambda returns.
                                using var scope = ThreadScopedLifestyle.BeginScope(container);

                                // The window is resolved once and reused by later ShowMainWindow
                                // messages; it also replaces a BackgroundWindow.
                                if (MainWindow is not Pelsara.App.MainWindow) 
                                    MainWindow = Services.GetRequiredService<MainWindow>();

                                if (MainWindow is not MainWindow mainWindow)
                                    return;
 

                                mainWindow.Show();
                            });

                            break;

                        //restart with elevation
                        case ApplicationMessageType.StartupElevationRequired:
                            // A missing or differently typed payload is replaced by a default
                            // StartupAppState.
                            var jsonUtf8Bytes = JsonSerializer.SerializeToUtf8Bytes<StartupAppState>(
                                m.Payload as StartupAppState ??
                                new StartupAppState());

                            var str = Convert.ToBase64String(jsonUtf8Bytes);


                            var executablePath =
                                Path.Combine(AppDomain.CurrentDomain.BaseDirectory,
                                    System.Diagnostics.Process.GetCurrentProcess().ProcessName + ".exe");
                            
                            
                            // The state is saved as Base64 JSON before launching, so the new
                            // instance can read it; every failure path below clears it again.
                            Settings.Default.AppState = str;
                            Settings.Default.Save();

                            // Environment.CommandLine is the whole current command line,
                            // executable path included, and is passed on unchanged.
                            var args = Environment.CommandLine;

                            try
                            {
                                // The "runas" verb with shell execute asks for elevation through
                                // UAC; if the user declines, Process.Start throws and the catch
                                // below clears the state.
                                var proc = System.Diagnostics.Process.Start(new ProcessStartInfo
                                {
                                    FileName = executablePath,
                                    Arguments = args,
                                    UseShellExecute = true,
                                    Verb = "runas",
                                });

                                // wait while process is starting to prevent stopping services from fail
                                // when process is starting
                                while ((proc?.HasExited ?? false) == false && (proc?.Responding ?? false) == false)
                                {
                                    // Blocks the handler's thread, polling every 100 ms until the
                                    // new process has exited or responds.
                                    Thread.Sleep(100);
                                }


                                // This instance shuts down only while the elevated one is still
                                // running; if that process has already exited, this instance keeps
                                // running with its state cleared.
                                if (!(proc?.HasExited ?? true))
                                {
                                    Dispatcher.BeginInvoke(() =>
                                    {
                                        Shutdown();
                                    });
                                }
                                else
                                {
                                    Settings.Default.AppState = "";
                                    Settings.Default.Save();
                                }
                            }
                            catch (Exception ex)
                            {
                                Log.Logger.Error(ex, "Error during elevation");
                                Settings.Default.AppState = "";
                                Settings.Default.Save();
                            }

                            break;
                    }
                });

                // Errors from any thread are shown as a modal message box on the UI thread.
                messenger.Register<ApplicationError>(this, (_, m) => dispatcher.BeginInvoke(() =>
                    MessageBox.Show(m.Message, "pelsara App", MessageBoxButton.OK, MessageBoxImage.Error)));

                // The host starts on a thread-pool thread without being awaited, so the window can
                // appear while hosted services are still starting.
                Task.Run(() => _host.StartAsync());


                var applicationStateService = container.GetInstance<ApplicationStateService>();

                var runInBackground = applicationStateService.BackgroundMode;

                // In background mode no main window is shown, and a hidden BackgroundWindow serves
                // as MainWindow instead.
                if (!runInBackground)
                    messenger.Send(new ApplicationMessage
                    {
                        Type = ApplicationMessageType.ShowMainWindow,
                    });
                else
                    MainWindow = new BackgroundWindow();


                // Toast activation is handled only when a main window was shown at startup.
                if (!runInBackground)
                    //https://learn.microsoft.com/en-us/windows/apps/develop/notifications/app-notifications/notification-activation#uwp-and-wpf-apps
                    ToastNotificationManagerCompat.OnActivated += toastArgs =>
                    {

                        Log.Logger.Debug("Toast activated: {@args}", toastArgs.Argument);

                        // Parse the arguments using the built-in UWP toast arguments parser
                        var args = ToastArguments.Parse(toastArgs.Argument);

                        if (args.Contains("PelsaraUpdate"))
                        {
                            // Invoke moves FindUpdates onto the UI thread, since it changes window
                            // state.
                            Dispatcher.Invoke(()=> FindUpdates(container));
                        }

                        if (args.Contains("PelsaraAppUpdate"))
                        {
                            System.Diagnostics.Process.Start(
                                new ProcessStartInfo("https://www.product.example/downloads") { UseShellExecute = true });
                        }

                    };

                base.OnStartup(e);
            }
            catch (Exception exception)
            {
                Log.Logger.Fatal(exception, "Error during startup");
                Shutdown(1);
            }

        }

        protected override void OnDeactivated(EventArgs e)
        {
            base.OnDeactivated(e);

            // Hotkeys are switched off while the app is inactive and switched back on in
            // OnActivated.
            WeakReferenceMessenger.Default.Send(new ApplicationMessage
            {
                Type = ApplicationMessageType.DeactivateHotkeys,
            });

        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);
            
            WeakReferenceMessenger.Default.Send(new ApplicationMessage
            {
                Type = ApplicationMessageType.ActivateHotkeys,
            });
        }

        protected override void OnExit(ExitEventArgs e)
        {
            try
            {
                // The using block disposes the host after StopAsync, which waits at most five
                // seconds; any error is logged and not thrown again.
                using (_host)
                {
                    if (_host != null)
                        _host.StopAsync(TimeSpan.FromSeconds(5)).GetAwaiter().GetResult();
                }

                base.OnExit(e);
            }
            catch (Exception ex)
            {
                Log.Logger.Error(ex, "Error during shutdown");
            }
        }

        private void FindUpdates(Container? container)
        {
            // Setting the flag before navigating lets the apps page see that the update toast
            // opened it.
            var applicationStateService = container.GetInstance<ApplicationStateService>();

            applicationStateService.PelsaraUpdateActivation = true;

            // go to apps page

            WeakReferenceMessenger.Default.Send(new GotoPathMessage(new[] { "apps" }));

            if (MainWindow == null)
                return;

            // if window is hidden, show it
            MainWindow.Topmost = true;
            // Turning Topmost on and then off around Show brings a minimized or hidden window to
            // the front without keeping it above other windows.
            if (MainWindow.WindowState == WindowState.Minimized)
            {
                MainWindow.WindowState = WindowState.Normal;
            }

            MainWindow.Show();

            MainWindow.Topmost = false;
        }
    }
}
