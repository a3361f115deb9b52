/*
 * Navigable page code-behind for InstallPelsaraZeroViewModel. The constructor only loads XAML, and
 * whatever assigns DataContext decides the view model; a null DataContext yields null.
 */
using Pelsara.App.ViewModels.Pages.Apps;
using Wpf.Ui.Abstractions.Controls;

namespace Pelsara.App.Views.Pages.Apps;

public partial class InstallPelsaraZeroPage : INavigableView<InstallPelsaraZeroViewModel>
{
    public InstallPelsaraZeroPage()
    {
        InitializeComponent();
    }

    /// <summary>
    /// Throws InvalidCastException unless DataContext is an InstallPelsaraZeroViewModel.
    /// </summary>
    public InstallPelsaraZeroViewModel ViewModel
    {
        get { return (InstallPelsaraZeroViewModel)DataContext; }
    }
}
