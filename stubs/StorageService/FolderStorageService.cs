// Stand-in for the storage service program, which holds Redis streams, bucket storage and the 3CX
// PBX link. One folder, the setting Storage:Root, holds them all here:
// - gs://BUCKET/PATH is the file ROOT/BUCKET/PATH; a tenant's recordings are gs://TENANT/<id><ext>.
// - A tenant's 3CX PBX is ROOT/3cx/TENANT/calls.json, with its recordings at ROOT/3cx/TENANT/<Id>.<ext>.
// There is no Redis and there are no streams.
using System.Globalization;
using System.Text.Json;
using ProtoBuf.Grpc;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models;
using CYVITIX.Storage.Contract.Models;
using CYVITIX.Storage.Contract.Services;
using CYVITIX.Storage.Contract.Validation;

namespace StorageService;

public class FolderStorageService(IConfiguration configuration) : IStorageService, IExistingCallRecordRemoteIdsProvider
{
	private const string GsScheme = "gs://";
	private readonly string _root = configuration["Storage:Root"] ?? throw new InvalidOperationException("Storage:Root is not set.");

	public Task<StorageHealthResponse> GetHealthAsync(StorageHealthRequest request, CallContext context = default)
	{
		var response = new StorageHealthResponse { Success = true, ReplicaId = Environment.MachineName, TotalReplicas = 1 };
		try
		{
			var probe = Path.Combine(Directory.CreateDirectory(_root).FullName, ".health");
			File.WriteAllText(probe, DateTime.UtcNow.ToString("O"));
			File.Delete(probe);
			response.IsFileStorageHealthy = true;
		}
		catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
		{
			response.LastError = ex.Message;
		}

		return Task.FromResult(response);
	}

	public async Task<UploadRecordingResponse> UploadRecordingAsync(UploadRecordingRequest request, CallContext context = default)
	{
		var error = ScribeNoteMediaConstraints.GetPayloadErrorMessage(request.ContentType, request.AudioFile.Length, request.DurationSeconds);
		if (error != null)
		{
			return new UploadRecordingResponse(new GrpcError(StatusCodes.Status400BadRequest, error));
		}

		var stored = await StoreAsync(TenantOf(null, context), request.RemoteId, request.ContentType, request.AudioFile, context.CancellationToken);
		return new UploadRecordingResponse { CallId = Guid.NewGuid().ToString("N"), Status = $"Stored as {stored}." };
	}

	public async Task<IngestCallAudioResponse> IngestCallAudioAsync(IngestCallAudioRequest request, CallContext context = default)
	{
		var error = AudioUploadMediaConstraints.GetPayloadErrorMessage(request.ContentType, request.Audio.Length);
		if (error != null)
		{
			return new IngestCallAudioResponse(new GrpcError(StatusCodes.Status400BadRequest, error));
		}

		var callId = Guid.NewGuid().ToString("N");
		var stored = await StoreAsync(TenantOf(request.TenantCode, context), callId, request.ContentType, request.Audio, context.CancellationToken);
		return new IngestCallAudioResponse { CallId = callId, IsNewCallFlow = request.IsNewCallFlow, Status = $"Stored as {stored}." };
	}

	public Task<SyncPbxRecordingResponse> SyncPbxRecordingAsync(SyncPbxRecordingRequest request, CallContext context = default)
	{
		if (!request.SourceGsUri.StartsWith(GsScheme, StringComparison.Ordinal))
		{
			return Task.FromResult(new SyncPbxRecordingResponse { Error = new GrpcError(StatusCodes.Status400BadRequest, $"SourceGsUri '{request.SourceGsUri}' is not a gs:// URI.") });
		}

		var source = Path.Combine(_root, request.SourceGsUri[GsScheme.Length..]);
		if (!File.Exists(source))
		{
			return Task.FromResult(new SyncPbxRecordingResponse { Error = new GrpcError(StatusCodes.Status404NotFound, $"{request.SourceGsUri} was not found.") });
		}

		var destination = Copy(source, TenantOf(request.TenantCode, context), request.CallRecordId);
		return Task.FromResult(new SyncPbxRecordingResponse { Success = true, Message = $"Copied to {destination}.", DestinationGsUri = destination });
	}

	public async Task<GetThreeCXCallRecordsResponse> GetThreeCXCallRecordsAsync(GetThreeCXCallRecordsRequest request, CallContext context = default)
	{
		var tenant = TenantOf(request.TenantCode, context);
		var calls = Path.Combine(PbxFolder(tenant), "calls.json");
		var records = File.Exists(calls)
			? JsonSerializer.Deserialize<List<ThreeCXCallRecordItem>>(await File.ReadAllTextAsync(calls, context.CancellationToken), JsonSerializerOptions.Web) ?? []
			: [];
		var stored = request.OnlyMissing ? await GetExistingRemoteIdsAsync(tenant, request.DateFrom, request.DateTo, context.CancellationToken) : null;
		var kept = records.Where(record => StartsWithin(record.StartTime, request.DateFrom, request.DateTo)
				&& (string.IsNullOrEmpty(request.AgentNumber) || record.FromDn == request.AgentNumber || record.ToDn == request.AgentNumber)
				&& stored?.Contains(record.Id.ToString(CultureInfo.InvariantCulture)) != true)
			.ToList();

		return new GetThreeCXCallRecordsResponse
		{
			Success = true,
			Records = kept.Skip((request.PageNumber - 1) * request.PageSize).Take(request.PageSize).ToList(),
			TotalCount = kept.Count,
			PageNumber = request.PageNumber,
			PageSize = request.PageSize
		};
	}

	public Task<DownloadThreeCXRecordingResponse> DownloadThreeCXRecordingAsync(DownloadThreeCXRecordingRequest request, CallContext context = default)
		=> Task.FromResult(DownloadFromPbx(TenantOf(request.TenantCode, context), request.CallRecordId));

	public Task<DownloadThreeCXRecordingResponse> DownloadThreeCXRecordingByIdAsync(DownloadThreeCXRecordingByIdRequest request, CallContext context = default)
		=> Task.FromResult(DownloadFromPbx(TenantOf(request.TenantCode, context), request.CallRecordId));

	/// <summary>
	/// The remote ids of the tenant's stored recordings, read from their file names. The names carry
	/// no call time, so the date range narrows nothing.
	/// </summary>
	public Task<IReadOnlySet<string>> GetExistingRemoteIdsAsync(string tenantCode, DateTime? dateFrom = null, DateTime? dateTo = null, CancellationToken cancellationToken = default)
	{
		var folder = Path.Combine(_root, tenantCode);
		IReadOnlySet<string> ids = Directory.Exists(folder)
			? Directory.EnumerateFiles(folder).Select(file => Path.GetFileNameWithoutExtension(file)).ToHashSet()
			: new HashSet<string>();
		return Task.FromResult(ids);
	}

	/// <summary>
	/// The request's tenant where it names one, else the caller's from the call's headers.
	/// </summary>
	private static string TenantOf(string? tenantCode, CallContext context)
		=> string.IsNullOrWhiteSpace(tenantCode) ? context.RequestHeaders?.GetValue(ApiController.TenantHeader) ?? string.Empty : tenantCode;

	private static bool StartsWithin(string? startTime, DateTime? from, DateTime? to)
	{
		if (from is null && to is null)
		{
			return true;
		}

		return DateTime.TryParse(startTime, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var start)
			&& (from is null || start >= from) && (to is null || start <= to);
	}

	private string PbxFolder(string tenant) => Path.Combine(_root, "3cx", tenant);

	private DownloadThreeCXRecordingResponse DownloadFromPbx(string tenant, string callRecordId)
	{
		var folder = PbxFolder(tenant);
		var recording = Directory.Exists(folder) ? Directory.EnumerateFiles(folder, callRecordId + ".*").FirstOrDefault() : null;
		return recording == null
			? new DownloadThreeCXRecordingResponse { Message = $"Recording {callRecordId} was not found on the PBX of tenant '{tenant}'." }
			: new DownloadThreeCXRecordingResponse { Success = true, Message = $"Stored as {Copy(recording, tenant, callRecordId)}." };
	}

	private async Task<string> StoreAsync(string tenant, string name, string contentType, byte[] audio, CancellationToken cancellationToken)
	{
		AudioUploadMediaConstraints.TryGetExtensionForContentType(AudioUploadMediaConstraints.NormalizeContentType(contentType), out var extension);
		await File.WriteAllBytesAsync(TenantFile(tenant, name + extension), audio, cancellationToken);
		return GsScheme + tenant + "/" + name + extension;
	}

	private string Copy(string source, string tenant, string name)
	{
		var fileName = name + Path.GetExtension(source);
		File.Copy(source, TenantFile(tenant, fileName), overwrite: true);
		return GsScheme + tenant + "/" + fileName;
	}

	private string TenantFile(string tenant, string fileName)
		=> Path.Combine(Directory.CreateDirectory(Path.Combine(_root, tenant)).FullName, fileName);
}
