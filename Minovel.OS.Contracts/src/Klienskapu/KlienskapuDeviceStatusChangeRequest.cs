/*
 * Carries an optional actor and reason for changing a device's status.
 */
namespace Minovel.OS.Contracts.Klienskapu;

public sealed record KlienskapuDeviceStatusChangeRequest
{
    public string? Actor { get; init; }

    public string? Reason { get; init; }
}
