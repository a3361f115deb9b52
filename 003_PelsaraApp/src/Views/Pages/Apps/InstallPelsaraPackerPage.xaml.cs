using Pelsara.App.ViewModels.Pages.Apps;
using Wpf.Ui.Abstractions.Controls;

namespace Pelsara.App.Views.Pages.Apps;

public partial class InstallPelsaraPackerPage : INavigableView<InstallPelsaraPackerViewModel>
{
    public InstallPelsaraPackerPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Casts DataContext directly, so it must already be an InstallPelsaraPackerViewModel when this
    /// is read.
    /// </summary>
    public InstallPelsaraPackerViewModel ViewModel
    {
        get { return (InstallPelsaraPackerViewModel)DataContext; }
    }
}
