/*
 * Defines the paged query for 3CX call history, the trimmed row it returns, and the response
 * envelopes for listing records and downloading a recording. A caller sends
 * GetThreeCXCallRecordsRequest and gets GetThreeCXCallRecordsResponse, whose Records hold
 * ThreeCXCallRecordItem rows; the response repeats the paging fields next to TotalCount. Both
 * responses override Error from GrpcResponse so that it carries its own DataMember order here.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class GetThreeCXCallRecordsRequest
{
    [DataMember(Order = 1)]
    public string TenantCode { get; set; } = string.Empty;

    /// <summary>
    /// Both date bounds are nullable, so either end of the range can be left open.
    /// </summary>
    [DataMember(Order = 2)]
    public DateTime? DateFrom { get; set; }

    [DataMember(Order = 3)]
    public DateTime? DateTo { get; set; }

    [DataMember(Order = 4)]
    public string? AgentNumber { get; set; }

    /// <summary>
    /// With no values set, paging asks for page 1 of 20 rows; a TotalCount of 45 at size 20 then
    /// spans three pages.
    /// </summary>
    [DataMember(Order = 5)]
    public int PageNumber { get; set; } = 1;

    [DataMember(Order = 6)]
    public int PageSize { get; set; } = 20;

    [DataMember(Order = 7)]
    public bool OnlyMissing { get; set; }
}

/// <summary>
/// Trimmed recorder-style CallHistoryView row. Heavy fields are dropped
/// (CallLog, ExtensionBillingDetails, etc.).
/// </summary>
[DataContract]
public class ThreeCXCallRecordItem
{
    [DataMember(Order = 1)]
    public int Id { get; set; }

    /// <summary>
    /// The start time travels as a string rather than a DateTime, so its format is whatever the
    /// producer writes.
    /// </summary>
    [DataMember(Order = 2)]
    public string? StartTime { get; set; }

    [DataMember(Order = 3)]
    public bool IsArchived { get; set; }

    [DataMember(Order = 4)]
    public string? FromDisplayName { get; set; }

    [DataMember(Order = 5)]
    public string? FromDn { get; set; }

    [DataMember(Order = 6)]
    public string? FromCallerNumber { get; set; }

    [DataMember(Order = 7)]
    public string? FromDidNumber { get; set; }

    [DataMember(Order = 8)]
    public string? ToDisplayName { get; set; }

    [DataMember(Order = 9)]
    public string? ToDn { get; set; }

    [DataMember(Order = 10)]
    public string? ToDidNumber { get; set; }

    [DataMember(Order = 11)]
    public int ToDnType { get; set; }
}

[DataContract]
public class GetThreeCXCallRecordsResponse : GrpcResponse
{
    [DataMember(Order = 1)]
    public override GrpcError Error { get; set; }

    [DataMember(Order = 2)]
    public bool Success { get; set; }

    [DataMember(Order = 3)]
    public string Message { get; set; } = string.Empty;

    /// <summary>
    /// Initialized empty so that a response with no matching rows carries an empty list rather than
    /// null.
    /// </summary>
    [DataMember(Order = 4)]
    public List<ThreeCXCallRecordItem> Records { get; set; } = new();

    [DataMember(Order = 5)]
    public int TotalCount { get; set; }

    [DataMember(Order = 6)]
    public int PageNumber { get; set; }

    [DataMember(Order = 7)]
    public int PageSize { get; set; }
}

[DataContract]
public class DownloadThreeCXRecordingResponse : GrpcResponse
{
    [DataMember(Order = 1)]
    public override GrpcError Error { get; set; }

    [DataMember(Order = 2)]
    public string Message { get; set; } = string.Empty;

    [DataMember(Order = 3)]
    public bool Success { get; set; }
}
