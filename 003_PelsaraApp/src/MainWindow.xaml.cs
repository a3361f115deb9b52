using System;
using System.ComponentModel;
using System.Windows;
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;
using Pelsara.App.Messages;
using Pelsara.App.ViewModels;
using Pelsara.App.ViewModels.Pages.Apps;
using Pelsara.App.Views.Pages.Apps;
using JetBrains.Annotations;
using Microsoft.Win32;
using Wpf.Ui.Controls;

namespace Pelsara.App
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    [UsedImplicitly]
    public partial class MainWindow : IRecipient<InstallationModeMessage>, IRecipient<GotoPathMessage>
    {
        private readonly AppsViewModel _appsViewModel;

        /// <summary>
        /// The messenger holds recipients weakly, so these registrations do not keep the window
        /// alive.
        /// </summary>
        public MainWindow(IViewModelAccessor<MainViewModel> viewModelAccessor, AppsViewModel appsViewModel)
        {
            InitializeComponent();
            _appsViewModel = appsViewModel;

            DataContext = viewModelAccessor.Current;

            // register for installation mode messages
            WeakReferenceMessenger.Default.Register<InstallationModeMessage>(this);
            WeakReferenceMessenger.Default.Register<GotoPathMessage>(this);

            ApplyBackdropForCurrentSession();
            // A static event holds a strong reference to the window; it is removed in OnClosed so
            // the window can be collected.
            SystemEvents.SessionSwitch += OnSessionSwitch;
        }

        /// <summary>
        /// Remote Desktop Services 2012/R2 do not implement the DWM surface that Mica depends on, so fall back
        /// to a static background there. Local Windows 11 sessions still get Mica, and detection is dynamic because
        /// the process and window are shared across local and remote sessions.
        /// </summary>
        private void OnSessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason is SessionSwitchReason.RemoteConnect
                or SessionSwitchReason.RemoteDisconnect
                or SessionSwitchReason.ConsoleConnect
                or SessionSwitchReason.ConsoleDisconnect)
            {
                // SystemEvents raises this on its own thread, and backdrop properties must be set
                // on the UI thread.
                Dispatcher.Invoke(ApplyBackdropForCurrentSession);
            }
        }

        private void ApplyBackdropForCurrentSession()
        {
            // Custom XAML backend types don't support property value inheritance, so SetResourceReference
            // won't trigger a mid-run refresh from App.xaml updates. Acceptable for this appearance toggle.
            if (SystemParameters.IsRemoteSession)
            {
                WindowBackdropType = WindowBackdropType.None;
                SetResourceReference(BackgroundProperty, "ApplicationBackgroundBrush");
            }
            else
            {
                WindowBackdropType = WindowBackdropType.Mica;
                // Removing the resource reference lets the Mica backdrop show through.
                ClearValue(BackgroundProperty);
            }
        }

        private bool _installationMode;

        /// <summary>
        /// Closing is refused while an installation is active.
        /// </summary>
        private void MainWindow_OnClosing(object? sender, CancelEventArgs e)
        {
            if (_installationMode)
            {
                WeakReferenceMessenger.Default.Send(
                    new ApplicationError("Cannot close the pelsara App during an installation."));

                e.Cancel = true;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            SystemEvents.SessionSwitch -= OnSessionSwitch;
            base.OnClosed(e);
        }

        public void Receive(InstallationModeMessage message)
        {
            Dispatcher.Invoke(() =>
            {
                // Written on the UI thread, where Closing reads it.
                _installationMode = message.ActiveInstallation;
            });
        }

        public void Receive(GotoPathMessage message)
        {
            Dispatcher.Invoke(() =>
            {
                // Matches any path whose first segment is "apps" and ignores all others; each
                // match creates a new page that reuses the same view model.
                if (message.Path is ["apps", ..])
                    RootFrame.Navigate(new AppsPage { DataContext = _appsViewModel });
            });
        }
    }
}
