/*
 * Immutable record of client bootstrap settings with init-only properties; every string defaults
 * to empty except GeneratedBy, SetupLevel and ApplyMode, which carry fixed default values.
 */
namespace Minovel.OS.Contracts.Installation;

public sealed record ClientBootstrapInfinstOptions
{
    /// <summary>
    /// Nullable, so an unset creation time stays null instead of becoming a default DateTimeOffset.
    /// </summary>
    public DateTimeOffset? CreatedAt { get; init; }

    public string GeneratedBy { get; init; } = "Minovel.OS.Configurator";

    public string EnvironmentId { get; init; } = string.Empty;

    public string SetupLevel { get; init; } = "basic-auto";

    public string ApplyMode { get; init; } = "offer";

    public string OsServerPlacement { get; init; } = string.Empty;

    public string OsServerDisplayName { get; init; } = string.Empty;

    public string OsServerId { get; init; } = string.Empty;

    public string Endpoint { get; init; } = string.Empty;

    public string CertificateThumbprint { get; init; } = string.Empty;

    public string VpnConnectionName { get; init; } = string.Empty;

    public string ExpectedNetwork { get; init; } = string.Empty;
}
