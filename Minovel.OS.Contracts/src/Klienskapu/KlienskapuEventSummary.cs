/*
 * A read-only record of one logged event, with a required id, type and creation time, plus an
 * optional device, actor, reason, channel and remote address.
 */
namespace Minovel.OS.Contracts.Klienskapu;

public sealed record KlienskapuEventSummary
{
    public required long EventId { get; init; }

    public Guid? DeviceId { get; init; }

    public required string EventType { get; init; }

    public required DateTimeOffset CreatedAtUtc { get; init; }

    public string? Actor { get; init; }

    public string? Reason { get; init; }

    public KlienskapuAccessChannel? Channel { get; init; }

    public string? RemoteAddress { get; init; }
}
