/*
 * Carries the inputs for fetching a 3CX call recording by call record id. It also holds the agent
 * number, customer number and agent extension, an optional user, and the call direction.
 */
using System.Runtime.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class DownloadThreeCXRecordingRequest
{
    /// <summary>
    /// The Order values number the members in the serialized contract, so changing them breaks
    /// compatibility with peers built against the current numbering.
    /// </summary>
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string CallRecordId { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string AgentNumber { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public string CustomerNumber { get; set; } = string.Empty;

    [DataMember(Order = 5)]
    public string AgentExtention { get; set; } = string.Empty;

    [DataMember(Order = 6)]
    public string? UserId { get; set; }

    /// <summary>
    /// PBX call direction: InBound or OutBound.
    /// </summary>
    [DataMember(Order = 7)]
    public string CallDirection { get; set; } = string.Empty;
}
