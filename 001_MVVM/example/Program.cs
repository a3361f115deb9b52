/*
 * Creates a view model that prints every string it receives, then sends one string while it is
 * active and another after deactivating it.
 */
using System;
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;

var messenger = new WeakReferenceMessenger();
IViewModel viewModel = new GreetingViewModel(messenger);

viewModel.IsActive = true;
messenger.Send("hello while active");

viewModel.IsActive = false;
messenger.Send("hello while inactive");

internal sealed class GreetingViewModel(IMessenger messenger) : ViewModelBase(messenger), IRecipient<string>
{
    public void Receive(string message) => Console.WriteLine($"received: {message}");
}
