// Stand-in for the maker's base library (CYVITIX.Service.Base.Models).
using System.Runtime.Serialization;

namespace CYVITIX.Service.Base.Models;

/// <summary>
/// An error that crosses gRPC: the HTTP status it maps to and its message.
/// </summary>
[DataContract]
public class GrpcError
{
    public GrpcError()
    {
    }

    public GrpcError(int statusCode, string message)
    {
        StatusCode = statusCode;
        Message = message;
    }

    [DataMember(Order = 1)]
    public int StatusCode { get; set; }

    [DataMember(Order = 2)]
    public string Message { get; set; } = string.Empty;
}

/// <summary>
/// Base of every response model; each one overrides Error under its own field number, so this
/// class is no contract of its own.
/// </summary>
public abstract class GrpcResponse
{
    public abstract GrpcError Error { get; set; }
}
