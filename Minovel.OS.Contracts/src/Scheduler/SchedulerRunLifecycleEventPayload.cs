/*
 * Immutable record for one scheduler run's lifecycle event: its run, capability, task and optional
 * target, its state and time, correlation data, error details, and hints for building a
 * notification.
 */
using Minovel.OS.Contracts.Notifications;

namespace Minovel.OS.Contracts.Scheduler;

/// <summary>Scheduler run lifecycle event payload.</summary>
public sealed record SchedulerRunLifecycleEventPayload
{
    public required string RunId { get; init; }
    public required string CapabilityId { get; init; }
    public required string TaskId { get; init; }
    public string? TargetId { get; init; }
    public string? TargetKind { get; init; }
    public string? TargetDisplayName { get; init; }
    public string? CompanyId { get; init; }
    public DateTimeOffset OccurredAtUtc { get; init; }
    public SchedulerRunState State { get; init; }
    /// <summary>
    /// Empty string, not null, when the initializer sets no correlation id.
    /// </summary>
    public string CorrelationId { get; init; } = string.Empty;
    public string? CausationId { get; init; }
    /// <summary>
    /// Also defaults to an empty string rather than null.
    /// </summary>
    public string Summary { get; init; } = string.Empty;
    public string? ErrorCode { get; init; }
    public string? Error { get; init; }
    public int TargetCount { get; init; }
    public bool NotificationEligible { get; init; }
    /// <summary>
    /// Nullable, so a missing severity hint is distinct from every enum value.
    /// </summary>
    public SchedulerNotificationSeverity? NotificationSeverityHint { get; init; }
    public string? NotificationTitle { get; init; }
    public string? PayloadPreview { get; init; }
    public string? DeepLink { get; init; }
    public int NewItemsCount { get; init; }
    public NotificationGuidance? NotificationGuidance { get; init; }
    public string? NotificationDeduplicationKey { get; init; }
    public long? NotificationOccurrenceRevision { get; init; }
    /// <summary>
    /// Unlike the severity hint this is not nullable, so an unset preference takes the enum's
    /// default value.
    /// </summary>
    public ScheduleNotificationPreference NotificationPreference { get; init; }
    public bool IsSystemOwnedTask { get; init; }
}
