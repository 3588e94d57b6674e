// Stand-in for the storage service program: serves IStorageService over code-first gRPC on plain
// HTTP/2 at the address of --urls, from the folder of the setting Storage:Root.
using Microsoft.AspNetCore.Server.Kestrel.Core;
using ProtoBuf.Grpc.Server;
using StorageService;

var builder = WebApplication.CreateBuilder(args);
builder.WebHost.ConfigureKestrel(kestrel => kestrel.ConfigureEndpointDefaults(endpoint => endpoint.Protocols = HttpProtocols.Http2));
// The controller takes uploads of any size, so gRPC's 4 MB receive limit is lifted.
builder.Services.AddCodeFirstGrpc(options => options.MaxReceiveMessageSize = null);
builder.Services.AddSingleton<FolderStorageService>();

var app = builder.Build();
app.MapGrpcService<FolderStorageService>();
app.Run();
