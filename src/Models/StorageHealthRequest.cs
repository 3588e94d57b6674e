/*
 * Carries no fields; a health query needs no input.
 */
using System.Runtime.Serialization;

namespace CYVITIX.Storage.Contract.Models;

[DataContract]
public class StorageHealthRequest
{
}
