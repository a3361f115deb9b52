/*
 * A view model with no state or commands yet; it only passes its messenger to ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels.Pages.Apps;

public class InstallHyperVViewModel : ViewModelBase
{
    public InstallHyperVViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
