/*
 * Immutable records for a list of audit events. Each event has a numeric id, a type and a creation
 * time, and may also carry a device id, actor, reason, access channel and remote address.
 */
using System;
using System.Collections.Generic;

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

public sealed record KlienskapuEventListResponse
{
    public required IReadOnlyList<KlienskapuEventSummary> Events { get; init; }
}
