/*
 * Locates the storage service through the discovery base class, keyed by the name defined on
 * StorageContract.
 */
using System.Threading;
using System.Threading.Tasks;
using ServiceRegister;
using CYVITIX.Service.Base.Services.Discovery;
using Microsoft.Extensions.Configuration;
using System;

namespace CYVITIX.Storage.Contract.Services;

[SingletonService(false)]
public class DiscoverableStorageService(IServiceProvider services, IConfiguration configuration)
    : DiscoverableService<IStorageService>(services, configuration)
{
    private readonly StorageContract _contract = new StorageContract();

    public override string ServiceName => _contract.ServiceName;

    /// <summary>
    /// ServiceName and this lookup read the same contract instance, so the reported name and the
    /// looked-up name cannot drift apart.
    /// </summary>
    public override Task<IStorageService?> GetServiceAsync(CancellationToken cancellationToken = default)
        => GetServiceAsync(_contract.ServiceName, cancellationToken);
}
