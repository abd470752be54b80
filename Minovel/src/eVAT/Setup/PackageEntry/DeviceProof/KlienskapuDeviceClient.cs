/*
 * Enrols the workstation with the device-trust endpoints and proves the device's identity on later
 * requests. RegisterAsync creates or reuses the local key pair through the state store and saves
 * the server-assigned device id. AttachProofHeaders and VerifyAsync both throw until that id has
 * been saved. A proof is a payload of device id, environment, channel, Unix-second timestamp,
 * fresh nonce, HTTP method and canonical path and query, signed by the store with the device's
 * private key. Register and verify responses are written back, so later proofs use the channel the
 * server resolved.
 */
using System.Globalization;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using Minovel.OS.Contracts.Klienskapu;
using Minovel.OS.Contracts.Serialization;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;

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

    public async Task<KlienskapuRegisterDeviceResponse> RegisterAsync(
        string environmentId,
        KlienskapuAccessChannel channel,
        CancellationToken cancellationToken = default)
    {
        // Creates the key pair on first run. If the environment id has changed, it keeps the key
        // pair and clears the old registration, so the public key sent below matches the key
        // SignProof later uses.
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

        var response = await PostAsync<KlienskapuRegisterDeviceRequest, KlienskapuRegisterDeviceResponse>(
            "klienskapu/devices/register",
            request,
            cancellationToken).ConfigureAwait(false);

        // Saving the returned device id is what lets AttachProofHeaders and VerifyAsync run.
        _stateStore.Save(state with
        {
            DeviceId = response.DeviceId,
            LastStatus = response.Status,
            LastChannel = response.ResolvedChannel,
            LastSeenAtUtc = DateTimeOffset.UtcNow
        });

        return response;
    }

    /// <summary>
    /// Signs the request in place. Its method and URI must already be final, because both are
    /// signed and any later change breaks the proof.
    /// </summary>
    public void AttachProofHeaders(HttpRequestMessage request, KlienskapuAccessChannel channel)
    {
        ArgumentNullException.ThrowIfNull(request);

        var state = _stateStore.Load()
            ?? throw new InvalidOperationException("Klienskapu device state is missing. Register the device first.");
        if (state.DeviceId is null)
        {
            throw new InvalidOperationException("Klienskapu device id is missing. Register the device first.");
        }

        // A channel stored from the last server response overrides the argument, so the header and
        // the signed payload carry the same value.
        var effectiveChannel = state.LastChannel ?? channel;
        var pathAndQuery = ResolvePathAndQuery(request.RequestUri);
        var timestampUnixSeconds = _timeProvider.GetUtcNow().ToUnixTimeSeconds();
        var proofNonce = KlienskapuDeviceProof.CreateNonce();
        var proofPayload = KlienskapuDeviceProof.CreateV2Payload(
            state.DeviceId.Value,
            state.EnvironmentId,
            effectiveChannel,
            timestampUnixSeconds,
            proofNonce,
            request.Method.Method,
            pathAndQuery);

        // Removing the headers first means attaching again to the same message replaces each value
        // instead of adding a second one.
        request.Headers.Remove("X-Klienskapu-Device-Id");
        request.Headers.Remove("X-Klienskapu-Environment-Id");
        request.Headers.Remove("X-Klienskapu-Client-Public-Key");
        request.Headers.Remove("X-Klienskapu-Proof-Version");
        request.Headers.Remove("X-Klienskapu-Proof-Timestamp");
        request.Headers.Remove("X-Klienskapu-Proof-Nonce");
        request.Headers.Remove("X-Klienskapu-Proof-Payload");
        request.Headers.Remove("X-Klienskapu-Proof-Signature");
        request.Headers.Remove("X-Minovel-Access-Channel");

        // The device id uses the hyphenated D format, for example
        // 0f8fad5b-d9cb-469f-a165-70867728950e.
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Device-Id", state.DeviceId.Value.ToString("D"));
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Environment-Id", state.EnvironmentId);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Client-Public-Key", state.ClientPublicKey);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Version", "klienskapu-device-proof-v2");
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Timestamp", timestampUnixSeconds.ToString(CultureInfo.InvariantCulture));
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Nonce", proofNonce);
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Payload", proofPayload);
        // Signs exactly the string sent in the payload header, so the server can check the
        // signature against that header.
        request.Headers.TryAddWithoutValidation("X-Klienskapu-Proof-Signature", _stateStore.SignProof(state, proofPayload));
        request.Headers.TryAddWithoutValidation("X-Minovel-Access-Channel", effectiveChannel.ToString());
    }

    /// <summary>
    /// The proof travels in the JSON body here, and the signed path must match the path PostAsync
    /// actually posts to.
    /// </summary>
    public async Task<KlienskapuVerifyDeviceResponse> VerifyAsync(
        KlienskapuAccessChannel channel,
        CancellationToken cancellationToken = default)
    {
        var state = _stateStore.Load()
            ?? throw new InvalidOperationException("Klienskapu device state is missing. Register the device first.");
        if (state.DeviceId is null)
        {
            throw new InvalidOperationException("Klienskapu device id is missing. Register the device first.");
        }

        var effectiveChannel = state.LastChannel ?? channel;
        var verifyUri = _httpClient.BaseAddress is null
            ? new Uri("/klienskapu/devices/verify", UriKind.Relative)
            : new Uri(_httpClient.BaseAddress, "klienskapu/devices/verify");
        var timestampUnixSeconds = _timeProvider.GetUtcNow().ToUnixTimeSeconds();
        var proofNonce = KlienskapuDeviceProof.CreateNonce();
        var proofPayload = KlienskapuDeviceProof.CreateV2Payload(
            state.DeviceId.Value,
            state.EnvironmentId,
            effectiveChannel,
            timestampUnixSeconds,
            proofNonce,
            HttpMethod.Post.Method,
            ResolvePathAndQuery(verifyUri));

        var request = new KlienskapuVerifyDeviceRequest
        {
            DeviceId = state.DeviceId.Value,
            EnvironmentId = state.EnvironmentId,
            ClientPublicKey = state.ClientPublicKey,
            Channel = effectiveChannel,
            ProofVersion = "klienskapu-device-proof-v2",
            ProofTimestampUnixSeconds = timestampUnixSeconds,
            ProofNonce = proofNonce,
            ProofPayload = proofPayload,
            ProofSignature = _stateStore.SignProof(state, proofPayload)
        };

        var response = await PostAsync<KlienskapuVerifyDeviceRequest, KlienskapuVerifyDeviceResponse>(
            "klienskapu/devices/verify",
            request,
            cancellationToken).ConfigureAwait(false);

        // DeviceId stays as stored; only status, channel and last-seen time are refreshed.
        _stateStore.Save(state with
        {
            LastStatus = response.Status,
            LastChannel = response.Channel,
            LastSeenAtUtc = DateTimeOffset.UtcNow
        });

        return response;
    }

    private static string ResolvePathAndQuery(Uri? requestUri)
    {
        if (requestUri is null)
        {
            throw new InvalidOperationException("Klienskapu proof cannot be created without a request URI.");
        }

        return KlienskapuDeviceProof.CanonicalizePathAndQuery(
            requestUri.IsAbsoluteUri
                ? requestUri.PathAndQuery
                : requestUri.OriginalString);
    }

    /// <summary>
    /// Wraps a JSON parse failure in HttpRequestException only when the status is an error. An
    /// error status whose body parses is returned like a success, and a parse failure on a success
    /// status propagates unchanged.
    /// </summary>
    private async Task<TResponse> PostAsync<TRequest, TResponse>(
        string relativePath,
        TRequest request,
        CancellationToken cancellationToken)
    {
        using var response = await _httpClient.PostAsJsonAsync(
            relativePath,
            request,
            ContractsJson.DefaultOptions,
            cancellationToken).ConfigureAwait(false);

        TResponse? data;
        try
        {
            data = await response.Content.ReadFromJsonAsync<TResponse>(ContractsJson.DefaultOptions, cancellationToken).ConfigureAwait(false);
        }
        catch (JsonException ex) when (!response.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                $"Klienskapu endpoint returned HTTP {(int)response.StatusCode}: {relativePath}",
                ex,
                response.StatusCode);
        }

        // A body that is the JSON literal null deserializes to null and is rejected here.
        if (data is null)
        {
            throw new InvalidOperationException("Klienskapu endpoint returned an empty response: " + relativePath);
        }

        return data;
    }

    private static string? ResolveWindowsUserHint()
    {
        var userName = Environment.UserName;
        var domainName = Environment.UserDomainName;
        if (string.IsNullOrWhiteSpace(userName))
        {
            return null;
        }

        return string.IsNullOrWhiteSpace(domainName)
            ? userName
            : domainName + "\\" + userName;
    }
}
