// Stand-in for the maker's ServiceRegister library: only the names this project uses.
namespace ServiceRegister;

/// <summary>
/// Marks a class that its host registers as a singleton. This stand-in reads nothing from the
/// flag; the host registers the class itself.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public sealed class SingletonServiceAttribute : Attribute
{
    public SingletonServiceAttribute(bool flag)
    {
    }
}

/// <summary>
/// Marks the assembly of a plug-in that a host loads.
/// </summary>
public interface IModule
{
}
