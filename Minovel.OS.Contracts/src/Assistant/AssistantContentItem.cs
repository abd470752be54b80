namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Immutable record of one help content item; required members must be set in the object
/// initializer, and with-expressions produce copies rather than edits.
/// </summary>
public sealed record AssistantContentItem
{
    /// <summary>Globally unique content ID: "gl-001".</summary>
    public required string ContentId { get; init; }
    /// <summary>Pack that owns this content item: "CoreGeneralLedger".</summary>
    public required string PackId { get; init; }
    /// <summary>Module scope for retrieval: "GeneralLedger".</summary>
    public required string ModuleId { get; init; }
    /// <summary>Semantic version of the pack that authored this item: "1.0.0".</summary>
    public required string PackRevision { get; init; }
    /// <summary>
    /// Kind of content block, used with ContextKey and IntentKey to pick what a screen shows.
    /// </summary>
    public required AssistantContentType ContentType { get; init; }
    /// <summary>UI surface this content applies to: "general-ledger.grid", "general-ledger.record".</summary>
    public required string ContextKey { get; init; }
    /// <summary>Intent this content addresses: "Definition", "Usage", "ReportUsage", "GridUsage".</summary>
    public required string IntentKey { get; init; }
    /// <summary>Short label shown in the context panel header and backlinks.</summary>
    public required string Title { get; init; }
    /// <summary>One or two sentences shown in the grid-column tooltip and backlink badge.</summary>
    public string Summary { get; init; } = string.Empty;
    /// <summary>Full human-readable body text. May contain Markdown. Empty string for structured-only blocks.</summary>
    public string Body { get; init; } = string.Empty;
    /// <summary>Projection this item is written for. Defaults to "ProductUsage".</summary>
    public string Projection { get; init; } = "ProductUsage";
    /// <summary>
    /// False while a Refactor Studio draft is pending review.
    /// The retrieval surface must never return an item where IsApproved = false.
    /// </summary>
    public bool IsApproved { get; init; }
    /// <summary>Actor who approved this item. Null when IsApproved is false.</summary>
    public string? ApprovedBy { get; init; }
    /// <summary>UTC timestamp of human approval. Null when IsApproved is false.</summary>
    public DateTimeOffset? ApprovedAtUtc { get; init; }
    /// <summary>
    /// Default map ignores key case, so "Source" and "source" name one entry; a caller-supplied
    /// dictionary keeps its own comparer instead.
    /// </summary>
    public IReadOnlyDictionary<string, string> Metadata { get; init; } =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
}
