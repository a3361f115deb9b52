using System;
using System.ComponentModel;
using System.Linq.Expressions;

namespace Garrodex.MVVM
{
    /// <summary>
    /// Marker interface for <see cref="IViewModelAccessor{TVm}"/>
    /// </summary>
    public interface IViewModelAccessor
    {
        /// <summary>
        /// Gets the current ViewModel instance
        /// </summary>
        IViewModel Current { get; }

        /// <summary>
        /// Sets an expression to retrieve the current ViewModel. 
        /// </summary>
        /// <param name="accessorExpression">Expression for retrieving the current ViewModel instance.</param>
        /// <remarks>The implementation may track the accessor object, for example a UI context containing the ViewModel, and raise <see cref="INotifyPropertyChanged.PropertyChanged"/> when the accessor is changed outside of the implementation.</remarks>
        void AttachCurrent(Expression<Func<IViewModel>> accessorExpression);
    }

    /// <summary>
    /// Provides access methods to the current ViewModel instance
    /// </summary>
    /// <typeparam name="TVm">Type of the view model</typeparam>
    public interface IViewModelAccessor<TVm> : IViewModelAccessor, INotifyPropertyChanged where TVm : IViewModel
    {
        /// <summary>
        /// Gets or sets the current ViewModel instance
        /// </summary>
        new TVm Current { get; set; }
        
        /// <summary>
        /// Sets an expression to retrieve the current ViewModel. 
        /// </summary>
        /// <param name="accessorExpression">Expression for retrieving the current ViewModel instance.</param>
        /// <remarks>The implementation may track the accessor object, for example a UI context containing the ViewModel, and raise <see cref="INotifyPropertyChanged.PropertyChanged"/> when the accessor is changed outside of the implementation.</remarks>
        void AttachCurrent(Expression<Func<TVm>> accessorExpression);
    }
}
