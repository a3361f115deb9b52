/*
 * Navigable page that loads its XAML and reads its NewCatletViewModel from DataContext by direct
 * cast, so other types throw.
 */
using Pelsara.App.ViewModels.Pages.Catlets;
using Wpf.Ui.Abstractions.Controls;

namespace Pelsara.App.Views.Pages.Catlets;
/// <summary>
/// Interaction logic for NewCatletPage.xaml
/// </summary>
public partial class NewCatletPage : INavigableView<NewCatletViewModel>
{
    public NewCatletPage()
    {
        InitializeComponent();
    }

    public NewCatletViewModel ViewModel
    {
        get { return (NewCatletViewModel)DataContext; }
    }
}
