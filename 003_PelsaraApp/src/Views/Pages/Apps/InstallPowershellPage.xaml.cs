/*
 * Navigable page for InstallPowershellViewModel. The constructor loads the XAML, and ViewModel
 * casts DataContext directly, throwing for another type and returning null when it is unset.
 */
using Pelsara.App.ViewModels.Pages.Apps;
using Wpf.Ui.Abstractions.Controls;

namespace Pelsara.App.Views.Pages.Apps
{
    /// <summary>
    /// Interaction logic for InstallPowershellPage.xaml
    /// </summary>
    public partial class InstallPowershellPage : INavigableView<InstallPowershellViewModel>
    {
        public InstallPowershellPage()
        {
            InitializeComponent();
        }

        public InstallPowershellViewModel ViewModel
        {
            get { return (InstallPowershellViewModel)DataContext; }
        }
    }
}
