using System;

namespace Garrodex.MVVM
{
    /// <summary>
    /// ViewModel Interface which supports initialiszation using dependency injection and service provider
    /// </summary>
    public interface IHasDependencies
    {
        /// <summary>
        /// This method is called with the ServiceProvider. Dependencies can be retrieved here.
        /// </summary>
        void InitializeDependencies(IServiceProvider serviceProvider);
    }
}
