/*
 * Declares a named, displayable application with Start and Stop, each returning a bool.
 */
namespace VALVOLIX.Common.ServiceControllers
{
    public interface IHybridLaunchApplication
    {
        string DisplayName { get; }
        string Name { get; }
        bool Start();
        bool Stop();
    }
}
