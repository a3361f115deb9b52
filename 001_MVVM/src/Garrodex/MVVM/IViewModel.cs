using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Garrodex.MVVM
{
    /// <summary>
    /// The marker interface for all ViewModels
    /// </summary>
    /// <seealso cref="IHasInitialize" />
    public interface IViewModel
    {
        /// <summary>
        /// passthru to Corelib IRecipient/ObservableRecipient allowing customization from messageservice
        /// see https://github.com/CommunityToolkit/dotnet/blob/main/CommunityToolkit.Mvvm/Messaging/MessageService.cs#L37 
        /// and https://github.com/CommunityToolkit/dotnet/blob/main/CommunityToolkit.Mvvm/ComponentModel/ObservableRecipient.cs#L120
        /// </summary>
        bool IsActive { get; set; }
    }
}
