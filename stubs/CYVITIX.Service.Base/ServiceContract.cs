// Stand-in for the maker's base library (CYVITIX.Service.Base.Models.Discovery).
namespace CYVITIX.Service.Base.Models.Discovery;

/// <summary>
/// Marks the class that names a service for discovery.
/// </summary>
public interface IServiceContract
{
}
