/*
 * Describes one running desktop instance, serialized with System.Text.Json.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Installation;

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
    /// When null, the account name and the session id are left out of the JSON rather than written
    /// as null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? WindowsAccountName { get; init; }
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? WindowsSessionId { get; init; }
    public bool CanRequestManualClose { get; init; }
    public bool CanObserveManualClose { get; init; }
    /// <summary>
    /// Defaults to an empty string when not initialized.
    /// </summary>
    public string ExecutableSha256 { get; init; } = string.Empty;
}
