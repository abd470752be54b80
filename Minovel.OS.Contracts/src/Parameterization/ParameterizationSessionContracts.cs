namespace Minovel.OS.Contracts.Parameterization;

/// <summary>
/// Session opening request for a local Revit parameterization client.
/// </summary>
/// <param name="UserId">Stable local user account name without Windows domain or machine prefix.</param>
/// <param name="DisplayName">Visible person name reported by the Revit client.</param>
/// <param name="WindowsUser">Current Windows identity observed locally for handshake logging.</param>
/// <param name="ClientVersion">FrontOfficeAI client component version.</param>
/// <param name="PluginVersion">EVA_Tools Revit plugin version.</param>
public sealed record ParameterizationSessionStartRequest
{
    /// <summary>
    /// Stable local user account name without Windows domain or machine prefix.
    /// </summary>
    public required string UserId { get; init; }

    /// <summary>
    /// Visible person name reported by the Revit client.
    /// </summary>
    public required string DisplayName { get; init; }

    /// <summary>
    /// Current Windows identity observed locally for handshake logging.
    /// </summary>
    public required string WindowsUser { get; init; }

    /// <summary>
    /// FrontOfficeAI client component version.
    /// </summary>
    public required string ClientVersion { get; init; }

    /// <summary>
    /// EVA_Tools Revit plugin version.
    /// </summary>
    public required string PluginVersion { get; init; }
}

/// <summary>
/// Session opening answer for a local Revit parameterization client.
/// </summary>
/// <param name="Succeeded">True when the local session was opened successfully.</param>
/// <param name="SessionToken">Opaque bearer token for subsequent authorized calls.</param>
/// <param name="ExpiresAtUtc">Session token expiration time.</param>
/// <param name="Capabilities">Capabilities granted for this session.</param>
/// <param name="Compatibility">Structured component compatibility decision.</param>
/// <param name="Issues">Non-fatal or rejection issues.</param>
public sealed record ParameterizationSessionStartResult
{
    /// <summary>
    /// True when the local session was opened successfully.
    /// </summary>
    public required bool Succeeded { get; init; }

    /// <summary>
    /// Opaque bearer token for subsequent authorized calls.
    /// </summary>
    public string? SessionToken { get; init; }

    /// <summary>
    /// Session token expiration time.
    /// </summary>
    public DateTimeOffset? ExpiresAtUtc { get; init; }

    /// <summary>
    /// Capabilities granted for this session.
    /// </summary>
    public IReadOnlyList<string> Capabilities { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Structured component compatibility decision.
    /// </summary>
    public required ParameterizationCompatibility Compatibility { get; init; }

    /// <summary>
    /// Non-fatal or rejection issues.
    /// </summary>
    public IReadOnlyList<ParameterizationIssue> Issues { get; init; } = Array.Empty<ParameterizationIssue>();
}

/// <summary>
/// Structured compatibility decision between product components.
/// </summary>
/// <param name="Compatible">True when the component set may operate together.</param>
/// <param name="ServerContractVersion">Server contract version.</param>
/// <param name="KnowledgePackageVersion">Knowledge package version.</param>
/// <param name="MinimumClientVersion">Minimum compatible FrontOfficeAI client version.</param>
/// <param name="MinimumPluginVersion">Minimum compatible EVA_Tools Revit plugin version.</param>
/// <param name="UpdateMessage">Vendor-owned update or repair message for incompatible components.</param>
public sealed record ParameterizationCompatibility(
    bool Compatible,
    string ServerContractVersion,
    string KnowledgePackageVersion,
    string MinimumClientVersion,
    string MinimumPluginVersion,
    string? UpdateMessage = null);

/// <summary>
/// Shared request carrying an opaque session token.
/// </summary>
public sealed record ParameterizationAuthorizedRequest
{
    /// <summary>
    /// Opaque session token.
    /// </summary>
    public required string SessionToken { get; init; }
}

/// <summary>
/// Capability discovery answer for an opaque parameterization session.
/// </summary>
/// <param name="Compatibility">Structured component compatibility decision.</param>
/// <param name="GrantedCapabilities">Stable capability names granted for this session.</param>
/// <param name="AvailableCaseIds">Diagnostic cases available in the current knowledge package.</param>
/// <param name="SupportedSchemas">Protocol schema identifiers supported by this server package.</param>
/// <param name="ProductionPublicationSupported">Explicit feature flag for a future governed delivery tier.</param>
public sealed record ParameterizationCapabilitiesResult
{
    /// <summary>
    /// Structured component compatibility decision.
    /// </summary>
    public required ParameterizationCompatibility Compatibility { get; init; }

    /// <summary>
    /// Stable capability names granted for this session.
    /// </summary>
    public IReadOnlyList<string> GrantedCapabilities { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Diagnostic cases available in the current knowledge package.
    /// </summary>
    public IReadOnlyList<string> AvailableCaseIds { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Protocol schema identifiers supported by this server package.
    /// </summary>
    public IReadOnlyList<string> SupportedSchemas { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Explicit feature flag for a future governed delivery tier.
    /// </summary>
    public required bool ProductionPublicationSupported { get; init; }
}

/// <summary>
/// Request to record control over one available diagnostic case.
/// </summary>
public sealed record ParameterizationPrepareCaseRequest
{
    /// <summary>
    /// Opaque session token.
    /// </summary>
    public required string SessionToken { get; init; }

    /// <summary>
    /// Diagnostic case identifier.
    /// </summary>
    public required string CaseId { get; init; }
}
