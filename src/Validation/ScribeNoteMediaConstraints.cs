/*
 * Applies the shared audio checks and then requires a positive duration, reusing the shared table
 * for allowed types, normalization and extensions. Each validator returns the first error it
 * finds, content checks before duration, or null when all checks pass.
 */
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Storage.Contract.Validation;

/// <summary>
/// Audio MIME/size rules shared by Scribe notes uploads.
/// </summary>
public static class ScribeNoteMediaConstraints
{
    public static IReadOnlyCollection<string> AllowedContentTypes => AudioUploadMediaConstraints.AllowedContentTypes;

    public static string? GetFilePartErrorMessage(IFormFile? file, int durationSeconds, bool isRequired = true)
    {
        // An optional file that is missing returns here before the duration check, so
        // durationSeconds 0 with no file still passes.
        if (file is null || file.Length <= 0)
        {
            return isRequired ? "Audio file is empty." : null;
        }

        return AudioUploadMediaConstraints.GetFilePartErrorMessage(file, isRequired) ??
               GetDurationErrorMessage(durationSeconds);
    }

    public static string? GetPayloadErrorMessage(
        string? contentType,
        long byteLength,
        int durationSeconds,
        long? maxBytes = null)
    {
        // The ?? chain reaches the duration check only when the shared check returned null, so an
        // empty payload reports emptiness rather than a bad duration.
        return AudioUploadMediaConstraints.GetPayloadErrorMessage(contentType, byteLength, maxBytes) ??
               GetDurationErrorMessage(durationSeconds);
    }

    public static bool TryGetExtensionForContentType(string? contentType, out string extension)
        => AudioUploadMediaConstraints.TryGetExtensionForContentType(contentType, out extension);

    public static string NormalizeContentType(string? contentType)
        => AudioUploadMediaConstraints.NormalizeContentType(contentType);

    private static string? GetDurationErrorMessage(int durationSeconds)
    {
        return durationSeconds > 0 ? null : "DurationSeconds must be greater than 0.";
    }
}
