/*
 * Holds one call's audio for ingest as raw bytes with their content type. It also carries the from
 * and to parties, the direction, a flow flag, an optional duration and start time, and the tenant.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CYVITIX.Storage.Contract.Models;

/// <summary>
/// Transport-neutral ingest model.
/// </summary>
[DataContract]
public class IngestCallAudioRequest
{
    [DataMember(Order = 1)]
    public string From { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string To { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string CallDirection { get; set; } = string.Empty;

    [DataMember(Order = 4)]
    public bool IsNewCallFlow { get; set; }

    /// <summary>
    /// Defaults to an empty array rather than null, so Length can be read without a null check.
    /// </summary>
    [DataMember(Order = 5)]
    public byte[] Audio { get; set; } = Array.Empty<byte>();

    [DataMember(Order = 6)]
    public string ContentType { get; set; } = string.Empty;

    [DataMember(Order = 7)]
    public int? DurationSeconds { get; set; }

    [DataMember(Order = 8)]
    public DateTime? StartedAtUtc { get; set; }

    [DataMember(Order = 9)]
    public string? TenantCode { get; set; }
}
