/*
 * Default settings for finding an OS server on the local network by probing a signed HTTPS
 * discovery route. Every property is init-only, so callers can override any default with an object
 * initializer or a with-expression.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record LanServerDiscoveryProfile
{
    public string ProtocolId { get; init; } = "minovel-os-lan-discovery-v1";

    public string Transport { get; init; } = "https-discovery-route-signed-response";

    public string DiscoveryPath { get; init; } = "/.well-known/minovel-os/discovery";

    public bool IsFallbackOnly { get; init; } = true;

    public string CandidateSource { get; init; } = "same-subnet-private-ip-range";

    public int StartPort { get; init; } = InstallationDefaults.OsServicePort;

    public int MaxPortAttempts { get; init; } = 10;

    /// <summary>
    /// With 500 ms per connect and a 5 s overall cap, at most ten sequential rounds of timed-out
    /// connects fit in the budget.
    /// </summary>
    public TimeSpan ConnectTimeout { get; init; } = TimeSpan.FromMilliseconds(500);

    public TimeSpan OverallTimeout { get; init; } = TimeSpan.FromSeconds(5);

    public int MaxParallelProbes { get; init; } = 32;

    public bool RequiresPrivateNetworkProfile { get; init; } = true;

    public bool RequiresSignedResponse { get; init; } = true;

    /// <summary>
    /// False by default, so automatic mode does not scan the subnet blindly unless a caller opts
    /// in.
    /// </summary>
    public bool AllowsBlindSubnetScanInAutoMode { get; init; }

    public LanServerDiscoveryTrustPolicy TrustPolicy { get; init; } = new();

    public bool AllowsManualEndpointFallback { get; init; } = true;

    /// <summary>
    /// Field names listed for a discovery response, including the nonce, signing time and
    /// signature.
    /// </summary>
    public IReadOnlyList<string> ResponseFields { get; init; } =
    [
        "ProtocolId",
        "EnvironmentId",
        "ServerDisplayName",
        "Endpoint",
        "OsVersion",
        "CertificateThumbprint",
        "Nonce",
        "SignedAt",
        "SignatureAlgorithm",
        "Signature"
    ];
}
