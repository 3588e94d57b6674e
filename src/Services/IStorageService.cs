/*
 * Defines the code-first gRPC contract that the controller calls through discovery, and a separate
 * lookup of the remote ids that already have call records for a tenant. Each operation takes a
 * request model and a CallContext that defaults, so a caller may omit it, as the health action
 * does.
 */
using ProtoBuf.Grpc;
using System.ServiceModel;
using CYVITIX.Storage.Contract.Models;

namespace CYVITIX.Storage.Contract.Services
{
	/// <summary>
	/// Returns a read-only set, so callers can test a remote id for membership; both date bounds
	/// and the token default when not given.
	/// </summary>
	public interface IExistingCallRecordRemoteIdsProvider
	{
		Task<IReadOnlySet<string>> GetExistingRemoteIdsAsync(
			string tenantCode,
			DateTime? dateFrom = null,
			DateTime? dateTo = null,
			CancellationToken cancellationToken = default);
	}
	
	/// <summary>
	/// ServiceContract and OperationContract mark this interface for the protobuf-net gRPC tooling,
	/// which binds each Task-returning method as one remote operation.
	/// </summary>
	[ServiceContract]
	public interface IStorageService
	{
		[OperationContract]
		Task<StorageHealthResponse> GetHealthAsync(StorageHealthRequest request, CallContext context = default);

		[OperationContract]
		Task<DownloadThreeCXRecordingResponse> DownloadThreeCXRecordingAsync(DownloadThreeCXRecordingRequest request, CallContext context = default);

		[OperationContract]
		Task<GetThreeCXCallRecordsResponse> GetThreeCXCallRecordsAsync(GetThreeCXCallRecordsRequest request, CallContext context = default);

		[OperationContract]
		Task<DownloadThreeCXRecordingResponse> DownloadThreeCXRecordingByIdAsync(DownloadThreeCXRecordingByIdRequest request, CallContext context = default);

		[OperationContract]
		Task<UploadRecordingResponse> UploadRecordingAsync(UploadRecordingRequest request, CallContext context = default);

		[OperationContract]
		Task<IngestCallAudioResponse> IngestCallAudioAsync(IngestCallAudioRequest request, CallContext context = default);

		[OperationContract]
		Task<SyncPbxRecordingResponse> SyncPbxRecordingAsync(SyncPbxRecordingRequest request, CallContext context = default);
	}
}
