// Stand-in for the maker's base library (CYVITIX.Service.Base.Services.Context).
namespace CYVITIX.Service.Base.Services.Context;

/// <summary>
/// The signed-in caller of the current request.
/// </summary>
public interface IRequestData
{
	string? TenantCode { get; }

	string? UserId { get; }
}
