// Stand-in for the maker's base library (CYVITIX.Service.Base.Models.Responses).
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Service.Base.Models.Responses;

/// <summary>
/// The 200 body that carries a response.
/// </summary>
public class ObjectResponse<T>(T data)
{
    public T Data { get; } = data;
}

/// <summary>
/// Answers 503 for a service that discovery cannot reach.
/// </summary>
public class ServiceNotAvaliableResponse(string serviceName) : GrpcResponse
{
    public override GrpcError Error { get; set; } =
        new(StatusCodes.Status503ServiceUnavailable, $"{serviceName} is not available.");
}
