/*
 * Navigable page for InstallHyperVViewModel. The constructor loads the XAML, and ViewModel casts
 * DataContext, throwing for a different type and returning null when none is set.
 */
using Pelsara.App.ViewModels.Pages.Apps;
using Wpf.Ui.Abstractions.Controls;

namespace Pelsara.App.Views.Pages.Apps
{
    /// <summary>
    /// Interaction logic for InstallHyperVPage.xaml
    /// </summary>
    public partial class InstallHyperVPage : INavigableView<InstallHyperVViewModel>
    {
        public InstallHyperVPage()
        {
            InitializeComponent();
        }

        public InstallHyperVViewModel ViewModel
        {
            get { return (InstallHyperVViewModel)DataContext; }
        }
    }
}
