using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Values are spaced by ten so stages can be inserted between them; ExplicitlyConfirmed at 35
/// already sits between UserResponded and WorkCycleOpen. Ordering by numeric value follows
/// conversation progress.
/// DelegateThis, Recommendation and Working are the stages named by WorkConversationStageLabels.
/// </summary>
[JsonConverter(typeof(JsonStringEnumConverter<WorkConversationStage>))]
public enum WorkConversationStage
{
    Unknown = 0,
    Oriented = 10,
    OfferGenerated = 20,
    UserResponded = 30,
    ExplicitlyConfirmed = 35,
    WorkCycleOpen = 40,
    WorkerCreated = 50,
    ToolCalled = 60,
    WorkExecuted = 70,
    ExecutionValidated = 80,
    OutcomeRecorded = 90,
    ReportPresented = 100,
    Closed = 110,
    DelegateThis = 120,
    Recommendation = 130,
    Working = 140
}

public sealed record WorkContextRequest
{
    public required AssistantContextSnapshot Context { get; init; }
    public string PreferredWorkPatternId { get; init; } = string.Empty;
    public bool IncludeActiveAssignments { get; init; } = true;
}

public sealed record WorkContextResponse
{
    public required TerritorialWorkerDescriptor Worker { get; init; }
    public required AssistantContextSnapshot Context { get; init; }
    public WorkConversationStage Stage { get; init; } = WorkConversationStage.Unknown;
    /// <summary>
    /// The default label is user-facing text in Hungarian, sent whenever the producer does not
    /// replace it.
    /// </summary>
    public string StageLabel { get; init; } = "Ezt bízd rám";
    public string RecommendedOfferId { get; init; } = string.Empty;
    public IReadOnlyList<AssistantWorkOffer> Offers { get; init; } = Array.Empty<AssistantWorkOffer>();
    public IReadOnlyList<WorkAssignmentProjection> ActiveAssignments { get; init; } = Array.Empty<WorkAssignmentProjection>();
    /// <summary>
    /// Set at construction time, so a response that omits this field gets the time it was
    /// deserialized rather than the time it was verified.
    /// </summary>
    public DateTimeOffset VerifiedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
