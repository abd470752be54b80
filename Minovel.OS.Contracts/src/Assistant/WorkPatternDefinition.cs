/*
 * Defines a reusable work pattern: a worker's goal, capability and task definition, plus the
 * context keys, decisions, human gates, evidence and recovery lists that WorkAssignment carries
 * under the same names. WorkPatternId with Revision pairs with WorkAssignment's WorkPatternId and
 * WorkPatternRevision.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Assistant;

public sealed record WorkPatternDefinition
{
    public required string WorkPatternId { get; init; }
    /// <summary>
    /// Starts at 1 when unset, so a pattern built without a revision is revision 1.
    /// </summary>
    public int Revision { get; init; } = 1;
    public required string WorkerId { get; init; }
    public required string WorkerRoleId { get; init; }
    public required string TerritoryId { get; init; }
    public required string DisplayName { get; init; }
    public required string Goal { get; init; }
    public required string CapabilityId { get; init; }
    public required string TaskDefinitionId { get; init; }
    public WorkPatternMaturity Maturity { get; init; }
    public WorkAutonomyLevel Autonomy { get; init; }
    public WorkResponsibilityLevel Responsibility { get; init; }
    /// <summary>
    /// The lists default to empty arrays, so an omitted list reads as empty rather than null.
    /// </summary>
    public IReadOnlyList<string> ContextKeys { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> EligibilityRules { get; init; } = Array.Empty<string>();
    public IReadOnlyList<WorkDecisionDefinition> Decisions { get; init; } = Array.Empty<WorkDecisionDefinition>();
    public IReadOnlyList<string> HumanGates { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> EvidenceRequirements { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> FailureAndRecovery { get; init; } = Array.Empty<string>();
    public string ReportTemplateKey { get; init; } = string.Empty;
    public required string CauProvenanceId { get; init; }
    public WorkPatternApproval Approval { get; init; } = new();
}
