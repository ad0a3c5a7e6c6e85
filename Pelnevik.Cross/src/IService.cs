namespace Pelnevik.Cross
{
    /// <summary>
    /// Marks a class that the service provider hands out.
    /// </summary>
    public interface IService
    {
    }
}
