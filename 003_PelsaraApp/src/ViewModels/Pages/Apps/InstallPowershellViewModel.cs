/*
 * A view model with no members of its own so far; the injected messenger is handed on to
 * ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels.Pages.Apps;

public class InstallPowershellViewModel : ViewModelBase
{
    public InstallPowershellViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
