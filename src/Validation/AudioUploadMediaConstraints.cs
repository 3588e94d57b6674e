/*
 * Validates uploaded audio by content type and size, and maps allowed MIME types to file
 * extensions. Both validators first normalize the content type, dropping any parameters and upper
 * case, then look it up in one case-insensitive table. That table also supplies the allowed-types
 * list and the error text. The file-part check handles bound form files, and the payload check
 * handles raw byte counts with an optional size cap; a null result from either means the upload
 * passes.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Http;

namespace CYVITIX.Storage.Contract.Validation;

/// <summary>
/// Audio MIME/size rules shared by call ingest and Scribe notes uploads.
/// </summary>
public static class AudioUploadMediaConstraints
{
    /// <summary>
    /// Several MIME aliases map to one extension; for example, audio/x-wav and audio/wave both give
    /// .wav.
    /// </summary>
    private static readonly Dictionary<string, string> ExtensionsByContentType =
        new(StringComparer.OrdinalIgnoreCase)
        {
            ["audio/mp4"] = ".m4a",
            ["audio/m4a"] = ".m4a",
            ["audio/x-m4a"] = ".m4a",
            ["audio/mpeg"] = ".mp3",
            ["audio/mp3"] = ".mp3",
            ["audio/wav"] = ".wav",
            ["audio/x-wav"] = ".wav",
            ["audio/wave"] = ".wav",
            ["audio/ogg"] = ".ogg",
            ["audio/opus"] = ".ogg",
            ["audio/flac"] = ".flac",
            ["audio/x-flac"] = ".flac",
            ["audio/webm"] = ".webm"
        };

    public static IReadOnlyCollection<string> AllowedContentTypes => ExtensionsByContentType.Keys;

    public static string? GetFilePartErrorMessage(IFormFile? file, bool isRequired = true)
    {
        if (file is null || file.Length <= 0)
        {
            // When the file is optional, a missing or zero-length part passes with null.
            return isRequired ? "Audio file is empty." : null;
        }

        var normalized = NormalizeContentType(file.ContentType);
        if (!TryGetExtensionForContentType(normalized, out _))
        {
            return UnsupportedContentTypeMessage();
        }

        return null;
    }

    public static string? GetPayloadErrorMessage(string? contentType, long byteLength, long? maxBytes = null)
    {
        if (byteLength <= 0)
        {
            return "Audio file is empty.";
        }

        if (maxBytes.HasValue && byteLength > maxBytes.Value)
        {
            // The cap is shown in whole MB by integer division and the received size to one
            // decimal: maxBytes 10485760 with byteLength 12582912 gives "10 MB" and "~12.0 MB".
            return $"The audio file may not be larger than {maxBytes.Value / (1024 * 1024)} MB (received ~{byteLength / (1024.0 * 1024):F1} MB).";
        }

        var normalized = NormalizeContentType(contentType);
        return TryGetExtensionForContentType(normalized, out _) ? null : UnsupportedContentTypeMessage();
    }

    public static bool TryGetExtensionForContentType(string? contentType, out string extension)
    {
        extension = string.Empty;
        if (string.IsNullOrEmpty(contentType))
        {
            return false;
        }

        return ExtensionsByContentType.TryGetValue(contentType, out extension);
    }

    public static string NormalizeContentType(string? contentType)
    {
        // Keeps only the text before the first semicolon, so "Audio/WAV; codecs=1" becomes
        // "audio/wav".
        return (contentType ?? string.Empty)
            .Split(';')[0]
            .Trim()
            .ToLowerInvariant();
    }

    private static string UnsupportedContentTypeMessage()
    {
        return "Unsupported audio content type. Use one of: " +
               string.Join(", ", AllowedContentTypes) + ".";
    }
}
