/*
 * Reports storage health as an overall success flag, Redis and file storage checks, and the active
 * audio streams with their call ids. It also carries this replica's identity and position among
 * all replicas, the count of pending call-end signals, and the last error text.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using CYVITIX.Service.Base.Models;
using CYVITIX.Service.Base.Models.Responses;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class StorageHealthResponse : GrpcResponse
{
    [DataMember(Order = 1)]
    public bool Success { get; set; }

    [DataMember(Order = 2)]
    public bool IsRedisHealthy { get; set; }

    [DataMember(Order = 3)]
    public bool IsFileStorageHealthy { get; set; }

    [DataMember(Order = 4)]
    public int ActiveStreamCount { get; set; }

    /// <summary>
    /// Initialized empty so a replica with no active calls returns an empty list; ActiveStreamCount
    /// is its own field and is not computed from this list.
    /// </summary>
    [DataMember(Order = 5)]
    public List<string> ActiveCallIds { get; set; } = new();

    [DataMember(Order = 6)]
    public string ReplicaId { get; set; } = string.Empty;

    [DataMember(Order = 7)]
    public string AudioConsumerName { get; set; } = string.Empty;

    [DataMember(Order = 8)]
    public int CurrentReplicaIndex { get; set; }

    [DataMember(Order = 9)]
    public int TotalReplicas { get; set; }

    [DataMember(Order = 10)]
    public int PendingCallEndSignalsCount { get; set; }

    [DataMember(Order = 11)]
    public string? LastError { get; set; }

    [DataMember(Order = 12)]
    public override GrpcError Error { get; set; }
}
