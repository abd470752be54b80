/*
 * Describes one scheduler capability by required id and display name, with an optional description
 * and version.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record SchedulerCapability
{
    public required string CapabilityId { get; init; }

    public required string DisplayName { get; init; }

    public string Description { get; init; } = string.Empty;

    public string Version { get; init; } = "1.0";

    public bool IsBuiltIn { get; init; }
}
