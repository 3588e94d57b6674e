/*
 * A generic storage reply holding only a GrpcError and a message string, with Error first in
 * serialization order.
 */
using System.Runtime.Serialization;
using CYVITIX.Service.Base.Models.Responses;
using CYVITIX.Service.Base.Models;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class StorageResponse : GrpcResponse
{
    [DataMember(Order = 1)]
    public override GrpcError Error { get; set; }

    [DataMember(Order = 2)]
    public string Message { get; set; } = string.Empty;
}
