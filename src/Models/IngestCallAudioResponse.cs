/*
 * Reports an ingest result as a call id, call medium, flow flag and status, or as a GrpcError
 * passed to the second constructor.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class IngestCallAudioResponse : GrpcResponse
{
    public IngestCallAudioResponse()
    {
    }

    public IngestCallAudioResponse(GrpcError error)
    {
        Error = error;
    }

    /// <summary>
    /// JsonIgnore keeps Error out of JSON output, but the DataMember slot still serializes it in
    /// the contract.
    /// </summary>
    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError Error { get; set; }

    [DataMember(Order = 2)]
    public string CallId { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string CallMedium { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public bool IsNewCallFlow { get; set; }

    [DataMember(Order = 5)]
    public string Status { get; set; } = string.Empty;
}
