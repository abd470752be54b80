using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Notifications;

/// <summary>
/// A simplified DTO used to pass comprehensive context-rich notifications to the user.
/// </summary>
/// <param name="NotificationId">Unique string identifier.</param>
/// <param name="CreatedUtc">Timestamp denoting notification creation time.</param>
/// <param name="Type">
/// Canonical notification kind (e.g. "PowerShellScript", "TaskWorker"). Inbox-centric.
/// </param>
/// <param name="Category">
/// Display grouping within the kind (e.g. "Timeout", "Error", "Heartbeat"). Inbox-centric.
/// Legacy compatibility must stop at DTO/provider and UI Inbox boundaries.
/// </param>
/// <param name="Title">Short title.</param>
/// <param name="Message">Notification text body.</param>
/// <param name="Severity">Level of urgency.</param>
/// <param name="Importance">Canonical importance for cross-capability narrowing.</param>
/// <param name="SourceKind">Canonical source kind; defaults to <see cref="NotificationSourceKind.System"/> until enricher populates it.</param>
/// <param name="SourceCapabilityKey">Capability-qualified source vocabulary (e.g. "powershell.task", "rpa.run").</param>
/// <param name="RelatedTaskId">Optional link to a TaskItem Id.</param>
/// <param name="RelatedRunId">Optional link to a specific worker execution run.</param>
/// <param name="CorrelationId">Groups logically extracted notifications under one logical incident.</param>
/// <param name="IsRead">Whether the user has opened this notification panel item.</param>
/// <param name="PayloadPreview">Truncated snippet of JSON context arguments schema.</param>
/// <param name="CompanyId">Optional company scope. Null for global/system notifications.</param>
/// <param name="UserId">Optional user scope. Null for company-wide notifications.</param>
/// <param name="SourceModuleId">Module that originated the notification (e.g. "task_manager").</param>
/// <param name="TargetModuleId">Module the notification targets for deep-link (e.g. "task_manager").</param>
/// <param name="DeepLink">Platform navigation path. Always a platform path, never an external module URL.</param>
/// <param name="EntityRef">Primary affected entity (e.g. "run/12345", "dataset/abc").</param>
/// <param name="DeduplicationKey">Key for bundling repeated notifications from the same source.</param>
/// <param name="RemoteSummary">Truncated text summary from a remote/external source.</param>
/// <param name="Destinations">Rendering targets: "inbox", "toast", "sidebar", "badge", "targeted".</param>
/// <param name="Trigger">What caused this notification: "manual", "schedule", "run_complete", "error", etc.</param>
/// <param name="PresentationHint">Hint about how to present at destination: "my_tasks", "module_status", etc.</param>
/// <param name="Guidance">Optional status guidance copy for operator decisions. Null until a capability enricher populates it.</param>
/// <param name="Scope">Canonical scope rank for cross-capability narrowing. Defaults to <see cref="NotificationScope.System"/> until enricher populates it.</param>
/// <param name="IssueKey">A specific, non-semantic issue fingerprint used to aggregate cross-company notifications. NEVER contains data payload.</param>
/// <param name="CanAggregateAcrossCompanies">Flag indicating that this notification can be grouped with similar issues from other companies.</param>
/// <param name="IncidentKey">Stable logical incident identity used for parent/child consolidation.</param>
/// <param name="IncidentRevision">Monotonic revision of the logical incident. Higher revisions supersede older child occurrences.</param>
/// <param name="AffectedCompanyCount">Count of concrete child occurrences represented by a parent notification.</param>
/// <param name="ParentNotificationId">Optional logical parent id for child notifications/push snapshots.</param>
/// <param name="IncidentState">Durable logical incident lifecycle state.</param>
/// <param name="DeliveryState">Push delivery lifecycle state. State is authoritative; legacy push delivery rows are read fallback only.</param>
/// <param name="DeliveryNotBeforeUtc">Economy-mode P2/P3 non-delivery until this UTC time.</param>
/// <param name="DisplayedUtc">Server telemetry only; opening a native notification must not mark it read.</param>
/// <param name="AcknowledgedUtc">Explicit user changed/close acknowledgement timestamp when exposed as metadata.</param>
/// <param name="DeliveryClaimId">Atomic telegram_delivery claim identity for two-phase/outbox recovery.</param>
/// <param name="DeliveryClaimUntilUtc">Claim expiry for deterministic recovery and bounded retry.</param>
public sealed record NotificationReadModel
{
    /// <summary>
    /// Defaults to a fresh 32-character hex Guid with no hyphens ("N" format), so each instance
    /// built without an explicit id gets its own value; set it explicitly when rehydrating a stored
    /// notification.
    /// </summary>
    public string NotificationId { get; init; } = Guid.NewGuid().ToString("N");
    /// <summary>
    /// Stamped with the current UTC time at construction; readers that rebuild an existing
    /// notification must pass the stored time or it becomes the read time.
    /// </summary>
    public DateTimeOffset CreatedUtc { get; init; } = DateTimeOffset.UtcNow;
    /// <summary>
    /// The required members must be set in every object initializer; the compiler rejects
    /// construction that omits any of them.
    /// </summary>
    public required string Type { get; init; }
    public required string Category { get; init; }
    public required string Title { get; init; }
    public required string Message { get; init; }
    /// <summary>
    /// No initializer, so an unset severity takes the enum's zero value, unlike Importance,
    /// SourceKind and Scope, which default to named members.
    /// </summary>
    public NotificationSeverity Severity { get; init; }
    public NotificationImportance Importance { get; init; } = NotificationImportance.Normal;
    public NotificationSourceKind SourceKind { get; init; } = NotificationSourceKind.System;
    public required string SourceCapabilityKey { get; init; }
    public string? RelatedTaskId { get; init; }
    public string? RelatedRunId { get; init; }
    public string? CorrelationId { get; init; }
    public bool IsRead { get; init; }
    public string? PayloadPreview { get; init; }
    public string? CompanyId { get; init; }
    public string? UserId { get; init; }
    public string? SourceModuleId { get; init; }
    public string? TargetModuleId { get; init; }
    public string? DeepLink { get; init; }
    public string? EntityRef { get; init; }
    public string? DeduplicationKey { get; init; }
    public string? RemoteSummary { get; init; }
    /// <summary>
    /// Defaults to an empty list rather than null, so consumers can enumerate without a null check;
    /// an empty list means no rendering target is named.
    /// </summary>
    public IReadOnlyList<string> Destinations { get; init; } = Array.Empty<string>();
    public string? Trigger { get; init; }
    public string? PresentationHint { get; init; }
    public NotificationGuidance? Guidance { get; init; }
    public NotificationScope Scope { get; init; } = NotificationScope.System;
    public string? IssueKey { get; init; }
    /// <summary>
    /// False by default, so cross-company grouping happens only when a producer opts in.
    /// </summary>
    public bool CanAggregateAcrossCompanies { get; init; }
    public string? IncidentKey { get; init; }
    /// <summary>
    /// Zero when not set; since higher revisions supersede older child occurrences, a default zero
    /// ranks below any incremented revision.
    /// </summary>
    public long IncidentRevision { get; init; }
    /// <summary>
    /// Zero when not set, which is also the value for a notification that is not a parent.
    /// </summary>
    public int AffectedCompanyCount { get; init; }
    public string? ParentNotificationId { get; init; }
    /// <summary>
    /// Without an initializer both lifecycle states start at their enum's zero value.
    /// </summary>
    public NotificationIncidentState IncidentState { get; init; }
    public NotificationDeliveryState DeliveryState { get; init; }
    /// <summary>
    /// Null means no economy-mode hold applies to delivery.
    /// </summary>
    public DateTimeOffset? DeliveryNotBeforeUtc { get; init; }
    public DateTimeOffset? DisplayedUtc { get; init; }
    public DateTimeOffset? AcknowledgedUtc { get; init; }
    /// <summary>
    /// The claim id and its expiry are set independently here; nothing in this type ties one to the
    /// other.
    /// </summary>
    public string? DeliveryClaimId { get; init; }
    public DateTimeOffset? DeliveryClaimUntilUtc { get; init; }
}
