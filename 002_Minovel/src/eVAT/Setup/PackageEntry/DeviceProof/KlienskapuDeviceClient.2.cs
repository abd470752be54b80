using System.Globalization;
using System.Net.Http.Json;
using Minovel.OS.Contracts.Klienskapu;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;
/// <summary>
/// Registers this device with the gateway, persists the returned identity and channel, and signs
/// later requests with v2 proof headers.
/// </summary>
public sealed class KlienskapuDeviceClient
{
    private readonly HttpClient _httpClient;
    private readonly KlienskapuDeviceStateStore _stateStore;
    private readonly TimeProvider _timeProvider;
    public KlienskapuDeviceClient(HttpClient httpClient, KlienskapuDeviceStateStore stateStore, TimeProvider? timeProvider = null)
    {
        _httpClient = httpClient ?? throw new ArgumentNullException(nameof(httpClient));
        _stateStore = stateStore ?? throw new ArgumentNullException(nameof(stateStore));
        _timeProvider = timeProvider ?? TimeProvider.System;
    }
    public async Task<KlienskapuRegisterDeviceResponse> RegisterAsync(string environmentId, KlienskapuAccessChannel channel, CancellationToken cancellationToken = default)
    {
        // LoadOrCreate keeps the existing installation id and key pair, so registering again
        // re-registers the same device identity.
        var state = _stateStore.LoadOrCreate(environmentId);
        var request = new KlienskapuRegisterDeviceRequest
        {
            EnvironmentId = state.EnvironmentId,
            MachineName = Environment.MachineName,
            WindowsUserHint = ResolveWindowsUserHint(),
            ClientVersion = typeof(KlienskapuDeviceClient).Assembly.GetName().Version?.ToString(),
            DeviceFingerprintHash = state.InstallationId,
            ClientPublicKey = state.ClientPublicKey,
            Channel = channel
        };
        var response = await PostAsync<KlienskapuRegisterDeviceRequest, KlienskapuRegisterDeviceResponse>("klienskapu/devices/register", request, cancellationToken).ConfigureAwait(false);
        // The server's resolved channel is stored and takes precedence over the caller's channel
        // in later proofs.
        _stateStore.Save(state with { DeviceId = response.DeviceId, LastStatus = response.Status, LastChannel = response.ResolvedChannel, LastSeenAtUtc = DateTimeOffset.UtcNow });
        return response;
    }
    public void AttachProofHeaders(HttpRequestMessage request, KlienskapuAccessChannel channel)
    {
        ArgumentNullException.ThrowIfNull(request);
        var state = _stateStore.Load() ?? throw new InvalidOperationException("Klienskapu device state is missing. Register the device first.");
        if (state.DeviceId is null) throw new InvalidOperationException("Klienskapu device id is missing. Register the device first.");
        // The stored channel from the last response wins, and the argument is only a fallback
        // before any response has recorded one.
        var resolvedChannel = state.LastChannel ?? channel;
        // The signature covers the method plus the canonical path and query, so it must be
        // attached after the request URI is final.
        var pathAndQuery = ResolvePathAndQuery(request.RequestUri);
        var timestamp = _timeProvider.GetUtcNow().ToUnixTimeSeconds();
        var nonce = KlienskapuDeviceProof.CreateNonce();
        // The timestamp is in Unix seconds and the nonce is fresh on every call, so each
        // attachment produces a distinct payload.
        var payload = KlienskapuDeviceProof.CreateV2Payload(state.DeviceId.Value, state.EnvironmentId, resolvedChannel, timestamp, nonce, request.Method.Method, pathAndQuery);
        // Any existing proof headers are removed first, so re-signing a retried request never
        // sends duplicate or stale values.
        request.Headers.Remove("X-Klienskapu-Device-Id");
        request.Headers.Remove("X-Klienskapu-Environment-Id");
        request.Headers.Remove("X-Klienskapu-Client-Public-Key");
        request.Headers.Remove("X-Klienskapu-Proof-Version");
        request.Headers.Remove("X-Klienskapu-Proof-Timestamp");
        request.Headers.Remove("X-Klienskapu-Proof-Nonce");
        request.Headers.Remove("X-Klienskapu-Proof-Payload");
        request.Headers.Remove("X-Klienskapu-Proof-Signature");
        request.Headers.Remove("X-Minovel-Access-Channel");
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Device-Id", state.DeviceId.Value.ToString("D"));
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Environment-Id", state.EnvironmentId);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Client-Public-Key", state.ClientPublicKey);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Version", "klienskapu-device-proof-v2");
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Timestamp", timestamp.ToString(CultureInfo.InvariantCulture));
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Nonce", nonce);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Payload", payload);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Signature", _stateStore.SignProof(state, payload));
        // The channel header carries the same resolved channel that was signed into the payload.
        request.Headers.TryAddWithoutValidation("X-Minovel-Access-Channel", resolvedChannel.ToString());
    }
    public async Task<KlienskapuVerifyDeviceResponse> VerifyAsync(KlienskapuAccessChannel channel, CancellationToken cancellationToken = default)
    {
        var state = _stateStore.Load() ?? throw new InvalidOperationException("Klienskapu device state is missing. Register the device first.");
        if (state.DeviceId is null) throw new InvalidOperationException("Klienskapu device id is missing. Register the device first.");
        var resolvedChannel = state.LastChannel ?? channel;
        // Without a base address, a rooted relative path is used so that the signed path still
        // matches what the server sees.
        var requestUri = _httpClient.BaseAddress is null ? new Uri("/klienskapu/devices/verify", UriKind.Relative) : new Uri(_httpClient.BaseAddress, "klienskapu/devices/verify");
        var timestamp = _timeProvider.GetUtcNow().ToUnixTimeSeconds();
        var nonce = KlienskapuDeviceProof.CreateNonce();
        // Verify sends its proof in the body, and the payload is built for a POST to the verify
        // path.
        var proofPayload = KlienskapuDeviceProof.CreateV2Payload(state.DeviceId.Value, state.EnvironmentId, resolvedChannel, timestamp, nonce, HttpMethod.Post.Method, ResolvePathAndQuery(requestUri));
        var request = new KlienskapuVerifyDeviceRequest
        {
            DeviceId = state.DeviceId.Value,
            EnvironmentId = state.EnvironmentId,
            ClientPublicKey = state.ClientPublicKey,
            Channel = resolvedChannel,
            ProofVersion = "klienskapu-device-proof-v2",
            ProofTimestampUnixSeconds = timestamp,
            ProofNonce = nonce,
            ProofPayload = proofPayload,
            ProofSignature = _stateStore.SignProof(state, proofPayload)
        };
        var response = await PostAsync<KlienskapuVerifyDeviceRequest, KlienskapuVerifyDeviceResponse>("klienskapu/devices/verify", request, cancellationToken).ConfigureAwait(false);
        // The device id stays unchanged; only status, channel and last-seen time are refreshed.
        _stateStore.Save(state with { LastStatus = response.Status, LastChannel = response.Channel, LastSeenAtUtc = DateTimeOffset.UtcNow });
        return response;
    }
    private static string ResolvePathAndQuery(Uri? requestUri)
    {
        if (requestUri is null) throw new InvalidOperationException("Klienskapu proof cannot be created without a request URI.");
        // A relative URI has no PathAndQuery, so its original text is canonicalized instead.
        return KlienskapuDeviceProof.CanonicalizePathAndQuery(requestUri.IsAbsoluteUri ? requestUri.PathAndQuery : requestUri.OriginalString);
    }
    private async Task<TResponse> PostAsync<TRequest, TResponse>(string relativePath, TRequest request, CancellationToken cancellationToken)
    {
        using var response = await _httpClient.PostAsJsonAsync(relativePath, request, ContractsJson.DefaultOptions, cancellationToken).ConfigureAwait(false);
        TResponse? payload;
        try { payload = await response.Content.ReadFromJsonAsync<TResponse>(ContractsJson.DefaultOptions, cancellationToken).ConfigureAwait(false); }
        catch (System.Text.Json.JsonException ex) when (!response.IsSuccessStatusCode) { throw new HttpRequestException($"Klienskapu endpoint returned HTTP {(int)response.StatusCode}: {relativePath}", ex, response.StatusCode); }
        return payload ?? throw new InvalidOperationException("Klienskapu endpoint returned an empty response: " + relativePath);
    }
    private static string? ResolveWindowsUserHint()
    {
        var userName = Environment.UserName;
        var domain = Environment.UserDomainName;
        // A blank user name yields no hint, and a blank domain yields the user name alone, without
        // a backslash.
        if (string.IsNullOrWhiteSpace(userName)) return null;
        return string.IsNullOrWhiteSpace(domain) ? userName : domain + "\\" + userName;
    }
}
