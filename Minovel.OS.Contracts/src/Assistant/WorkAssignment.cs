/*
 * Describes a work assignment and the four commands that control it. Only
 * StartWorkAssignmentCommand carries a whole WorkAssignment. Pause, resume and stop name their
 * target by WorkerId alone and carry no AssignmentId.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Has no converter attribute, unlike WorkRecurrenceKind. Unless serializer options add one, it is
/// written as a number, so its values must stay fixed.
/// </summary>
public enum WorkExecutionMode
{
    ReportOnly = 0,
    ManualConfirmation = 1,
    AutomaticAfterApproval = 2,
    AutomaticWithinLimits = 3
}

/// <summary>
/// Written by member name, so renaming a member breaks stored JSON while renumbering does not.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<WorkRecurrenceKind>))]
public enum WorkRecurrenceKind
{
    Once = 0,
    Daily = 1,
    Weekly = 2,
    Monthly = 3,
    ReportOnly = 4,
    OnDemand = 5,
    EveryMinutes = 6,
    EveryHours = 7
}

/// <summary>
/// A default WorkRecurrence is Daily with Value 1, and Value has no range check here.
/// </summary>
public sealed record WorkRecurrence
{
    public WorkRecurrenceKind Kind { get; init; } = WorkRecurrenceKind.Daily;
    public int Value { get; init; } = 1;
}

public sealed record WorkAssignment
{
    public required string AssignmentId { get; init; }
    public required string WorkPatternId { get; init; }
    /// <summary>
    /// Defaults to 0, whereas WorkPatternDefinition.Revision defaults to 1.
    /// </summary>
    public int WorkPatternRevision { get; init; }
    public required string WorkerId { get; init; }
    public required string WorkerRoleId { get; init; }
    public required string TerritoryId { get; init; }
    public required string OwnerTasId { get; init; }
    public string AssisteeRoleOrIdentity { get; init; } = "STATLER_ASSISTEE";
    public required string DisplayName { get; init; }
    public string Objective { get; init; } = string.Empty;
    public WorkAutonomyLevel Autonomy { get; init; }
    public WorkResponsibilityLevel Responsibility { get; init; }
    public WorkExecutionMode ExecutionMode { get; init; }
    public WorkRecurrence Recurrence { get; init; } = new();
    public DateTimeOffset? NextRunUtc { get; init; }
    public DateTimeOffset? ExpiresUtc { get; init; }
    /// <summary>
    /// The lists default to empty arrays, so an omitted list reads as empty rather than null.
    /// Record equality compares them by reference, so equal contents in separate lists make two
    /// assignments unequal.
    /// </summary>
    public IReadOnlyList<string> ContextKeys { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> EligibilityRules { get; init; } = Array.Empty<string>();
    public IReadOnlyList<WorkDecisionDefinition> Decisions { get; init; } = Array.Empty<WorkDecisionDefinition>();
    public IReadOnlyList<string> HumanGates { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> EvidenceRequirements { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> FailureAndRecovery { get; init; } = Array.Empty<string>();
    public string ReportTemplateKey { get; init; } = string.Empty;
    public required string CauProvenanceId { get; init; }
    public RevocableDelegationScope DelegationScope { get; init; } = new();
    public string AcceptedByActor { get; init; } = string.Empty;
    /// <summary>
    /// Not nullable, so an unset value is default(DateTimeOffset).
    /// </summary>
    public DateTimeOffset AcceptedAtUtc { get; init; }
}

public sealed record StartWorkAssignmentCommand : ToolCommandEnvelope
{
    public required WorkAssignment Assignment { get; init; }
}

/// <summary>
/// Reason is optional and defaults to empty, unlike the required WorkerId.
/// </summary>
public sealed record PauseWorkAssignmentCommand : ToolCommandEnvelope
{
    public required string WorkerId { get; init; }
    public string Reason { get; init; } = string.Empty;
}

public sealed record ResumeWorkAssignmentCommand : ToolCommandEnvelope
{
    public required string WorkerId { get; init; }
}

public sealed record StopWorkAssignmentCommand : ToolCommandEnvelope
{
    public required string WorkerId { get; init; }
    public string Reason { get; init; } = string.Empty;
}
