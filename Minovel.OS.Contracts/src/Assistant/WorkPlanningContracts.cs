/*
 * Immutable records describe planned work: a WorkIntent states what is wanted, a
 * WorkPlanPreviewRequest pairs that intent with an assistant context snapshot, and a
 * WorkPlanProjection carries the resulting plan text, human decision gates, a commit flag and
 * blocking reasons. WorkEvidence records a verified item with its kind and time. The types hold no
 * logic, only init-only properties with required members or defaults.
 */
using System;
using System.Collections.Generic;
using Minovel.OS.Contracts.Scheduler;

namespace Minovel.OS.Contracts.Assistant;

public sealed record WorkIntent
{
    public required string WorkPatternId { get; init; }

    public string Title { get; init; } = string.Empty;

    public IReadOnlyList<string> TargetIds { get; init; } = Array.Empty<string>();

    /// <summary>
    /// Keys use the ordinal comparer, so lookups are case-sensitive and culture-independent; each
    /// newly constructed intent gets its own empty dictionary.
    /// </summary>
    public IReadOnlyDictionary<string, string> TargetMetadata { get; init; } =
        new Dictionary<string, string>(StringComparer.Ordinal);

    public string ScopeSummary { get; init; } = string.Empty;

    /// <summary>
    /// Declared nullable yet defaults to an empty string, so null appears only when a caller sets
    /// it explicitly.
    /// </summary>
    public string? PeriodSummary { get; init; } = string.Empty;

    public WorkRecurrence Recurrence { get; init; } = new();

    /// <summary>
    /// Has no initializer, so it takes the type's default value unless set.
    /// </summary>
    public ScheduleNotificationPreference NotificationPreference { get; init; }

    public string RequestedBy { get; init; } = string.Empty;

    /// <summary>
    /// New intents are enabled unless a caller sets false.
    /// </summary>
    public bool IsEnabled { get; init; } = true;
}

public sealed record WorkPlanPreviewRequest
{
    public required AssistantContextSnapshot Context { get; init; }

    public required WorkIntent Intent { get; init; }
}

public sealed record WorkDecisionGate
{
    public required string GateId { get; init; }

    public required string Title { get; init; }

    public string Summary { get; init; } = string.Empty;

    public bool IsSatisfied { get; init; }
}

public sealed record WorkPlanProjection
{
    public required string WorkPatternId { get; init; }

    public required string WorkerId { get; init; }

    public required string Title { get; init; }

    public required string RequestSentence { get; init; }

    public string ScopeSummary { get; init; } = string.Empty;

    public string? PeriodSummary { get; init; } = string.Empty;

    public string RecurrenceSummary { get; init; } = string.Empty;

    public string NotificationSummary { get; init; } = string.Empty;

    public string NextExpectedEvent { get; init; } = string.Empty;

    public IReadOnlyList<WorkDecisionGate> HumanGates { get; init; } =
        Array.Empty<WorkDecisionGate>();

    /// <summary>
    /// Defaults to false, so a projection cannot be committed unless its producer sets this
    /// explicitly.
    /// </summary>
    public bool CanCommit { get; init; }

    public IReadOnlyList<string> BlockingReasons { get; init; } =
        Array.Empty<string>();
}

public sealed record WorkEvidence
{
    public required string EvidenceId { get; init; }

    public required string Kind { get; init; }

    public required string Summary { get; init; }

    /// <summary>
    /// Left unset, this is DateTimeOffset's default value with zero offset, not the current time.
    /// </summary>
    public DateTimeOffset VerifiedAtUtc { get; init; }

    public string? SourceReference { get; init; }
}
