// Stand-in for the maker's base library (CYVITIX.Service.Base.Controllers).
using Grpc.Core;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Services.Context;
using ProtoBuf.Grpc;

namespace CYVITIX.Service.Base.Controllers;

[ApiController]
[Route("api/[controller]")]
public abstract class ApiController(ILogger logger) : ControllerBase
{
	/// <summary>
	/// The headers that name the caller, on the way in and on to the services.
	/// </summary>
	public const string TenantHeader = "x-tenant-code";
	public const string UserHeader = "x-user-id";

	/// <summary>
	/// 200 with the response when it has no Error, else the error's status code and message.
	/// </summary>
	protected IActionResult FormatResponse<T>(T response, string methodName) where T : GrpcResponse
	{
		if (response.Error is null)
		{
			return Ok(new ObjectResponse<T>(response));
		}

		logger.LogWarning("{Method} failed with {StatusCode}: {Message}", methodName, response.Error.StatusCode, response.Error.Message);
		return StatusCode(response.Error.StatusCode, new { message = response.Error.Message });
	}

	/// <summary>
	/// Carries the caller's tenant and user to the service as request headers.
	/// </summary>
	public static CallContext ConfigureCallContext(IRequestData requestData, CancellationToken cancellationToken)
		=> new(new CallOptions(new Metadata
		{
			{ TenantHeader, requestData.TenantCode ?? string.Empty },
			{ UserHeader, requestData.UserId ?? string.Empty }
		}, cancellationToken: cancellationToken));
}
