namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Query parameters for pack knowledge content retrieval.
/// </summary>
public sealed record AssistantContentQuery
{
    /// <summary>Required. Module scope: "GeneralLedger".</summary>
    public string? ModuleId { get; init; }
    /// <summary>Optional. Restrict to a single pack. Null = all approved packs for this module.</summary>
    public string? PackId { get; init; }
    /// <summary>Optional. UI surface key: "general-ledger.grid", "general-ledger.record".</summary>
    public string? ContextKey { get; init; }
    /// <summary>
    /// Null leaves the content type unfiltered; the other nullable filters below follow the same
    /// rule.
    /// </summary>
    public AssistantContentType? ContentType { get; init; }
    /// <summary>
    /// Null means no filter on scope kind.
    /// </summary>
    public AssistantScopeKind? ScopeKind { get; init; }
    public AssistantViewKind? ViewKind { get; init; }
    /// <summary>
    /// Null means no filter on interaction mode.
    /// </summary>
    public AssistantInteractionMode? InteractionMode { get; init; }
    /// <summary>UI-style projection hint: ProductUsage, AutomationUsage, LicenseTelemetry, or ReleaseGate.</summary>
    public string? Projection { get; init; }
    /// <summary>
    /// False by default — retrieval surface must return approved content only.
    /// True is only valid for authoring tools and internal preview surfaces.
    /// </summary>
    public bool IncludeUnapproved { get; init; }
    /// <summary>Maximum items to return.</summary>
    public int Limit { get; init; } = 100;
}
