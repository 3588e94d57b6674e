// Stand-in for the maker's base library (CYVITIX.Service.Base.Services.Discovery): services are
// found under Services:<name> in configuration instead of a discovery server.
using System.Collections.Concurrent;
using Grpc.Net.Client;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using ProtoBuf.Grpc.Client;

namespace CYVITIX.Service.Base.Services.Discovery;

public interface IDiscoverableService<T> where T : class
{
	Task<T?> GetServiceAsync(CancellationToken cancellationToken = default);
}

public abstract class DiscoverableService<T>(IServiceProvider services, IConfiguration configuration)
	: IDiscoverableService<T> where T : class
{
	private readonly ConcurrentDictionary<string, GrpcChannel> _channels = new();

	public abstract string ServiceName { get; }

	public virtual Task<T?> GetServiceAsync(CancellationToken cancellationToken = default)
		=> GetServiceAsync(ServiceName, cancellationToken);

	/// <summary>
	/// A code-first gRPC client of the address under Services:&lt;serviceName&gt;, one channel kept
	/// per address; null when the name has no address.
	/// </summary>
	protected Task<T?> GetServiceAsync(string serviceName, CancellationToken cancellationToken = default)
	{
		var address = configuration[$"Services:{serviceName}"];
		if (string.IsNullOrEmpty(address))
		{
			return Task.FromResult<T?>(null);
		}

		var channel = _channels.GetOrAdd(address, key => GrpcChannel.ForAddress(key,
			new GrpcChannelOptions { LoggerFactory = services.GetService<ILoggerFactory>() }));
		return Task.FromResult<T?>(channel.CreateGrpcService<T>());
	}
}
