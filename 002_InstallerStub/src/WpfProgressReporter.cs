using System.Threading.Tasks;
using System.Windows.Controls;

namespace InstallerStub;

/// <summary>
/// Shows progress and message in the window's controls. Callers may be on any thread, so every
/// access goes through the controls' dispatcher.
/// </summary>
public class WpfProgressReporter : IProgressReporter
{
    private readonly ProgressBar _progressBar;
    private readonly TextBlock _message;

    public WpfProgressReporter(ProgressBar progressBar, TextBlock message)
    {
        _progressBar = progressBar;
        _message = message;
    }

    public async Task<double> GetCurrentProgress()
    {
        return await _progressBar.Dispatcher.InvokeAsync(() => _progressBar.Value);
    }

    public async Task SetProgress(double progress)
    {
        await _progressBar.Dispatcher.InvokeAsync(() => _progressBar.Value = progress);
    }

    public async Task SetMessage(string message)
    {
        await _message.Dispatcher.InvokeAsync(() => _message.Text = message);
    }
}
