using System.Windows;
using System.Windows.Controls;

namespace Pelsara.App;

/// <summary>
/// Interaction logic for BackgroundWindow.xaml
/// </summary>
public partial class BackgroundWindow
{
    /// <summary>
    /// Assigned as MainWindow when the app starts in background mode.
    /// </summary>
    public BackgroundWindow()
    {
        InitializeComponent();
    }
}
