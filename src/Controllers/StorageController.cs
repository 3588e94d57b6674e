/*
 * Exposes authorized HTTP actions that forward work to an IStorageService resolved at request time
 * through IDiscoverableService, answering with a ServiceNotAvaliableResponse through
 * FormatResponse when discovery yields null. The two multipart actions validate the file part,
 * buffer it into a byte array, trim the text fields and build a contract request. The JSON actions
 * pass their body on. A call context built from IRequestData and the cancellation token goes with
 * every forwarded call except the health query. The call-records and health actions catch
 * exceptions and turn them into 400 responses that carry the exception message.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using CYVITIX.Service.Base.Controllers;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Context;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Storage.Contract.Models;
using CYVITIX.Storage.Contract.Services;
using CYVITIX.Storage.Contract.Validation;

namespace CYVITIX.Storage.Contract.Controllers;

public class StorageController : ApiController
{
	/// <summary>
	/// Resolved anew in each action; a null result is the only signal that no storage service is
	/// reachable.
	/// </summary>
	private readonly IDiscoverableService<IStorageService> _storageServiceDiscovery;
	/// <summary>
	/// Per-request caller data, used for the tenant comparison in the call-records action and as
	/// input to every call context.
	/// </summary>
	private readonly IRequestData _requestData;

	public StorageController(IDiscoverableService<IStorageService> storageServiceDiscovery, ILogger<StorageController> logger, IRequestData requestData) : base(logger)
	{
		_storageServiceDiscovery = storageServiceDiscovery;
		_requestData = requestData;
	}

	/// <summary>
	/// DisableRequestSizeLimit and a MultipartBodyLengthLimit of long.MaxValue lift the body size
	/// limits, so large recordings reach the action instead of being rejected while the form is
	/// read.
	/// </summary>
	[HttpPost]
	[Authorize]
	[Route("scribe-note")]
	[Consumes("multipart/form-data")]
	[DisableRequestSizeLimit]
	[RequestFormLimits(MultipartBodyLengthLimit = long.MaxValue)]
	[ProducesResponseType(typeof(ObjectResponse<UploadRecordingResponse>), 200)]
	[ProducesResponseType(typeof(ServiceNotAvaliableResponse), 503)]
	public async Task<IActionResult> UploadRecordingAsync([FromForm] UploadRecordingFormRequest request, CancellationToken cancellationToken = default)
	{
		// Discovery runs before validation, so when no service is found even an invalid upload
		// gets the 503 response, not a 400.
		var storageService = await _storageServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
		if (storageService == null)
		{
			return FormatResponse(new ServiceNotAvaliableResponse(nameof(IStorageService)), nameof(UploadRecordingAsync));
		}

		// A null result means the file part and duration were accepted; any message is returned as
		// a 400 body with a single message field.
		var validationError = ScribeNoteMediaConstraints.GetFilePartErrorMessage(request.AudioFile, request.DurationSeconds, true);
		if (validationError != null)
		{
			return BadRequest(new { message = validationError });
		}

		var audioBytes = Array.Empty<byte>();
		// Only a non-null file with a positive length is read; otherwise audioBytes stays an empty
		// array, so the service never receives a null byte array.
		if (request.AudioFile is { Length: > 0 } uploadedFile)
		{
			// The capacity is presized to the upload length so the copy does not regrow the
			// buffer; a 1,048,576-byte file gives a 1,048,576-byte stream and an array of the same
			// length from ToArray.
			using var memory = new MemoryStream((int)uploadedFile.Length);
			await uploadedFile.CopyToAsync(memory, cancellationToken).ConfigureAwait(false);
			audioBytes = memory.ToArray();
		}

		var callContext = ApiController.ConfigureCallContext(_requestData, cancellationToken);
		// RemoteId and CustomerPhone become empty strings when absent, while ContactName stays
		// null; a RemoteId of " 42 " is sent as "42".
		var response = await storageService.UploadRecordingAsync(new UploadRecordingRequest
		{
			RemoteId = request.RemoteId?.Trim() ?? string.Empty,
			CustomerPhone = request.CustomerPhone?.Trim() ?? string.Empty,
			ContactName = request.ContactName?.Trim(),
			StartedAtUtc = request.StartedAtUtc,
			AudioFile = audioBytes,
			ContentType = ScribeNoteMediaConstraints.NormalizeContentType(request.AudioFile?.ContentType),
			DurationSeconds = request.DurationSeconds
		}, callContext).ConfigureAwait(false);

		// The service result goes through FormatResponse, the same path as the 503 case above.
		return FormatResponse(response, nameof(UploadRecordingAsync));
	}

	[HttpPost]
	[Authorize]
	[Route("sync-pbx-recording")]
	[ProducesResponseType(typeof(ObjectResponse<SyncPbxRecordingResponse>), 200)]
	[ProducesResponseType(typeof(ServiceNotAvaliableResponse), 503)]
	public async Task<IActionResult> SyncPbxRecordingAsync([FromBody] SyncPbxRecordingRequest? request, CancellationToken cancellationToken = default)
	{
		// A missing or null JSON body is rejected before discovery runs, so no service lookup is
		// made for it.
		if (request == null)
		{
			return BadRequest(new { message = "Request body is required." });
		}

		var storageService = await _storageServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
		if (storageService == null)
		{
			return FormatResponse(new ServiceNotAvaliableResponse(nameof(IStorageService)), nameof(SyncPbxRecordingAsync));
		}

		var callContext = ApiController.ConfigureCallContext(_requestData, cancellationToken);
		// The body is forwarded as received, with no trimming or validation in this action.
		var response = await storageService.SyncPbxRecordingAsync(request, callContext).ConfigureAwait(false);
		return FormatResponse(response, nameof(SyncPbxRecordingAsync));
	}

	[HttpPost]
	[Authorize]
	[Route("calls/audio")]
	[Consumes("multipart/form-data")]
	[DisableRequestSizeLimit]
	[RequestFormLimits(MultipartBodyLengthLimit = long.MaxValue)]
	[ProducesResponseType(typeof(ObjectResponse<IngestCallAudioResponse>), 200)]
	[ProducesResponseType(typeof(ServiceNotAvaliableResponse), 503)]
	public async Task<IActionResult> IngestCallAudioAsync([FromForm] IngestCallAudioFormRequest request, CancellationToken cancellationToken = default)
	{
		var storageService = await _storageServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
		if (storageService == null)
			return FormatResponse(new ServiceNotAvaliableResponse(nameof(IStorageService)), nameof(IngestCallAudioAsync));

		// This action checks the file with AudioUploadMediaConstraints and, unlike the scribe-note
		// upload, passes no duration to the check.
		var validationError = AudioUploadMediaConstraints.GetFilePartErrorMessage(request.Audio, isRequired: true);
		if (validationError != null)
			return BadRequest(new { message = validationError });

		var audioBytes = Array.Empty<byte>();
		if (request.Audio is { Length: > 0 } uploadedFile)
		{
			using var memory = new MemoryStream((int)uploadedFile.Length);
			await uploadedFile.CopyToAsync(memory, cancellationToken).ConfigureAwait(false);
			audioBytes = memory.ToArray();
		}

		var callContext = ApiController.ConfigureCallContext(_requestData, cancellationToken);
		// TenantCode stays null when absent, while From, To and CallDirection fall back to empty
		// strings after trimming.
		var response = await storageService.IngestCallAudioAsync(new IngestCallAudioRequest
		{
			TenantCode = request.TenantCode?.Trim(),
			From = request.From?.Trim() ?? string.Empty,
			To = request.To?.Trim() ?? string.Empty,
			CallDirection = request.CallDirection?.Trim() ?? string.Empty,
			IsNewCallFlow = request.IsNewCallFlow,
			Audio = audioBytes,
			ContentType = AudioUploadMediaConstraints.NormalizeContentType(request.Audio?.ContentType),
			DurationSeconds = request.DurationSeconds,
			StartedAtUtc = request.StartedAtUtc
		}, callContext).ConfigureAwait(false);

		return FormatResponse(response, nameof(IngestCallAudioAsync));
	}

	[HttpPost]
	[Authorize]
	[Route("3cx/call-records")]
	[ProducesResponseType(typeof(GetThreeCXCallRecordsResponse), 200)]
	[ProducesResponseType(400)]
	public async Task<IActionResult> GetThreeCXCallRecordsAsync([FromBody] GetThreeCXCallRecordsRequest? request, CancellationToken cancellationToken = default)
	{
		// Everything, including discovery and the service call, sits inside the try, so any
		// exception becomes a 400 whose body repeats the caller's paging values or falls back to
		// page 1 and size 20.
		try
		{
			// A caller reads only its own tenant's calls
			if (!string.IsNullOrEmpty(request?.TenantCode) && request.TenantCode != _requestData.TenantCode)
			{
				// A null or empty TenantCode skips this check; the comparison is ordinal and
				// case-sensitive, so "t1" against a caller tenant of "T1" is forbidden.
				return Forbid();
			}

			// Get service instance
			var storageService = await _storageServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
			if (storageService == null)
			{
				return FormatResponse(new ServiceNotAvaliableResponse(nameof(IStorageService)), nameof(GetThreeCXCallRecordsAsync));
			}

			// Query the service, using an empty request when none was sent
			var callContext = ApiController.ConfigureCallContext(_requestData, cancellationToken);
			var response = await storageService.GetThreeCXCallRecordsAsync(request ?? new GetThreeCXCallRecordsRequest(), callContext).ConfigureAwait(false);
			
			// The service response is returned with Ok, not through FormatResponse as in the other
			// actions.
			return Ok(response);
		}
		catch (Exception ex)
		{
			// Return error response
			return BadRequest(new GetThreeCXCallRecordsResponse
			{
				Success = false,
				Message = ex.Message,
				Records = new List<ThreeCXCallRecordItem>(),
				TotalCount = 0,
				PageNumber = request?.PageNumber ?? 1,
				PageSize = request?.PageSize ?? 20
			});
		}
	}

	[HttpGet]
	[Route("health")]
	[ProducesResponseType(typeof(StorageHealthResponse), 200)]
	public async Task<IActionResult> GetHealthAsync(CancellationToken cancellationToken = default)
	{
		// Any exception from discovery or the health call becomes a 400 with Success false and the
		// message in LastError.
		try
		{
			// Get service instance
			var storageService = await _storageServiceDiscovery.GetServiceAsync(cancellationToken).ConfigureAwait(false);
			if (storageService == null)
			{
				return FormatResponse(new ServiceNotAvaliableResponse(nameof(IStorageService)), nameof(GetHealthAsync));
			}

			// Query the service (no parameters needed for health check)
			var response = await storageService.GetHealthAsync(new StorageHealthRequest()).ConfigureAwait(false);
			
			// Return response
			return FormatResponse(response, nameof(GetHealthAsync));
		}
		catch (Exception ex)
		{
			// Return error response
			return BadRequest(new StorageHealthResponse
			{
				Success = false,
				LastError = ex.Message
			});
		}
	}
}
