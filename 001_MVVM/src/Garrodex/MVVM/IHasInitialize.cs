namespace Garrodex.MVVM
{
    /// <summary>
    /// ViewModel interface which supports simple object initialization
    /// </summary>
    /// <remarks>
    /// Because ViewModels are not always initialized by using a dependency injection framework, 
    /// this interface adds support for simple initialization that does not support any injection.
    /// </remarks>
    /// <seealso cref="IViewModel" />
    public interface IHasInitialize
    {
        /// <summary>
        /// This method is called by the injection framework after constructor is executed.
        /// </summary>
        void Initialize();
    }
}
