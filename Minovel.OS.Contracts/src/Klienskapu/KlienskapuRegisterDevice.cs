/*
 * Records for registering a device and reporting the outcome. The request needs only
 * ClientPublicKey. The response must set every field except Message.
 */
namespace Minovel.OS.Contracts.Klienskapu;

/// <summary>
/// Register or update the calling machine. Response carries the DeviceId.
/// </summary>
public sealed record KlienskapuRegisterDeviceRequest
{
    public string? EnvironmentId { get; init; }

    public string? MachineName { get; init; }

    /// <summary>Optional.</summary>
    public string? WindowsUserHint { get; init; }

    public string? ClientVersion { get; init; }

    public string? DeviceFingerprintHash { get; init; }

    /// <summary>Client public key.</summary>
    public required string ClientPublicKey { get; init; }

    /// <summary>
    /// This is nullable, so callers may omit it, while the response's ResolvedChannel must always
    /// be set.
    /// </summary>
    public KlienskapuAccessChannel? Channel { get; init; }
}

public sealed record KlienskapuRegisterDeviceResponse
{
    public required Guid DeviceId { get; init; }
    public required KlienskapuDeviceStatus Status { get; init; }
    public required KlienskapuAccessChannel ResolvedChannel { get; init; }
    /// <summary>
    /// Created and Allowed are independent flags, so a response can report either one without the
    /// other.
    /// </summary>
    public required bool Created { get; init; }
    public required bool Allowed { get; init; }
    public string? Message { get; init; }
}
