/*
 * Navigable page code-behind that loads its XAML and exposes DataContext cast to AppsViewModel,
 * throwing for another type and giving null when unset.
 */
using Pelsara.App.ViewModels.Pages.Apps;
using Wpf.Ui.Abstractions.Controls;

namespace Pelsara.App.Views.Pages.Apps
{
    /// <summary>
    /// Interaction logic for AppsPage.xaml
    /// </summary>
    public partial class AppsPage : INavigableView<AppsViewModel>
    {
        public AppsPage()
        {
            InitializeComponent();
        }

        public AppsViewModel ViewModel
        {
            get { return (AppsViewModel)DataContext; }
        }
    }
}
