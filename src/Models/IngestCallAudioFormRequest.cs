using System;
using System.ComponentModel.DataAnnotations;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Storage.Contract.Models;

/// <summary>
/// Multipart ingest: audio as a real file part (no inflated base64/form-urlencoded body).
/// </summary>
public class IngestCallAudioFormRequest
{
    [Required]
    public string From { get; set; } = string.Empty;

    [Required]
    public string To { get; set; } = string.Empty;

    [Required]
    public string CallDirection { get; set; } = string.Empty;

    /// <summary>
    /// Nullable so model binding can leave it unset; [Required] then reports the missing file part.
    /// </summary>
    [Required]
    public IFormFile? Audio { get; set; }

    /// <summary>
    /// Optional here, unlike UploadRecordingFormRequest where a duration is required.
    /// </summary>
    public int? DurationSeconds { get; set; }

    public DateTime? StartedAtUtc { get; set; }

    public string? TenantCode { get; set; }

    public bool IsNewCallFlow { get; set; }
}
