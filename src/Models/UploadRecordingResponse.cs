/*
 * Returns the call id and status of an upload, or an error passed to the second constructor.
 * JsonIgnore hides Error from JSON, but it stays in the DataMember contract.
 */
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class UploadRecordingResponse : GrpcResponse
{
    public UploadRecordingResponse()
    {
    }

    public UploadRecordingResponse(GrpcError error)
    {
        Error = error;
    }

    [JsonIgnore]
    [DataMember(Order = 1)]
    public override GrpcError Error { get; set; }

    [DataMember(Order = 2)]
    public string CallId { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string Status { get; set; } = string.Empty;
}
