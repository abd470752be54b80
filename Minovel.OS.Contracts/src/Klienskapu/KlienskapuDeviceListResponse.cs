/*
 * Immutable records for device data: a list of device summaries, one sighting of a Windows account
 * with an optional session id and a stale flag.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Klienskapu;

/// <summary>
/// Response body wrapping the device list; the list is required, so it is always present, possibly
/// empty.
/// </summary>
public sealed record KlienskapuDeviceListResponse
{
    public required IReadOnlyList<KlienskapuDeviceSummary> Devices { get; init; }
}

public sealed record KlienskapuWindowsPresence(
    string WindowsAccountName,
    int? WindowsSessionId,
    DateTimeOffset LastSeenUtc,
    bool IsStale);
