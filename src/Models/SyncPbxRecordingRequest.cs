using System.Runtime.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Storage.Contract.Models;

/// <summary>
/// PBX → product sync request.
///
/// The PBX prefix is the source of truth: storage derives the destination
/// prefix from product.TenantPbxes + product.TenantDetail (mapped to ProductCode
/// via TenantSupportedProduct). If the request still carries a prefix, storage
/// parses and reuses the same derivation path.
///
/// CallDirection drives the human-agent leg of the call:
/// Inbound → To, Outbound/OutBound → From.
/// </summary>
[DataContract]
public class SyncPbxRecordingRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string CallRecordId { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string SourceGsUri { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string UserId { get; set; } = string.Empty;

    [DataMember(Order = 5)]
    public string CallDirection { get; set; } = string.Empty;

    /// <summary>
    /// A plain int, so an unset duration arrives as 0.
    /// </summary>
    [DataMember(Order = 6)]
    public int DurationSeconds { get; set; }

    /// <summary>
    /// Caller-facing Twilio route key (e.g. "QA" for /pbx/QA/nonhttp).
    /// Used downstream to populate CallRecordView.RouteKey so the Subscriber
    /// Assistant feature resolves the correct per-destination Assistant ID.
    /// Optional — older callers leave it empty.
    /// </summary>
    [DataMember(Order = 7)]
    public string RouteDestinationId { get; set; } = string.Empty;
}

/// <summary>
/// Response mirrors StorageResponse plus DestinationGsUri so dev/test callers
/// can verify the resolved prefix.
/// </summary>
[DataContract]
public class SyncPbxRecordingResponse : GrpcResponse
{
    [DataMember(Order = 1)]
    public override GrpcError Error { get; set; }

    [DataMember(Order = 2)]
    public string Message { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public bool Success { get; set; }

    [DataMember(Order = 4)]
    public string DestinationGsUri { get; set; } = string.Empty;
}
