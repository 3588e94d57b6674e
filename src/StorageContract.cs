/*
 * Describes the storage service with a fixed name and a version read from the assembly. It also
 * has a settable key and URLs with local defaults, plus an empty module type.
 */
using ServiceRegister;
using CYVITIX.Service.Base.Models.Discovery;

namespace CYVITIX.Storage.Contract;

public class StorageContract
    : IServiceContract
{
    public string ServiceName => "CYVITIX.Storage";
    public string ServiceVersion { get; } = $"{typeof(StorageContract).Assembly.GetName().Version}";
    public string SecurityKey { get; set; } = string.Empty;
    public string ServiceUrl { get; set; } = "https://localhost:5084";
    public string GatewayUrl { get; set; } = "https://localhost:5000";
}

public class StorageModule
    : IModule
{
}
