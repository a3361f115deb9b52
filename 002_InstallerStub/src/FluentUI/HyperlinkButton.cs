using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Input;

namespace InstallerStub.FluentUI;

/// <summary>
/// A button that opens <see cref="NavigateUri"/> with the shell when clicked.
/// </summary>
public class HyperlinkButton : Button
{
    public HyperlinkButton()
    {
        Cursor = Cursors.Hand;
    }

    public string? NavigateUri { get; set; }

    protected override void OnClick()
    {
        base.OnClick();
        if (string.IsNullOrEmpty(NavigateUri))
            return;

        try
        {
            Process.Start(new ProcessStartInfo { FileName = NavigateUri, UseShellExecute = true });
        }
        catch
        {
            // like MainWindow.OpenUrl: a browser that fails to start is ignored
        }
    }
}
