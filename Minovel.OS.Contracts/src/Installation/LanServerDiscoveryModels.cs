/*
 * Defines the response a server returns to LAN discovery, a canonicalizer that turns its signed
 * fields into fixed newline-separated key=value text, and a record of trust-policy defaults.
 * CreateCanonicalString reads the response fields in a fixed order and leaves Signature out. Its
 * output is the text that Signature covers, and the policy's CanonicalStringFields repeats the
 * same field order by name.
 */
using System.Text;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Versioned LAN discovery response used by unjoined Module/Client installers.
/// Unknown fields must be ignored by older clients; required fields must remain.
/// </summary>
public sealed record LanServerDiscoveryResponse
{
    /// <summary>
    /// Default protocol tag; it is the first pair of the canonical string, so any change to it
    /// changes the signed text.
    /// </summary>
    public string ProtocolId { get; init; } = "minovel-os-lan-discovery-v1";

    public string EnvironmentId { get; init; } = string.Empty;

    public string ServerDisplayName { get; init; } = string.Empty;

    public string Endpoint { get; init; } = string.Empty;

    public string OsVersion { get; init; } = string.Empty;

    public string CertificateThumbprint { get; init; } = string.Empty;

    public string Nonce { get; init; } = string.Empty;

    /// <summary>
    /// If left unset, this holds DateTimeOffset's default value; the canonical string always
    /// renders it in UTC.
    /// </summary>
    public DateTimeOffset SignedAt { get; init; }

    public string SignatureAlgorithm { get; init; } = "SHA256-RSA";

    public string Signature { get; init; } = string.Empty;
}

/// <summary>
/// Builds the canonical text signed by the OS server-generated certificate.
/// Signature is intentionally excluded from the payload.
/// </summary>
public static class LanServerDiscoveryCanonicalizer
{
    /// <summary>
    /// Writes one key=value pair per line in the order below, with the property name as the key and
    /// no trailing newline; Signature is never read. Reordering or renaming a property changes the
    /// text, so signatures made over the old text no longer match.
    /// </summary>
    public static string CreateCanonicalString(LanServerDiscoveryResponse response)
    {
        ArgumentNullException.ThrowIfNull(response);

        StringBuilder builder = new();
        Append(builder, nameof(response.ProtocolId), response.ProtocolId);
        Append(builder, nameof(response.EnvironmentId), response.EnvironmentId);
        Append(builder, nameof(response.ServerDisplayName), response.ServerDisplayName);
        Append(builder, nameof(response.Endpoint), response.Endpoint);
        Append(builder, nameof(response.OsVersion), response.OsVersion);
        Append(builder, nameof(response.CertificateThumbprint), response.CertificateThumbprint);
        Append(builder, nameof(response.Nonce), response.Nonce);
        // ToUniversalTime with the O format makes equal instants render the same: 10:00 at +09:00
        // and 01:00 at +00:00 both become 01:00:00.0000000+00:00 after the date part.
        Append(builder, nameof(response.SignedAt), response.SignedAt.ToUniversalTime().ToString("O"));
        Append(builder, nameof(response.SignatureAlgorithm), response.SignatureAlgorithm);
        return builder.ToString();
    }

    /// <summary>
    /// A newline goes before every pair except the first, and a null value is written as empty, so
    /// null and empty give the same text.
    /// </summary>
    private static void Append(StringBuilder builder, string key, string? value)
    {
        if (builder.Length > 0)
        {
            builder.Append('\n');
        }

        builder.Append(key).Append('=').Append(value ?? string.Empty);
    }
}

public sealed record LanServerDiscoveryTrustPolicy
{
    public string SignatureAlgorithm { get; init; } = "SHA256-RSA";

    public string ServerSigningKeySource { get; init; } = "server-generated-os-certificate-private-key";

    public string KnownThumbprintSource { get; init; } = "client-infinst-or-stored-trust";

    public bool RejectKnownThumbprintMismatch { get; init; } = true;

    public bool RequiresUserConfirmationWithoutKnownThumbprint { get; init; } = true;

    public bool PersistsUserApprovedThumbprint { get; init; } = true;

    public bool AllowsUnsignedResponse { get; init; } = false;

    public string CentralPrivateKeyPolicy { get; init; } = "never-ship-in-client-or-installer";

    public IReadOnlyList<string> TrustOrder { get; init; } =
    [
        "infinst-certificate-thumbprint",
        "stored-server-thumbprint",
        "interactive-trust-on-first-use",
        "manual-endpoint"
    ];

    /// <summary>
    /// Names the same nine fields in the same order that CreateCanonicalString appends them;
    /// nothing here ties the two together, so a change to one needs the same change in the other.
    /// </summary>
    public IReadOnlyList<string> CanonicalStringFields { get; init; } =
    [
        nameof(LanServerDiscoveryResponse.ProtocolId),
        nameof(LanServerDiscoveryResponse.EnvironmentId),
        nameof(LanServerDiscoveryResponse.ServerDisplayName),
        nameof(LanServerDiscoveryResponse.Endpoint),
        nameof(LanServerDiscoveryResponse.OsVersion),
        nameof(LanServerDiscoveryResponse.CertificateThumbprint),
        nameof(LanServerDiscoveryResponse.Nonce),
        nameof(LanServerDiscoveryResponse.SignedAt),
        nameof(LanServerDiscoveryResponse.SignatureAlgorithm)
    ];
}
