/*
 * Positional record identifying a running desktop module process by instance, machine, process id,
 * start time and runtime version.
 */
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Installation;

public sealed record DesktopMaintenancePulse(
    Guid InstanceId,
    string Module,
    string MachineName,
    int ProcessId,
    DateTimeOffset ProcessStartedUtc,
    string RuntimeVersion)
{
    /// <summary>
    /// Both optional Windows fields are left out of written JSON while null.
    /// </summary>
    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public string? WindowsAccountName { get; init; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public int? WindowsSessionId { get; init; }
}
