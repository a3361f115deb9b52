/*
 * A view model with no members of its own; it only passes the messenger to ViewModelBase.
 */
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

namespace Pelsara.App.ViewModels;

public class MainViewModel : ViewModelBase
{
    public MainViewModel(IMessenger messenger) : base(messenger)
    {
    }
}
