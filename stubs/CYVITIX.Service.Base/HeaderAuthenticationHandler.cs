// Stand-in for the maker's sign-in service: it signs a request in as whoever its headers name.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using CYVITIX.Service.Base.Controllers;

namespace CYVITIX.Service.Base.Authentication;

/// <summary>
/// Signs a request in as the user and tenant that its X-User-Id and X-Tenant-Code headers name;
/// without both it stays anonymous, so [Authorize] answers 401.
/// </summary>
public class HeaderAuthenticationHandler(IOptionsMonitor<AuthenticationSchemeOptions> options, ILoggerFactory logger, UrlEncoder encoder)
	: AuthenticationHandler<AuthenticationSchemeOptions>(options, logger, encoder)
{
	public const string SchemeName = "Headers";
	public const string TenantClaim = "tenant";

	protected override Task<AuthenticateResult> HandleAuthenticateAsync()
	{
		var userId = Request.Headers[ApiController.UserHeader].ToString();
		var tenantCode = Request.Headers[ApiController.TenantHeader].ToString();
		if (userId.Length == 0 || tenantCode.Length == 0)
		{
			return Task.FromResult(AuthenticateResult.NoResult());
		}

		var identity = new ClaimsIdentity([new Claim(ClaimTypes.NameIdentifier, userId), new Claim(TenantClaim, tenantCode)], SchemeName);
		return Task.FromResult(AuthenticateResult.Success(new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
	}
}
