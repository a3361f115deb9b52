/*
 * A view model with no members of its own so far; the messenger it receives goes straight to
 * ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels.Pages.Apps;

public class InstallPelsaraPackerViewModel : ViewModelBase
{
    public InstallPelsaraPackerViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
