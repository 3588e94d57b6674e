// The shortest host that loads StorageModule, in the place of the maker's gateway program.
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using CYVITIX.Service.Base.Authentication;
using CYVITIX.Service.Base.Services.Context;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Storage.Contract;
using CYVITIX.Storage.Contract.Services;

// Hosts the StorageModule controllers behind the header sign-in scheme and builds each request's
// IRequestData from the claims that scheme sets. Authentication middleware is added before
// authorization so that authorization sees the user the handler signed in.
var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllers().AddApplicationPart(typeof(StorageModule).Assembly);
builder.Services.AddSingleton<IDiscoverableService<IStorageService>, DiscoverableStorageService>();
builder.Services.AddHttpContextAccessor();
// Scoped, so each request reads its own user. With no HttpContext, or an anonymous user with no
// claims, both TenantCode and UserId are null.
builder.Services.AddScoped<IRequestData>(services =>
{
	var user = services.GetRequiredService<IHttpContextAccessor>().HttpContext?.User;
	return new RequestData(user?.FindFirstValue(HeaderAuthenticationHandler.TenantClaim), user?.FindFirstValue(ClaimTypes.NameIdentifier));
});
// The header scheme is also the default scheme, so every request is authenticated from its headers
// without naming a scheme.
builder.Services.AddAuthentication(HeaderAuthenticationHandler.SchemeName)
	.AddScheme<AuthenticationSchemeOptions, HeaderAuthenticationHandler>(HeaderAuthenticationHandler.SchemeName, null);
builder.Services.AddAuthorization();

var app = builder.Build();
app.UseAuthentication();
app.UseAuthorization();
app.MapControllers();
app.Run();

/// <summary>
/// The signed-in caller of the current request.
/// </summary>
internal sealed record RequestData(string? TenantCode, string? UserId) : IRequestData;
