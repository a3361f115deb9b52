/*
 * Gives derived ViewModels the toolkit's messenger-based recipient behaviour and exposes its
 * activation flag through IViewModel.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace Garrodex.MVVM
{
    public abstract class ViewModelBase : ObservableRecipient, IViewModel
    {
        protected ViewModelBase(IMessenger messenger) : base(messenger)
        {
        }

        /// <summary>
        /// Forwards to the base property, so setting it through the interface still runs the
        /// recipient's activation and deactivation handling.
        /// </summary>
        bool IViewModel.IsActive
        {
            get => base.IsActive;
            set => base.IsActive = value;
        }
    }
}
