/*
 * Holds the data contracts for territorial work: identifier constants for the accountant worker,
 * enums for responsibility, autonomy, assignment lifecycle, execution status, attention, learning
 * signals and pattern maturity, and records for a commit request, its result and read models of an
 * assignment. Each enum here is serialized by member name through its converter attribute, so
 * renaming a member changes its serialized form. The records use init-only properties, and those
 * marked required must be set when the object is created.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// A worker identifier, its role and its territory, all three tied to accounting.
/// </summary>
public static class TerritorialWorkerIds
{
    public const string Accountant = "minovel.worker.accountant";
    public const string AccountantRole = "accountant";
    public const string AccountingTerritory = "accounting";
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkResponsibilityLevel>))]
public enum WorkResponsibilityLevel
{
    SingleAction,
    MultiStepFlow,
    PersistentOutcome
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkAutonomyLevel>))]
public enum WorkAutonomyLevel
{
    Suggest,
    Prepare,
    ExecuteAfterApproval,
    PreauthorizedExecute
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkAssignmentLifecycleStatus>))]
public enum WorkAssignmentLifecycleStatus
{
    Draft,
    Active,
    Paused,
    Closed
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkExecutionStatus>))]
public enum WorkExecutionStatus
{
    Accepted,
    Waiting,
    Running,
    NeedsAttention,
    Completed,
    Failed,
    Cancelled
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkAttentionKind>))]
public enum WorkAttentionKind
{
    ReviewRequired,
    PartialResult,
    Failed,
    WaitingForExternalResponse,
    ApprovalRequired
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkLearningSignalKind>))]
public enum WorkLearningSignalKind
{
    OfferAccepted,
    OfferRejected,
    DefaultOverridden,
    DecisionChanged,
    AssignmentAbandoned,
    EligibilityBlocked,
    OutcomeRecorded,
    HumanCorrection,
    RetryRequested,
    SupportRequested
}

public sealed record WorkPatternLearningSignal
{
    public required string SignalId { get; init; }
    public required string WorkPatternId { get; init; }
    /// <summary>
    /// A new signal starts at revision 1 unless its creator sets another value.
    /// </summary>
    public int Revision { get; init; } = 1;
    public WorkLearningSignalKind Kind { get; init; }
    public string DecisionKey { get; init; } = string.Empty;
    /// <summary>
    /// Defaults to the clock time at construction, so an unset value records when the object was
    /// built rather than when the event happened.
    /// </summary>
    public DateTimeOffset OccurredAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

[JsonConverter(typeof(JsonStringEnumConverter<WorkPatternMaturity>))]
public enum WorkPatternMaturity
{
    Observed,
    Candidate,
    Productized,
    Verified,
    Mature,
    ExplicitOneTime
}

public sealed record WorkAssignmentCommitRequest
{
    public required AssistantContextSnapshot Context { get; init; }
    public required WorkIntent Intent { get; init; }
    /// <summary>
    /// Left unset, this is false.
    /// </summary>
    public bool ExplicitApproval { get; init; }
}

/// <summary>
/// Succeeded, Created and ExistingAssignmentFound are independent flags, and Assignment and Plan
/// may be null, so callers must check them.
/// </summary>
public sealed record WorkAssignmentCommitResult
{
    public bool Succeeded { get; init; }
    public bool Created { get; init; }
    public bool ExistingAssignmentFound { get; init; }
    public string Message { get; init; } = string.Empty;
    public WorkAssignmentProjection? Assignment { get; init; }
    public WorkPlanProjection? Plan { get; init; }
}

public sealed record WorkExecutionProjection
{
    public required WorkAssignmentProjection Assignment { get; init; }
    public WorkReport? LatestReport { get; init; }
    /// <summary>
    /// Defaults to an empty array, so readers can enumerate Evidence without a null check.
    /// </summary>
    public IReadOnlyList<WorkEvidence> Evidence { get; init; } = Array.Empty<WorkEvidence>();
    public string NextExpectedEvent { get; init; } = string.Empty;
}

/// <summary>
/// Has the same fields as WorkExecutionProjection plus AttentionItems, which also defaults to
/// empty.
/// </summary>
public sealed record WorkAssignmentThread
{
    public required WorkAssignmentProjection Assignment { get; init; }
    public WorkReport? LatestReport { get; init; }
    public IReadOnlyList<WorkEvidence> Evidence { get; init; } = Array.Empty<WorkEvidence>();
    public IReadOnlyList<WorkAttentionItem> AttentionItems { get; init; } = Array.Empty<WorkAttentionItem>();
    public string NextExpectedEvent { get; init; } = string.Empty;
}
