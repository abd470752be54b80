namespace Minovel.OS.Contracts.Klienskapu;

/// <summary>
/// Response body wrapping the device list; the list is required, so it is always present, possibly
/// empty.
/// </summary>
public sealed record KlienskapuDeviceListResponse
{
    public required IReadOnlyList<KlienskapuDeviceSummary> Devices { get; init; }
}
