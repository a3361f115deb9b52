/*
 * A view model with no state or behaviour yet; it passes the messenger to ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels.Pages.Catlets;

public class NewCatletViewModel : ViewModelBase
{
    public NewCatletViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
