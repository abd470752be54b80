/*
 * Immutable records for a list of audit events. Each event has a numeric id, a type and a creation
 * time, and may also carry a device id, actor, reason, access channel and remote address.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Klienskapu;

/// <summary>
/// Response body wrapping the audit event list; required, so empty means no events rather than
/// missing.
/// </summary>
public sealed record KlienskapuEventListResponse
{
    public required IReadOnlyList<KlienskapuEventSummary> Events { get; init; }
}
