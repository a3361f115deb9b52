using System;

namespace Garrodex.MVVM
{
    /// <summary>
    /// ViewModel factory methods
    /// </summary>
    public interface IViewModelFactory
    {
        /// <summary>
        /// Creates the ViewModel of the specified ViewModel Type.
        /// </summary>
        /// <typeparam name="TVm">Type of the ViewModel.</typeparam>
        /// <returns>Instance of the ViewModel</returns>
        TVm CreateViewModel<TVm>() where TVm : class, IViewModel;

        /// <summary>
        /// Creates the ViewModel of the specified ViewModel Type.
        /// </summary>
        /// <param name="viewModelType">Type of the ViewModel.</param>
        /// <returns>Instance of the ViewModel</returns>
        IViewModel CreateViewModel(Type viewModelType);

    }
}
