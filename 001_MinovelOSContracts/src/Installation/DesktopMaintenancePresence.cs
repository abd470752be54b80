using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Installation;

/// <summary>
/// Carries every pulse field plus the device, last-seen time and stale and local flags, so pulse
/// changes need mirroring here.
/// </summary>
public sealed record DesktopMaintenancePresence(
    Guid DeviceId,
    Guid InstanceId,
    string Module,
    string MachineName,
    int ProcessId,
    DateTimeOffset ProcessStartedUtc,
    string RuntimeVersion,
    DateTimeOffset LastSeenUtc,
    bool IsStale,
    bool IsLocal)
{
    /// <summary>
    /// Left out of the JSON when null, like the matching pulse field.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? WindowsAccountName { get; init; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? WindowsSessionId { get; init; }
}
