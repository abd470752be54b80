/*
 * Immutable snapshot of a client device's stored identity, key pair and last observed status;
 * every required member must be set when it is created, and changes yield copies.
 */
using Minovel.OS.Contracts.Klienskapu;

namespace Minovel.eVAT.Setup.PackageEntry.DeviceProof;

public sealed record KlienskapuDeviceClientState
{
    public Guid? DeviceId { get; init; }

    public required string EnvironmentId { get; init; }

    public required string InstallationId { get; init; }

    public required string ClientPublicKey { get; init; }

    public required string ProtectedPrivateKey { get; init; }

    public required DateTimeOffset CreatedAtUtc { get; init; }

    public KlienskapuDeviceStatus? LastStatus { get; init; }

    public KlienskapuAccessChannel? LastChannel { get; init; }

    public DateTimeOffset? LastSeenAtUtc { get; init; }
}
