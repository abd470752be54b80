/*
 * Drives KlienskapuDeviceClient and its state store against the device-trust service at
 * StandIns.DeviceTrust. A device registers a key pair for an environment and access channel,
 * verifies itself, and attaches proof headers that the server then accepts or rejects. The store
 * keeps the device id, the public key and a DPAPI-protected private key in a JSON file, and the
 * client works through that store, so edits saved to it change what the client does next.
 * DpapiSecretStore is also tested on its own. Device tests are skipped where an RSA key cannot be
 * made.
 */
using System.Net;
using System.Security.Cryptography;
using Minovel.eVAT.Setup.PackageEntry.DeviceProof;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.Setup.Tests;

/// <summary>Against the device-trust stand-in, which checks every proof signature with the registered key.</summary>
public class KlienskapuDeviceTrustTests
{
    /// <summary>
    /// Each call gets a new state file in a new directory, so no registration carries over between
    /// tests. The caller owns the returned HttpClient and disposes it.
    /// </summary>
    private static (KlienskapuDeviceClient Client, KlienskapuDeviceStateStore Store, HttpClient Http) NewDevice()
    {
        // Wine 8's bcrypt lacks the key property .NET's RSA reads; there the device key cannot be made at all.
        try { using var rsa = RSA.Create(2048); rsa.ExportSubjectPublicKeyInfo(); }
        catch (CryptographicException error) { Assert.Skip("RSA keys are not available on this Windows: " + error.Message); }
        var store = new KlienskapuDeviceStateStore(Path.Combine(StandIns.NewDirectory(), "klienskapu-device.json"));
        var http = new HttpClient { BaseAddress = StandIns.DeviceTrust };
        return (new KlienskapuDeviceClient(http, store), store, http);
    }

    /// <summary>
    /// A GET with a query containing an escaped space; proofs attached to it are checked by the
    /// server against this exact URI.
    /// </summary>
    private static HttpRequestMessage Request() => new(HttpMethod.Get, new Uri(StandIns.DeviceTrust, "klienskapu/companies?page=2&q=a%20b"));

    [Fact]
    public async Task Device_registers_verifies_and_signs_requests_the_server_accepts()
    {
        var (client, store, http) = NewDevice();
        using var owner = http;
        // The environment is given with surrounding spaces. Verification is asked with Local, yet
        // the asserts expect OfficeLan back, so the channel reported is the one registered.
        var registered = await client.RegisterAsync(" prod ", KlienskapuAccessChannel.OfficeLan);
        var verified = await client.VerifyAsync(KlienskapuAccessChannel.Local);
        using var request = Request();
        // The signed request goes through the same HttpClient, and the expected 200 means the
        // server accepted the proof.
        client.AttachProofHeaders(request, KlienskapuAccessChannel.Local);
        using var response = await http.SendAsync(request);

        Assert.True(registered.Created);
        Assert.True(verified.Allowed, verified.DenialReason);
        Assert.Equal((registered.DeviceId, KlienskapuAccessChannel.OfficeLan), (verified.DeviceId, verified.Channel));
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        // The private key is stored only DPAPI-protected, and it is the pair of the registered public key.
        var state = store.Load()!;
        // The stored private key is unprotected and imported as PKCS#8. Its public half must equal
        // ClientPublicKey, and its plain base64 must not appear in the stored text.
        using var rsa = RSA.Create();
        rsa.ImportPkcs8PrivateKey(Convert.FromBase64String(new DpapiSecretStore().UnprotectFromBase64(state.ProtectedPrivateKey)), out _);
        Assert.Equal(state.ClientPublicKey, Convert.ToBase64String(rsa.ExportSubjectPublicKeyInfo()));
        Assert.DoesNotContain(Convert.ToBase64String(rsa.ExportPkcs8PrivateKey()), state.ProtectedPrivateKey);
    }

    /// <summary>
    /// Round-trips a string through DpapiSecretStore. Flipping the lowest bit of the last byte of
    /// the protected blob must then make unprotecting throw a CryptographicException or a subclass
    /// of it.
    /// </summary>
    [Fact]
    public void Secrets_are_kept_DPAPI_protected_and_a_changed_byte_is_refused()
    {
        var store = new DpapiSecretStore();
        var protectedText = store.ProtectToBase64("private key");
        var tampered = Convert.FromBase64String(protectedText);
        tampered[^1] ^= 1;

        Assert.DoesNotContain("private key", System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(protectedText)));
        Assert.Equal("private key", store.UnprotectFromBase64(protectedText));
        Assert.ThrowsAny<CryptographicException>(() => store.UnprotectFromBase64(Convert.ToBase64String(tampered)));
    }

    [Fact]
    public async Task Proofs_need_a_registration_and_hold_only_for_the_signed_request()
    {
        var (client, store, http) = NewDevice();
        using var owner = http;
        // Before any registration, attaching proofs and verifying both throw
        // InvalidOperationException.
        Assert.Throws<InvalidOperationException>(() => client.AttachProofHeaders(Request(), KlienskapuAccessChannel.Local));
        await Assert.ThrowsAsync<InvalidOperationException>(() => client.VerifyAsync(KlienskapuAccessChannel.Local));
        var registered = await client.RegisterAsync("prod", KlienskapuAccessChannel.Local);

        using var changed = Request();
        client.AttachProofHeaders(changed, KlienskapuAccessChannel.Local);
        // The URI is changed after signing (page 3 and no q), and the server answers 401, so a
        // proof holds only for the request it was made for.
        changed.RequestUri = new Uri(StandIns.DeviceTrust, "klienskapu/companies?page=3");
        Assert.Equal(HttpStatusCode.Unauthorized, (await http.SendAsync(changed)).StatusCode);

        // Another environment keeps the key pair but needs a new registration, which the server matches to the same key.
        var rebound = store.LoadOrCreate("test");
        // With no device id stored, attaching proofs is refused again until the device registers
        // anew.
        Assert.Null(rebound.DeviceId);
        Assert.Throws<InvalidOperationException>(() => client.AttachProofHeaders(Request(), KlienskapuAccessChannel.Local));
        var again = await client.RegisterAsync("prod", KlienskapuAccessChannel.Local);
        // Re-registering returns the earlier device id with Created false.
        Assert.Equal((registered.DeviceId, false), (again.DeviceId, again.Created));

        // An unknown device id saved in the store makes VerifyAsync throw HttpRequestException
        // rather than return a denial.
        store.Save(store.Load()! with { DeviceId = Guid.NewGuid() });
        await Assert.ThrowsAsync<HttpRequestException>(() => client.VerifyAsync(KlienskapuAccessChannel.Local));
    }
}
