/*
 * Identifies one task target by a required id, defaulting its kind to Custom and its text fields
 * to empty.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record SchedulerTaskTarget
{
    public required string TargetId { get; init; }

    public SchedulerTargetKind Kind { get; init; } = SchedulerTargetKind.Custom;

    public string DisplayName { get; init; } = string.Empty;

    public string Reference { get; init; } = string.Empty;

    /// <summary>
    /// The default dictionary compares keys ordinally, so they are case-sensitive.
    /// </summary>
    public IReadOnlyDictionary<string, string> Metadata { get; init; } = new Dictionary<string, string>(StringComparer.Ordinal);
}
