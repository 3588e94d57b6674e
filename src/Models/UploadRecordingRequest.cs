/*
 * Carries an uploaded recording as bytes with their content type and duration, plus an optional
 * start time, the remote id, the customer phone and the contact name.
 */
using System;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class UploadRecordingRequest
{
    [DataMember(Order = 1)]
    public string RemoteId { get; set; } = string.Empty;

    [DataMember(Order = 2)]
    public string CustomerPhone { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public string? ContactName { get; set; }

    [DataMember(Order = 4)]
    public DateTime? StartedAtUtc { get; set; }

    /// <summary>
    /// Defaults to an empty array, so an unset upload has length 0 instead of null.
    /// </summary>
    [DataMember(Order = 5)]
    public byte[] AudioFile { get; set; } = Array.Empty<byte>();

    [DataMember(Order = 6)]
    public string ContentType { get; set; } = string.Empty;

    [DataMember(Order = 7)]
    public int DurationSeconds { get; set; }
}
