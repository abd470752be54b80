/*
 * Holds one row of a central schedule listing as an immutable record. ScheduleId, ModuleId and
 * TaskDisplayName must be given in the object initializer or the code does not compile, while
 * every other member falls back to an empty string, null, or its type's default.
 */
using System;

namespace Minovel.OS.Contracts.Scheduler;

public sealed record CentralScheduleListItem
{
    public required string ScheduleId { get; init; }
    public string CapabilityId { get; init; } = string.Empty;
    public required string ModuleId { get; init; }
    public string ModuleDisplayName { get; init; } = string.Empty;
    public string CompanyId { get; init; } = string.Empty;
    public string CompanyName { get; init; } = string.Empty;
    public required string TaskDisplayName { get; init; }
    /// <summary>
    /// Status and StatusLabel are set separately, and nothing here keeps them consistent.
    /// </summary>
    public CentralScheduleStatus Status { get; init; }
    public string StatusLabel { get; init; } = string.Empty;
    public DateTimeOffset? NextRunAtUtc { get; init; }
    public DateTimeOffset? LastRunAtUtc { get; init; }
    public SchedulerRunState? LastRunState { get; init; }
    public OutcomeSummaryCategory? LastOutcome { get; init; }
    public string LastOutcomeLabel { get; init; } = string.Empty;
    public bool HasBusinessOutcomeEvidence { get; init; }
    public DateTimeOffset? LastOutcomeAtUtc { get; init; }
    public DateTimeOffset? LastSuccessAtUtc { get; init; }
    public DateTimeOffset? LastFailureAtUtc { get; init; }
    public string LastRunSummary { get; init; } = string.Empty;
    public string PeriodBehaviorLabel { get; init; } = string.Empty;
    public ScheduleNotificationPreference NotificationPreference { get; init; }
    public bool IsActive { get; init; }
    /// <summary>
    /// The Can flags default to false and are plain values set by the producer, not computed from
    /// Status or IsActive.
    /// </summary>
    public bool CanEdit { get; init; }
    public bool CanPause { get; init; }
    public bool CanReactivate { get; init; }
    public bool CanDelete { get; init; }
}
