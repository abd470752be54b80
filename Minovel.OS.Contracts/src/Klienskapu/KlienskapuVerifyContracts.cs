/*
 * Request and response records for verifying a device. The request carries the device ID, public
 * key and optional proof fields, and the response reports status, whether access is allowed, the
 * channel and an optional denial reason.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Klienskapu;

public sealed record KlienskapuVerifyDeviceRequest
{
    public required Guid DeviceId { get; init; }
    public required string ClientPublicKey { get; init; }
    public string? EnvironmentId { get; init; }
    public KlienskapuAccessChannel? Channel { get; init; }
    public string? ProofVersion { get; init; }
    /// <summary>
    /// Nullable like every proof field, so a request can be built with no proof at all.
    /// </summary>
    public long? ProofTimestampUnixSeconds { get; init; }
    public string? ProofNonce { get; init; }
    public string? ProofPayload { get; init; }
    public string? ProofSignature { get; init; }
}
public sealed record KlienskapuVerifyDeviceResponse
{
    public required Guid DeviceId { get; init; }
    public required KlienskapuDeviceStatus Status { get; init; }
    public required bool Allowed { get; init; }
    /// <summary>
    /// Unlike the request's optional channel, this one must always be set.
    /// </summary>
    public required KlienskapuAccessChannel Channel { get; init; }
    public string? DenialReason { get; init; }
}
