/*
 * A view model with no members yet; its constructor only hands the messenger to ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels.Pages.Apps;

public class AppsViewModel : ViewModelBase
{
    public AppsViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
