/*
 * Immutable records for device data: a list of device summaries, one sighting of a Windows account
 * with an optional session id and a stale flag, and an optional actor and reason for a status
 * change.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Klienskapu;

public sealed record KlienskapuDeviceListResponse
{
    public required IReadOnlyList<KlienskapuDeviceSummary> Devices { get; init; }
}

public sealed record KlienskapuWindowsPresence(
    string WindowsAccountName,
    int? WindowsSessionId,
    DateTimeOffset LastSeenUtc,
    bool IsStale);

public sealed record KlienskapuDeviceStatusChangeRequest
{
    public string? Actor { get; init; }

    public string? Reason { get; init; }
}
