namespace Pelnevik.Cross
{
    public interface IServiceProvider
    {
        /// <summary>
        /// Throws when no service of type T is registered.
        /// </summary>
        T UseService<T>() where T : class;

        /// <summary>
        /// Null when no service of type T is registered.
        /// </summary>
        T GetService<T>() where T : class;

        bool HasService<T>() where T : class;
    }
}
