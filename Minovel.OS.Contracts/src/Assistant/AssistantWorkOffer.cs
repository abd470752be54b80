/*
 * Describes one assistant work offer as an immutable record holding identity, territory and task
 * references, display text, maturity and flags. Two computed members combine the same two flags:
 * CanStartAssignment needs both creation from the work center and assignment in the current
 * context, and AssignmentActionHint chooses its hint from them.
 */
namespace Minovel.OS.Contracts.Assistant;

public sealed record AssistantWorkOffer
{
    public AssistantModeDescriptor Mode { get; init; } =
        AssistantModeDescriptors.Workbench;

    public required string OfferId { get; init; }

    public string AssistantRole { get; init; } = "Könyvelő Asszisztens";

    public string WorkerId { get; init; } = TerritorialWorkerIds.Accountant;

    public string TerritoryId { get; init; } = TerritorialWorkerIds.AccountingTerritory;

    /// <summary>
    /// Nullable but defaults to an empty string, so readers should treat null and empty alike.
    /// </summary>
    public string? WorkPatternId { get; init; } = string.Empty;

    public required string CapabilityId { get; init; }

    public required string TaskDefinitionId { get; init; }

    public required string Title { get; init; }

    public string Summary { get; init; } = string.Empty;

    public string RequestTemplate { get; init; } = string.Empty;

    public string RecommendationReason { get; init; } = string.Empty;

    public IReadOnlyList<string> ContextKeys { get; init; } =
        Array.Empty<string>();

    public WorkPatternMaturity Maturity { get; init; } =
        WorkPatternMaturity.ExplicitOneTime;

    public bool IsRecurring { get; init; }

    public bool CanCreateFromWorkCenter { get; init; } = true;

    public bool CanAssignInCurrentContext { get; init; } = true;

    /// <summary>
    /// Only read by AssignmentActionHint when creation is allowed but assignment in the current
    /// context is not; null there gives an empty hint.
    /// </summary>
    public string? AssignmentUnavailableReason { get; init; }

    public bool CanStartAssignment =>
        CanCreateFromWorkCenter && CanAssignInCurrentContext;

    /// <summary>
    /// Not creatable from the work center takes priority over the unavailable reason; when
    /// the assignment can start, the ready-suggestion text is shown.
    /// </summary>
    public string AssignmentActionHint =>
        !CanCreateFromWorkCenter
            ? "Ezt a figyelést az érintett bevallási folyamatban lehet bekapcsolni."
            : CanAssignInCurrentContext
                ? "A kiválasztott munkából kész javaslatot mutatok."
                : AssignmentUnavailableReason ?? string.Empty;

    /// <summary>
    /// Defaults to true, so an offer needs explicit approval unless set otherwise.
    /// </summary>
    public bool RequiresExplicitApproval { get; init; } = true;

    public string ModuleDeepLink { get; init; } = string.Empty;

    public int DisplayOrder { get; init; }
}
