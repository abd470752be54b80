// Stands in for the server's device-trust (Klienskapu) endpoints that KlienskapuDeviceClient calls:
//   POST klienskapu/devices/register  keeps the device's public key and answers its device id (the same
//                                     id again for a key already registered in that environment);
//   POST klienskapu/devices/verify    checks the proof in the body;
//   any other request                 stands in for a device-protected endpoint: checks the proof in the
//                                     X-Klienskapu-* headers, 200 when it holds, 401 when not.
// A proof holds when the device is registered with that public key, the payload is the library's
// KlienskapuDeviceProof v2 payload rebuilt from the request (method, path and query), the timestamp
// is within five minutes, the nonce is new, and the RSA signature over the payload verifies with the
// registered key. Every device registered here is approved. State lives in memory.
// Usage: DeviceTrust <port>; listens on 127.0.0.1 only, plain HTTP.
using System.Collections.Concurrent;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Minovel.OS.Contracts.Klienskapu;
using Minovel.OS.Contracts.Serialization;

var devices = new ConcurrentDictionary<Guid, (string EnvironmentId, string PublicKey)>();
var nonces = new ConcurrentDictionary<string, bool>();
var builder = WebApplication.CreateBuilder();
builder.WebHost.ConfigureKestrel(kestrel => kestrel.Listen(IPAddress.Loopback, int.Parse(args[0])));
var app = builder.Build();

app.MapPost("/klienskapu/devices/register", async (HttpRequest http) =>
{
    var request = await http.ReadFromJsonAsync<KlienskapuRegisterDeviceRequest>(ContractsJson.DefaultOptions);
    var environment = EnvironmentOf(request!.EnvironmentId);
    using (var rsa = RSA.Create()) rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(request.ClientPublicKey), out _);
    var known = devices.FirstOrDefault(d => d.Value == (environment, request.ClientPublicKey)).Key;
    var id = known == Guid.Empty ? Guid.NewGuid() : known;
    devices[id] = (environment, request.ClientPublicKey);
    return Results.Json(new KlienskapuRegisterDeviceResponse
    {
        DeviceId = id, Status = KlienskapuDeviceStatus.Approved, ResolvedChannel = request.Channel ?? KlienskapuAccessChannel.Local,
        Created = known == Guid.Empty, Allowed = true
    }, ContractsJson.DefaultOptions);
});

app.MapPost("/klienskapu/devices/verify", async (HttpRequest http) =>
{
    var request = await http.ReadFromJsonAsync<KlienskapuVerifyDeviceRequest>(ContractsJson.DefaultOptions);
    return Answer(request!.DeviceId, request.EnvironmentId, request.ClientPublicKey, request.Channel, request.ProofVersion,
        request.ProofTimestampUnixSeconds, request.ProofNonce, request.ProofPayload, request.ProofSignature, "POST", http.Path + http.QueryString);
});

app.MapFallback((HttpRequest http) =>
{
    string? Header(string name) => http.Headers[name].FirstOrDefault();
    return Answer(Guid.TryParse(Header("X-Klienskapu-Device-Id"), out var id) ? id : Guid.Empty, Header("X-Klienskapu-Environment-Id"),
        Header("X-Klienskapu-Client-Public-Key"), Enum.TryParse<KlienskapuAccessChannel>(Header("X-Minovel-Access-Channel"), out var channel) ? channel : null,
        Header("X-Klienskapu-Proof-Version"), long.TryParse(Header("X-Klienskapu-Proof-Timestamp"), out var at) ? at : null,
        Header("X-Klienskapu-Proof-Nonce"), Header("X-Klienskapu-Proof-Payload"), Header("X-Klienskapu-Proof-Signature"),
        http.Method, http.Path + http.QueryString);
});

app.Run();

IResult Answer(Guid deviceId, string? environmentId, string? publicKey, KlienskapuAccessChannel? channel, string? version,
    long? timestamp, string? nonce, string? payload, string? signature, string method, string pathAndQuery)
{
    if (!devices.TryGetValue(deviceId, out var device)) return Results.NotFound("unknown device");
    var denial = Deny();
    return Results.Json(new KlienskapuVerifyDeviceResponse
    {
        DeviceId = deviceId, Status = KlienskapuDeviceStatus.Approved, Allowed = denial is null,
        Channel = channel ?? KlienskapuAccessChannel.Unknown, DenialReason = denial
    }, ContractsJson.DefaultOptions, statusCode: denial is null ? 200 : 401);

    string? Deny()
    {
        if (publicKey != device.PublicKey || EnvironmentOf(environmentId) != device.EnvironmentId) return "not the registered key or environment";
        if (version != KlienskapuDeviceProof.Version2 || channel is null || timestamp is null || payload is null || signature is null
            || !KlienskapuDeviceProof.TryNormalizeNonce(nonce, out var normalizedNonce)) return "proof incomplete";
        if (Math.Abs(DateTimeOffset.UtcNow.ToUnixTimeSeconds() - timestamp.Value) > 300) return "proof expired";
        if (payload != KlienskapuDeviceProof.CreateV2Payload(deviceId, device.EnvironmentId, channel.Value, timestamp.Value,
                normalizedNonce, method, pathAndQuery)) return "payload does not match the request";
        using var rsa = RSA.Create();
        rsa.ImportSubjectPublicKeyInfo(Convert.FromBase64String(device.PublicKey), out _);
        byte[] signatureBytes;
        try { signatureBytes = Convert.FromBase64String(signature); } catch (FormatException) { return "signature invalid"; }
        if (!rsa.VerifyData(Encoding.UTF8.GetBytes(payload), signatureBytes, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1))
            return "signature invalid";
        return nonces.TryAdd(normalizedNonce, true) ? null : "nonce already used";
    }
}

static string EnvironmentOf(string? environmentId) => string.IsNullOrWhiteSpace(environmentId) ? "default" : environmentId.Trim();
