/*
 * Unit tests that pin the rules and exact messages of the two upload validators.
 * AudioUploadMediaConstraints checks the content type, emptiness and an optional size cap.
 * ScribeNoteMediaConstraints also requires a positive duration and reports media errors first. The
 * texts are asserted word for word because the HTTP tests compare the same messages.
 */
using Microsoft.AspNetCore.Http;
using CYVITIX.Storage.Contract.Validation;

namespace CYVITIX.Storage.Contract.Tests;

public class ValidationTests
{
    private const string EmptyMessage = "Audio file is empty.";
    private const string DurationMessage = "DurationSeconds must be greater than 0.";

    /// <summary>
    /// An in-memory form file with the given number of zero bytes. Headers is set before
    /// ContentType in the initializer because FormFile stores the content type in its headers.
    /// </summary>
    private static IFormFile File(string contentType, int length = 3) =>
        new FormFile(new MemoryStream(new byte[length]), 0, length, "AudioFile", "a")
        {
            Headers = new HeaderDictionary(),
            ContentType = contentType
        };

    [Fact]
    public void SizeCapIsCheckedOnlyWhenGivenAndFloorsTheLimitInItsMessage()
    {
        // 12,582,912 bytes is 12.0 MB against a cap of 10,485,760 (10 MB). A cap of 1,572,864 is
        // 1.5 MB, which the message floors to 1 MB. A length equal to the cap passes, and with no
        // cap the size is never checked, even at long.MaxValue. An empty file gives the empty
        // message whatever the cap.
        Assert.Equal("The audio file may not be larger than 10 MB (received ~12.0 MB).",
            AudioUploadMediaConstraints.GetPayloadErrorMessage("audio/wav", 12_582_912, 10_485_760));
        Assert.StartsWith("The audio file may not be larger than 1 MB ",
            AudioUploadMediaConstraints.GetPayloadErrorMessage("audio/wav", 2_000_000, 1_572_864));
        Assert.Null(AudioUploadMediaConstraints.GetPayloadErrorMessage("audio/wav", 10_485_760, 10_485_760));
        Assert.Null(AudioUploadMediaConstraints.GetPayloadErrorMessage("audio/wav", long.MaxValue));
        Assert.Equal(EmptyMessage, AudioUploadMediaConstraints.GetPayloadErrorMessage("audio/wav", 0, 10));
    }

    [Fact]
    public void ContentTypesDropParametersAndIgnoreCase()
    {
        // Normalizing trims, drops parameters after ';' and lowers case. null becomes empty and
        // has no extension.
        Assert.Equal("audio/wav", AudioUploadMediaConstraints.NormalizeContentType(" Audio/WAV; codecs=1"));
        Assert.Equal(string.Empty, AudioUploadMediaConstraints.NormalizeContentType(null));
        Assert.True(AudioUploadMediaConstraints.TryGetExtensionForContentType("AUDIO/X-M4A", out var extension));
        Assert.Equal(".m4a", extension);
        Assert.False(AudioUploadMediaConstraints.TryGetExtensionForContentType(null, out _));
        Assert.Null(AudioUploadMediaConstraints.GetFilePartErrorMessage(File("Audio/Opus; rate=48000")));
        Assert.Null(AudioUploadMediaConstraints.GetPayloadErrorMessage("Audio/MPEG; x=1", 3));

        // The unsupported message lists the allowed types, starting with audio/mp4 and ending with
        // audio/webm.
        var unsupported = AudioUploadMediaConstraints.GetPayloadErrorMessage("video/mp4", 3);
        Assert.StartsWith("Unsupported audio content type. Use one of: audio/mp4, ", unsupported);
        Assert.EndsWith("audio/webm.", unsupported);
    }

    [Fact]
    public void AnAbsentFileFailsOnlyWhenRequired()
    {
        // An empty, optional scribe file passes even with text/plain and zero duration, so neither
        // its type nor its duration is checked. A required empty file, or a missing scribe file,
        // gives the empty message.
        Assert.Null(AudioUploadMediaConstraints.GetFilePartErrorMessage(null, isRequired: false));
        Assert.Null(ScribeNoteMediaConstraints.GetFilePartErrorMessage(File("text/plain", 0), 0, false));
        Assert.Equal(EmptyMessage, AudioUploadMediaConstraints.GetFilePartErrorMessage(File("audio/wav", 0)));
        Assert.Equal(EmptyMessage, ScribeNoteMediaConstraints.GetFilePartErrorMessage(null, 5));
    }

    [Fact]
    public void ScribeReportsTheMediaErrorBeforeTheDuration()
    {
        // With both a bad type and a zero duration, the type error wins. In the payload form the
        // empty check likewise comes before the duration check.
        Assert.StartsWith("Unsupported", ScribeNoteMediaConstraints.GetFilePartErrorMessage(File("text/plain"), 0));
        Assert.Equal(DurationMessage, ScribeNoteMediaConstraints.GetFilePartErrorMessage(File("audio/ogg"), 0));
        Assert.Null(ScribeNoteMediaConstraints.GetFilePartErrorMessage(File("audio/ogg"), 1));

        Assert.Equal(EmptyMessage, ScribeNoteMediaConstraints.GetPayloadErrorMessage("audio/ogg", 0, 0));
        Assert.Equal(DurationMessage, ScribeNoteMediaConstraints.GetPayloadErrorMessage("audio/ogg", 3, 0));
    }
}
