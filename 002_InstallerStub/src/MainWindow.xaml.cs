/*
 * Drives the installer window. On load it brings the window forward. If the OS build lacks native
 * MSIX support and the process is not elevated, it relaunches elevated; otherwise it runs the
 * installation on a background thread while a WPF progress reporter updates the bar and message.
 * The _isInstalling flag is set during Install, and while it is set OnClosing cancels every close
 * attempt. On failure the window shows an error code, help and log links and the close button, and
 * opens the help page.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;

namespace InstallerStub
{
    /// <summary>
    ///     Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow
    {
        /// <summary>
        /// True only while Install runs, and OnClosing reads it to veto closing. Install clears it
        /// before its own Close on success, otherwise that close would be cancelled.
        /// </summary>
        private bool _isInstalling;

        public MainWindow()
        {
            InitializeComponent();

            // The close button stays hidden until an end state (elevation failure or error)
            // reveals it.
            CloseButton.Visibility = Visibility.Hidden;
            Message.Text = "Preparing...";
        }

        private async void MainWindow_OnLoaded(object sender, RoutedEventArgs e)
        {
            try
            {

                ForceWindowOnTop();

                // Elevation is requested only on builds without native MSIX support. On newer
                // builds, or when already elevated, installation proceeds directly.
                if (!Environment.OSVersion.HasNativeMsixSupport() && !ElevationHelper.IsElevated())
                {
                    Progress.IsIndeterminate = true;
                    // RestartElevated runs on the thread pool so the UI thread keeps pumping while
                    // the new process is launched. A true result means the elevated instance
                    // started.
                    var elevated = await Task.Run(async () => await ElevationHelper.RestartElevated().ConfigureAwait(false));
                    if (elevated)
                    {
                        //Elevated instance should be started.
                        //wait a few seconds and exit current, non-elevated instance
                        await Task.Delay(5000);
                        Close();
                        return;
                    }

                    //elevation failed, show error message
                    Message.Text = "";
                    Progress.IsIndeterminate = false;
                    ElevationFailedMessage.Visibility = Visibility.Visible;
                    CloseButton.Visibility = Visibility.Visible;
                    return;
                }

                await Install();
            }
            catch (Exception ex)
            {
                // Only failures outside Install reach this handler, such as those from the
                // elevation check or restart, because Install catches its own exceptions.
                ErrorMessage.Text = ex.Message;
                ErrorMessage.Visibility = Visibility.Visible;
                CloseButton.Visibility = Visibility.Visible;
            }
        }

        private async Task Install()
        {
            // Computed before the try so the catch block can still link to the log file.
            var logFilePath = GetLogFilePath();
            try
            {
                _isInstalling = true;
                using (var logger = new Logger(logFilePath))
                {
                    var progressReporter = new WpfProgressReporter(Progress, Message);
                    // The installer work runs off the UI thread, and progress reaches the controls
                    // through the WPF reporter.
                    await Task.Run(async () =>
                    {
                        await Installer.Install(logger, progressReporter).ConfigureAwait(false);
                    });

                    StartingAppMessage.Visibility = Visibility.Visible;
                    // Cleared before the Close below, otherwise OnClosing would cancel it.
                    _isInstalling = false;

                    //app will be started in msix. 
                    //wait a few seconds before exit.
                    await Task.Delay(5000);
                    Close();
                }
            }
            catch (Exception ex)
            {
                Message.Text = "Installation was not successful";
                // An InstallerException carries its own component-specific code. Any other
                // exception is reported as the installer's unhandled-exception code.
                var errorCode = ex is InstallerException installerEx
                    ? installerEx.ErrorCode
                    : ErrorCodeHelper.Format(InstallerComponent.Installer, ErrorCodes.UnhandledException);

                var osBuild = Environment.OSVersion.Version.Build;
                // The help page address carries the error code and the OS build number as query
                // parameters.
                var helpUrl = $"https://www.pelsara.io/pelsara-app-errors/installation/?error={errorCode}&osbuild={osBuild}";

                ErrorMessage.Text = $"Error code: {errorCode}";
                ErrorMessage.Visibility = Visibility.Visible;

                HelpPageLink.NavigateUri = helpUrl;
                LogFileLink.NavigateUri = "file://" + logFilePath;

                InstallationFailedMessage.Visibility = Visibility.Visible;
                CloseButton.Visibility = Visibility.Visible;

                // Opens the help page with the default handler. OpenUrl swallows any launch
                // failure, so the error UI stays in place.
                OpenUrl(helpUrl);
            }
            finally
            {
                // Lets the user close the window after a failure, since the catch leaves it open
                // with the close button shown.
                _isInstalling = false;
            }
        }

        private static string GetLogFilePath()
        {
            // Uses only the UTC date, formatted with the invariant culture so the file name does
            // not depend on locale.
            var ts = DateTimeOffset.UtcNow.Date.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
            var path = Path.Combine(Path.GetTempPath(), $"pelsara-app-installer-{ts}.log");

            var counter = 1;
            // Finds the first unused name. If the dated log exists it tries {ts}.1.log, then
            // {ts}.2.log, and so on; for example, with the first two taken the result is
            // {ts}.2.log.
            while (File.Exists(path))
            {
                path = Path.Combine(Path.GetTempPath(), $"pelsara-app-installer-{ts}.{counter}.log");
                counter++;
            }

            return path;
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ForceWindowOnTop()
        {
            Activate();
            // Setting Topmost and then clearing it raises the window above others once without
            // keeping it permanently on top.
            Topmost = true;
            Topmost = false;
            Focus();
        }

        private void OpenUrl(string url)
        {
            try
            {
                // UseShellExecute makes the shell open the URL with its default handler instead of
                // treating it as an executable.
                Process.Start(new ProcessStartInfo
                {
                    FileName = url,
                    UseShellExecute = true
                });
            }
            catch
            {
                // just ignore it ...
            }
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Vetoes every close request while installation runs, including one from the title
            // bar.
            if (_isInstalling)
                e.Cancel = true;
        }
    }
}
