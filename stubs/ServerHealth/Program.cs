// Stands in for the server's maintenance health endpoint that SetupNetworkUpdateGuard reads on a
// client before a client update: GET /health over HTTPS answers JSON {"runtimeVersion", "updateReady"}
// with the version this server runs and whether it is ready for its clients to update. The caller
// pins the thumbprint of the certificate given here. Usage:
// ServerHealth <certificate.pem> <key.pem> <port> <runtimeVersion> [updateReady, default true];
// listens on 127.0.0.1 only.
using System.Net;
using System.Security.Cryptography.X509Certificates;

var certificate = X509Certificate2.CreateFromPemFile(args[0], args[1]);
var runtimeVersion = args[3];
var updateReady = args.Length <= 4 || bool.Parse(args[4]);
var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, int.Parse(args[2]),
    listen => listen.UseHttps(certificate)));
var app = builder.Build();
app.MapGet("/health", () => Results.Json(new { runtimeVersion, updateReady }));
app.Run();
