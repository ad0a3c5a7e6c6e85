namespace Pelnevik.Cross.UI;

/// <summary>
/// Tells when the app goes to the background and when it comes back.
/// </summary>
public interface IAppLifecycleService : IService
{
    GEvent Suspended { get; }
    GEvent Resumed { get; }
}
