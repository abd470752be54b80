namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Numbering starts at 1, so the default value 0 is not a named kind and points to a value that was
/// never set.
/// </summary>
public enum SchedulerTargetKind
{
    App = 1,
    /// <summary>
    /// Custom is also the default TargetKind on a run result, so a producer that omits the kind
    /// reports a custom target.
    /// </summary>
    Custom = 2
}

/// <summary>
/// Run outcome for one target. RunId, CapabilityId, TaskId and TargetId must be set by every
/// initializer, and the notification fields are optional.
/// </summary>
public sealed record SchedulerRunTargetResult
{
    public required string RunId { get; init; }

    public required string CapabilityId { get; init; }

    public required string TaskId { get; init; }

    public required string TargetId { get; init; }

    /// <summary>
    /// An unset kind falls back to Custom instead of 0, which is not a named member.
    /// </summary>
    public SchedulerTargetKind TargetKind { get; init; } = SchedulerTargetKind.Custom;

    public string DisplayName { get; init; } = string.Empty;

    /// <summary>
    /// A result built without a State reports success, so failing producers must set it explicitly.
    /// </summary>
    public SchedulerRunState State { get; init; } = SchedulerRunState.Succeeded;

    public string Summary { get; init; } = string.Empty;

    public string? ErrorCode { get; init; }

    /// <summary>
    /// Left null when the target wants no notification severity; this is separate from the envelope
    /// severity resolved from the event type.
    /// </summary>
    public SchedulerNotificationSeverity? NotificationSeverity { get; init; }

    public string? NotificationTitle { get; init; }

    public string? PayloadPreview { get; init; }

    public string? DeepLink { get; init; }

    /// <summary>
    /// This is a plain int with no range check, so nothing here stops a negative count.
    /// </summary>
    public int NewItemsCount { get; init; }

    public Minovel.OS.Contracts.Notifications.NotificationGuidance? NotificationGuidance { get; init; }

    /// <summary>
    /// Occurrence deduplication key used by the broker when the capability's target
    /// produced one. The scheduler must pass it through unchanged so the
    /// notification can share an occurrence slot with the target's details
    /// surface. Additive optional member: old clients that do not know
    /// the field deserialize to null and behave as before.
    /// </summary>
    public string? NotificationDeduplicationKey { get; init; }

    /// <summary>
    /// Nullable, so a missing revision stays distinct from revision 0 when the result is
    /// deserialized.
    /// </summary>
    public int? NotificationOccurrenceRevision { get; init; }

    /// <summary>
    /// Whether the run was dispatched by the system-owned task runner (a fixed built-in task
    /// such as a custom module's startup task) rather than a user-created task. Defaults to
    /// false so older callers and persisted results that predate the field stay user-task
    /// rows in the Tasks run history.
    /// </summary>
    public bool IsSystemOwnedTask { get; init; }

    /// <summary>
    /// This default is taken from the clock when the record is constructed, including during
    /// deserialization when the JSON has no value for it.
    /// </summary>
    public DateTimeOffset StartedAtUtc { get; init; } = DateTimeOffset.UtcNow;

    /// <summary>
    /// Stays null until completion is recorded; the type itself does not enforce it being later
    /// than StartedAtUtc.
    /// </summary>
    public DateTimeOffset? CompletedAtUtc { get; init; }
}
