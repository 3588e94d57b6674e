extern alias StorageStandIn;

using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Hosting.Server;
using Microsoft.AspNetCore.Hosting.Server.Features;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using CYVITIX.Service.Base.Services.Discovery;
using CYVITIX.Storage.Contract.Models;
using CYVITIX.Storage.Contract.Services;
using StorageStandIn::StorageService;

namespace CYVITIX.Storage.Contract.Tests;

/// <summary>
/// The storage stand-in on a loopback port over a temporary Storage:Root, and the example host
/// that reaches it through configuration.
/// </summary>
public sealed class HostFixture : IDisposable
{
    /// <summary>
    /// A fresh folder for this fixture; Dispose deletes it together with everything the tests
    /// wrote.
    /// </summary>
    public string Root { get; } = Directory.CreateTempSubdirectory().FullName;
    private readonly WebApplicationFactory<FolderStorageService> _storage = new();
    public WebApplicationFactory<Program> Host { get; }

    public HostFixture()
    {
        var storage = _storage.WithWebHostBuilder(builder => builder.UseSetting("Storage:Root", Root));
        storage.UseKestrel(0);
        storage.StartServer();
        // The first bound address becomes the Services:CYVITIX.Storage setting of the example
        // host, which its discovery reads. The host itself starts lazily, on its first client or
        // service lookup.
        var address = storage.Services.GetRequiredService<IServer>().Features.Get<IServerAddressesFeature>()!.Addresses.First();
        Host = new WebApplicationFactory<Program>().WithWebHostBuilder(builder => builder.UseSetting("Services:CYVITIX.Storage", address));

        Directory.CreateDirectory(Path.Combine(Root, "3cx", "acme"));
        Directory.CreateDirectory(Path.Combine(Root, "bucket"));
        File.WriteAllText(Path.Combine(Root, "3cx", "acme", "calls.json"), """
            [{"id":101,"startTime":"2026-01-05T10:00:00Z","fromDn":"200"},
             {"id":102,"startTime":"2026-01-06T10:00:00Z","toDn":"200"},
             {"id":103,"startTime":"2026-01-07T10:00:00Z","toDn":"201"},
             {"id":104,"startTime":"2026-02-07T10:00:00Z","fromDn":"200"}]
            """);
        File.WriteAllText(Path.Combine(Root, "3cx", "acme", "101.wav"), "pbx");
        File.WriteAllText(Path.Combine(Root, "bucket", "rec.mp3"), "source");
    }

    public void Dispose()
    {
        // Both hosts are stopped before the root they write to is deleted.
        Host.Dispose();
        _storage.Dispose();
        Directory.Delete(Root, true);
    }
}

public class JobTests(HostFixture fixture) : IClassFixture<HostFixture>
{
    /// <summary>
    /// A signed-in client sends both headers the header handler requires, as user u1 of tenant
    /// acme. Header names match without regard to case, so X-User-Id meets x-user-id.
    /// </summary>
    private HttpClient Client(WebApplicationFactory<Program>? host = null, bool signedIn = true)
    {
        var client = (host ?? fixture.Host).CreateClient();
        if (signedIn)
        {
            client.DefaultRequestHeaders.Add("X-User-Id", "u1");
            client.DefaultRequestHeaders.Add("X-Tenant-Code", "acme");
        }

        return client;
    }

    /// <summary>
    /// Every form carries the same three bytes, 1, 2 and 3, as its file part under the given field
    /// name and content type, plus plain text fields.
    /// </summary>
    private static MultipartFormDataContent Form(string fileField, string contentType, params (string Name, string Value)[] fields)
    {
        var form = new MultipartFormDataContent();
        var audio = new ByteArrayContent([1, 2, 3]);
        audio.Headers.ContentType = MediaTypeHeaderValue.Parse(contentType);
        form.Add(audio, fileField, "audio");
        foreach (var (name, value) in fields)
        {
            form.Add(new StringContent(value), name);
        }

        return form;
    }

    /// <summary>
    /// RemoteId is sent padded as " r1 ". The first test expects the file r1.wav, so the padding
    /// must not reach the stored name.
    /// </summary>
    private static MultipartFormDataContent ScribeNote(string contentType, int durationSeconds) =>
        Form("AudioFile", contentType, ("RemoteId", " r1 "), ("CustomerPhone", "555"), ("DurationSeconds", $"{durationSeconds}"));

    /// <summary>
    /// Asserts 200 and unwraps the data property of the ObjectResponse body, which is serialized in
    /// camelCase.
    /// </summary>
    private static async Task<JsonElement> Data(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data");
    }

    /// <summary>
    /// Reads the message property of an error body.
    /// </summary>
    private static async Task<string?> Message(HttpResponseMessage response) =>
        (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("message").GetString();

    [Fact]
    public async Task ScribeNoteStoresTheAudioUnderTheCallersTenant()
    {
        var data = await Data(await Client().PostAsync("api/storage/scribe-note", ScribeNote("Audio/WAV; codecs=1", 30)));

        Assert.NotEmpty(data.GetProperty("callId").GetString()!);
        Assert.Equal([1, 2, 3], File.ReadAllBytes(Path.Combine(fixture.Root, "acme", "r1.wav")));
    }

    [Fact]
    public async Task ScribeNoteRejectsWhatTheRulesRejectAndAnonymousCallers()
    {
        // text/plain fails the media check, and duration 0 fails the duration check. A client
        // without headers is left anonymous and gets 401.
        var unsupported = await Client().PostAsync("api/storage/scribe-note", ScribeNote("text/plain", 30));
        Assert.Equal(HttpStatusCode.BadRequest, unsupported.StatusCode);
        Assert.StartsWith("Unsupported audio content type.", await Message(unsupported));

        var noDuration = await Client().PostAsync("api/storage/scribe-note", ScribeNote("audio/wav", 0));
        Assert.Equal(HttpStatusCode.BadRequest, noDuration.StatusCode);
        Assert.Equal("DurationSeconds must be greater than 0.", await Message(noDuration));

        var anonymous = await Client(signedIn: false).PostAsync("api/storage/scribe-note", ScribeNote("audio/wav", 30));
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);
    }

    [Fact]
    public async Task CallAudioIsStoredUnderTheRequestsTenant()
    {
        var form = Form("Audio", "audio/mpeg", ("From", "1"), ("To", "2"), ("CallDirection", "InBound"), ("TenantCode", "other"), ("IsNewCallFlow", "true"));
        var data = await Data(await Client().PostAsync("api/storage/calls/audio", form));

        Assert.True(data.GetProperty("isNewCallFlow").GetBoolean());
        Assert.True(File.Exists(Path.Combine(fixture.Root, "other", data.GetProperty("callId").GetString() + ".mp3")));
    }

    [Fact]
    public async Task SyncPbxRecordingCopiesTheSourceAndNeedsABody()
    {
        var request = new SyncPbxRecordingRequest { TenantCode = "acme", CallRecordId = "900", SourceGsUri = "gs://bucket/rec.mp3" };
        var data = await Data(await Client().PostAsJsonAsync("api/storage/sync-pbx-recording", request));

        Assert.Equal("gs://acme/900.mp3", data.GetProperty("destinationGsUri").GetString());
        Assert.Equal("source", File.ReadAllText(Path.Combine(fixture.Root, "acme", "900.mp3")));

        // An empty JSON body is expected to be refused with 400 before any service call.
        var noBody = await Client().PostAsync("api/storage/sync-pbx-recording", new StringContent("", null, "application/json"));
        Assert.Equal(HttpStatusCode.BadRequest, noBody.StatusCode);
        Assert.Equal("Request body is required.", await Message(noBody));
    }

    [Fact]
    public async Task CallRecordsAreFilteredAndPagedForTheCallersTenantOnly()
    {
        // Of 101 to 104, the January range drops 104 (Feb 7) and agent 200 drops 103 (toDn 201),
        // which leaves 101 and 102, so TotalCount is 2. Page 2 of size 1 skips (2 - 1) * 1 = 1
        // record and takes 102.
        var request = new GetThreeCXCallRecordsRequest
        {
            TenantCode = "acme", DateFrom = new DateTime(2026, 1, 1), DateTo = new DateTime(2026, 1, 31), AgentNumber = "200", PageNumber = 2, PageSize = 1
        };
        var response = await Client().PostAsJsonAsync("api/storage/3cx/call-records", request);
        var page = await response.Content.ReadFromJsonAsync<GetThreeCXCallRecordsResponse>();

        Assert.Equal(2, page!.TotalCount);
        Assert.Equal(102, Assert.Single(page.Records).Id);

        // Without a body the call is still expected to succeed with page 1 and size 20, and with
        // all four acme records, since no date or agent narrows them and the tenant comes from the
        // header.
        var noBody = await Client().PostAsync("api/storage/3cx/call-records", new StringContent("", null, "application/json"));
        var firstPage = await noBody.Content.ReadFromJsonAsync<GetThreeCXCallRecordsResponse>();
        Assert.Equal((1, 20, 4), (firstPage!.PageNumber, firstPage.PageSize, firstPage.TotalCount));

        var anonymous = await Client(signedIn: false).PostAsJsonAsync("api/storage/3cx/call-records", request);
        Assert.Equal(HttpStatusCode.Unauthorized, anonymous.StatusCode);

        // Naming a tenant other than the caller's is expected to be refused with 403 here, unlike
        // the call-audio upload above.
        var otherTenant = await Client().PostAsJsonAsync("api/storage/3cx/call-records", new GetThreeCXCallRecordsRequest { TenantCode = "other" });
        Assert.Equal(HttpStatusCode.Forbidden, otherTenant.StatusCode);
    }

    [Fact]
    public async Task HealthComesFromTheService()
    {
        var data = await Data(await Client(signedIn: false).GetAsync("api/storage/health"));

        Assert.True(data.GetProperty("isFileStorageHealthy").GetBoolean());
    }

    [Fact]
    public async Task EveryRouteAnswers503WithoutAStorageAddress()
    {
        // An empty address makes discovery find no service, so every route is expected to answer
        // 503 with the same message. The override is a separate host that is disposed at the end,
        // so the fixture's host keeps its address.
        using var host = fixture.Host.WithWebHostBuilder(builder => builder.UseSetting("Services:CYVITIX.Storage", ""));
        var client = Client(host);
        HttpResponseMessage[] responses =
        [
            await client.PostAsync("api/storage/scribe-note", ScribeNote("audio/wav", 30)),
            await client.PostAsync("api/storage/calls/audio", Form("Audio", "audio/wav", ("From", "1"), ("To", "2"), ("CallDirection", "InBound"))),
            await client.PostAsJsonAsync("api/storage/sync-pbx-recording", new SyncPbxRecordingRequest()),
            await client.PostAsJsonAsync("api/storage/3cx/call-records", new GetThreeCXCallRecordsRequest()),
            await client.GetAsync("api/storage/health")
        ];

        foreach (var response in responses)
        {
            Assert.Equal(HttpStatusCode.ServiceUnavailable, response.StatusCode);
            Assert.Equal("IStorageService is not available.", await Message(response));
        }
    }

    [Fact]
    public async Task ContractCallersStoreThePbxRecording()
    {
        // Skips HTTP: resolves the host's discovery singleton and calls the gRPC contract
        // directly.
        var discovery = fixture.Host.Services.GetRequiredService<IDiscoverableService<IStorageService>>();
        var storage = (await discovery.GetServiceAsync())!;

        var response = await storage.DownloadThreeCXRecordingAsync(new DownloadThreeCXRecordingRequest { TenantCode = "acme", CallRecordId = "101" });

        Assert.True(response.Success, response.Message);
        Assert.Equal("pbx", File.ReadAllText(Path.Combine(fixture.Root, "acme", "101.wav")));
    }
}
