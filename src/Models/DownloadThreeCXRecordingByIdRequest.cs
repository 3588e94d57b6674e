using System.Runtime.Serialization;

namespace CYVITIX.Storage.Contract.Models;

/// <summary>
/// Downloads a 3CX call recording by absolute recorder Id (no REST OData / NetworkSettings creds).
/// </summary>
[DataContract]
public class DownloadThreeCXRecordingByIdRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    /// <summary>Internal correlation id (Redis pending call / GCS folder).</summary>
    [DataMember(Order = 2)]
    public int RecordingId { get; set; }

    /// <summary>Calls API CallRecord external Id (extension).</summary>
    [DataMember(Order = 3)]
    public string CallRecordId { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string? UserId { get; set; }

    /// <summary>PBX call direction: InBound or OutBound.</summary>
    [DataMember(Order = 5)]
    public string CallDirection { get; set; } = string.Empty;
}
