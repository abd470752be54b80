/*
 * Tests device-proof payload strings. v1 joins a prefix, the device id, the environment and the
 * channel with '|'. v2 adds the timestamp, the nonce, the method and the path. Fields are trimmed
 * and normalized, and environment and path are base64url-encoded, so a '|' inside them cannot pose
 * as a separator.
 */
using System.Text;
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.OS.Contracts.Tests.Klienskapu;

public class KlienskapuDeviceProofTests
{
    private static readonly Guid DeviceId = Guid.Parse("0f8fad5b-d9cb-469f-a165-70867728950e");

    /// <summary>
    /// Base64url: '+' becomes '-', '/' becomes '_', and '=' padding is dropped, matching the
    /// encoding expected inside v2 payloads.
    /// </summary>
    private static string Base64Url(string value) =>
        Convert.ToBase64String(Encoding.UTF8.GetBytes(value)).TrimEnd('=').Replace('+', '-').Replace('/', '_');

    [Fact]
    public void V2PayloadBindsRequestFields()
    {
        // " prod " is trimmed before encoding, the nonce is upper-cased, and " post " becomes
        // POST. The path, with its '|', is encoded whole.
        var payload = KlienskapuDeviceProof.CreateV2Payload(
            DeviceId, " prod ", KlienskapuAccessChannel.OfficeLan, 1700000000,
            "00112233445566778899aabbccddeeff", " post ", "/klienskapu/devices/verify?a=1|b");

        Assert.Equal(
            "klienskapu-device-proof-v2|0f8fad5b-d9cb-469f-a165-70867728950e|" + Base64Url("prod")
            + "|OfficeLan|1700000000|00112233445566778899AABBCCDDEEFF|POST|" + Base64Url("/klienskapu/devices/verify?a=1|b"),
            payload);
    }

    [Theory]
    [InlineData(null)]
    [InlineData("  ")]
    [InlineData("default")]
    public void V1PayloadMapsBlankEnvironmentToDefault(string? environmentId)
    {
        // A null or blank environment becomes "default", the same as passing "default".
        Assert.Equal(
            "klienskapu-device-proof-v1|0f8fad5b-d9cb-469f-a165-70867728950e|default|Vpn",
            KlienskapuDeviceProof.CreatePayload(DeviceId, environmentId!, KlienskapuAccessChannel.Vpn));
    }

    [Theory]
    [InlineData("/api/x?a=b c&d=%41", "/api/x?a=b c&d=%41")]
    [InlineData("https://host:8443/api/x?a=1#frag", "/api/x?a=1")]
    [InlineData(" api/x ", "/api/x")]
    [InlineData("?a=1", "/?a=1")]
    [InlineData("/api/x#frag", "/api/x")]
    [InlineData("#top", "/")]
    public void PathAndQueryIsCanonical(string input, string expected)
    {
        Assert.Equal(expected, KlienskapuDeviceProof.CanonicalizePathAndQuery(input));
    }

    [Theory]
    [InlineData(" 00112233445566778899aabbccddeeff ", true)]
    [InlineData("00112233445566778899AABBCCDDEE", false)]
    [InlineData("00112233445566778899AABBCCDDEEFF00", false)]
    [InlineData("0011223344556677889ZAABBCCDDEEFF", false)]
    [InlineData(null, false)]
    public void NonceMustBe128BitHex(string? nonce, bool valid)
    {
        Assert.Equal(valid, KlienskapuDeviceProof.TryNormalizeNonce(nonce, out var normalized));
        Assert.Equal(valid ? "00112233445566778899AABBCCDDEEFF" : string.Empty, normalized);
    }

    [Fact]
    public void CreatedNonceIsNormalAndBadInputThrows()
    {
        // CreateNonce already returns the normalized form, so normalizing it changes nothing.
        var nonce = KlienskapuDeviceProof.CreateNonce();
        Assert.True(KlienskapuDeviceProof.TryNormalizeNonce(nonce, out var normalized));
        Assert.Equal(nonce, normalized);

        // An invalid nonce, a blank method or a blank path each throw ArgumentException.
        Assert.Throws<ArgumentException>(() => KlienskapuDeviceProof.CreateV2Payload(
            DeviceId, "e", KlienskapuAccessChannel.Local, 1, "xyz", "GET", "/"));
        Assert.Throws<ArgumentException>(() => KlienskapuDeviceProof.CreateV2Payload(
            DeviceId, "e", KlienskapuAccessChannel.Local, 1, nonce, " ", "/"));
        Assert.Throws<ArgumentException>(() => KlienskapuDeviceProof.CanonicalizePathAndQuery(" "));
    }
}
