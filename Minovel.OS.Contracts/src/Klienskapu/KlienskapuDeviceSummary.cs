/*
 * Immutable snapshot of one registered client device. It holds the device's identity, public key,
 * status and permitted channels, its approval, revocation and last-seen times, and the state of
 * its company-list source. Required members must be set in an object initializer. Optional ones
 * default to null, or false for the enabled flag.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Klienskapu;

public sealed record KlienskapuDeviceSummary
{
    public required Guid DeviceId { get; init; }
    public required string EnvironmentId { get; init; }
    public string? DisplayName { get; init; }
    public string? MachineName { get; init; }
    public string? WindowsUserHint { get; init; }
    public string? ClientVersion { get; init; }
    public required string ClientPublicKey { get; init; }
    public string? DeviceFingerprintHash { get; init; }
    public required KlienskapuDeviceStatus Status { get; init; }
    public required IReadOnlyList<KlienskapuAccessChannel> AllowedChannels { get; init; }
    public KlienskapuAccessChannel? LastChannel { get; init; }
    public required DateTimeOffset CreatedAtUtc { get; init; }
    public DateTimeOffset? ApprovedAtUtc { get; init; }
    public string? ApprovedBy { get; init; }
    public DateTimeOffset? LastSeenAtUtc { get; init; }
    public DateTimeOffset? RevokedAtUtc { get; init; }
    public string? RevokedBy { get; init; }
    public string? RevocationReason { get; init; }

    public bool CompanyListSourceEnabled { get; init; }
    public DateTimeOffset? CompanyListLastReceivedUtc { get; init; }
    /// <summary>
    /// Defaults to an empty string rather than null when not set, though null can still be assigned
    /// explicitly.
    /// </summary>
    public string? CompanyListSourcePrograms { get; init; } = "";
    public string? CompanyListSourceError { get; init; }
}
