using System.Collections.Generic;
using Minovel.OS.Contracts.Scheduler;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Draft поручения до подтверждения: registry target-ы и preview scope,
/// но не execution, retry, writeback или OS side effects.
/// </summary>
public sealed record WorkAssignmentDraft
{
    /// <summary>
    /// Each new draft starts in the workbench mode unless the caller sets another mode; WorkReport
    /// uses the same default.
    /// </summary>
    public AssistantModeDescriptor Mode { get; init; } = AssistantModeDescriptors.Workbench;

    public required string CapabilityId { get; init; }

    public required string TaskDefinitionId { get; init; }

    public required string Title { get; init; }

    /// <summary>
    /// An empty array rather than null, so callers can enumerate targets without a null check.
    /// </summary>
    public IReadOnlyList<string> TargetIds { get; init; } = System.Array.Empty<string>();

    public string ScopeSummary { get; init; } = string.Empty;

    public string FrequencySummary { get; init; } = string.Empty;

    public string PeriodSummary { get; init; } = string.Empty;

    public ScheduleNotificationPreference NotificationPreference { get; init; }

    /// <summary>
    /// This defaults to true, so a draft built without setting it still waits for a person's
    /// approval.
    /// </summary>
    public bool RequiresExplicitApproval { get; init; } = true;
}

public sealed record WorkAttentionItem
{
    public required string AttentionId { get; init; }

    public WorkAttentionKind Kind { get; init; }

    public required string Title { get; init; }

    public string Summary { get; init; } = string.Empty;

    /// <summary>
    /// This is null for items that do not belong to one company.
    /// </summary>
    public string? CompanyId { get; init; }

    public string? PeriodKey { get; init; }

    public string? DeepLink { get; init; }

    /// <summary>
    /// An item stays unacknowledged (false) until a person marks it, since bool defaults to false.
    /// </summary>
    public bool IsAcknowledged { get; init; }
}

public sealed record WorkReport
{
    public AssistantModeDescriptor Mode { get; init; } = AssistantModeDescriptors.Workbench;

    /// <summary>Модельный отчёт остаётся проекцией результата, а не источником истины run/log.</summary>
    public required string ReportId { get; init; }

    /// <summary>Идентификатор поручения, которому отвечает report.</summary>
    public required string AssignmentId { get; init; }

    /// <summary>Связанный run id, если в preview-версии run уже есть.</summary>
    public string? RelatedRunId { get; init; }

    public WorkExecutionStatus Status { get; init; }

    public required string Title { get; init; }

    public string AssignmentSummary { get; init; } = string.Empty;

    public string ScopeSummary { get; init; } = string.Empty;

    public string PeriodSummary { get; init; } = string.Empty;

    public string Summary { get; init; } = string.Empty;

    /// <summary>
    /// Nothing here ties the four outcome counts to RequestedCount, so their sum may differ from
    /// it, for example while items are still pending.
    /// </summary>
    public int RequestedCount { get; init; }

    public int SucceededCount { get; init; }

    public int SkippedCount { get; init; }

    public int FailedCount { get; init; }

    public int PendingCount { get; init; }

    /// <summary>
    /// This defaults to an empty array, so a report with no flagged items enumerates as empty
    /// rather than null.
    /// </summary>
    public IReadOnlyList<WorkAttentionItem> AttentionItems { get; init; } = System.Array.Empty<WorkAttentionItem>();

    public string HumanDecisionSummary { get; init; } = string.Empty;

    public string NextStep { get; init; } = string.Empty;

    /// <summary>Ссылка на work-log, когда отчёт указывает на already known log entry.</summary>
    public string? WorkLogDeepLink { get; init; }

    public string? DeepLink { get; init; }

    /// <summary>UTC only.</summary>
    public System.DateTimeOffset OccurredAtUtc { get; init; }
}
