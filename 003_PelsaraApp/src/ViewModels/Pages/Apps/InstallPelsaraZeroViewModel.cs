/*
 * A view model with no members of its own so far; its constructor only forwards the messenger to
 * ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels.Pages.Apps;

public class InstallPelsaraZeroViewModel : ViewModelBase
{
    public InstallPelsaraZeroViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
