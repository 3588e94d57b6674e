/*
 * Binds a multipart recording upload: the remote id, customer phone, optional contact name, the
 * audio file part, the duration and an optional start time.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Storage.Contract.Models;

public class UploadRecordingFormRequest
{
    [Required]
    public string RemoteId { get; set; } = string.Empty;

    [Required]
    public string CustomerPhone { get; set; } = string.Empty;

    public string? ContactName { get; set; }

    [Required]
    public IFormFile? AudioFile { get; set; }

    [Required]
    public int DurationSeconds { get; set; }

    public DateTime? StartedAtUtc { get; set; }
}
