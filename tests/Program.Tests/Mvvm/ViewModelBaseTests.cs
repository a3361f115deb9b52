using System.Collections.Generic;
using CommunityToolkit.Mvvm.Messaging;
using Garrodex.MVVM;
using Xunit;

namespace Program.Tests.Mvvm;

public class ViewModelBaseTests
{
    public sealed class ListeningViewModel(IMessenger messenger) : ViewModelBase(messenger), IRecipient<string>
    {
        public List<string> Received { get; } = new();

        public void Receive(string message) => Received.Add(message);
    }

    [Fact]
    public void IsActive_through_the_interface_turns_the_registrations_on_and_off()
    {
        var messenger = new WeakReferenceMessenger();
        var viewModel = new ListeningViewModel(messenger);
        IViewModel asInterface = viewModel;

        messenger.Send("before");
        asInterface.IsActive = true;
        messenger.Send("active");
        asInterface.IsActive = false;
        messenger.Send("after");

        Assert.Equal(new[] { "active" }, viewModel.Received);
    }
}
