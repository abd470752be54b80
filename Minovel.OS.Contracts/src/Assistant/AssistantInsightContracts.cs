/*
 * Data shapes for the assistant: a query for offers on a context snapshot and its response, plus
 * an insight request and the blocks, evidence and candidates that describe an insight.
 */
namespace Minovel.OS.Contracts.Assistant;

public sealed record AssistantOfferQueryRequest
{
    public required AssistantContextSnapshot Context { get; init; }

    public AssistantScopeKind? ScopeKind { get; init; }

    public AssistantViewKind? ViewKind { get; init; }

    public AssistantInteractionMode? InteractionMode { get; init; }

    /// <summary>
    /// Defaults to 5 when unset; no bound is checked here, so zero or negative values pass through.
    /// </summary>
    public int Limit { get; init; } = 5;
}

public sealed record AssistantOfferQueryResponse
{
    public required string ExecutionId { get; init; }

    public required AssistantContextSnapshot Context { get; init; }

    public IReadOnlyList<AssistantOffer> Offers { get; init; } = Array.Empty<AssistantOffer>();

    /// <summary>
    /// Stamped with the UTC time at construction unless the initializer supplies a value.
    /// </summary>
    public DateTimeOffset CreatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed record AssistantInsightRequest
{
    public required AssistantContextSnapshot Context { get; init; }

    public string? IssueCode { get; init; }

    public string? Severity { get; init; }

    public string? Message { get; init; }

    public string? PointerTag { get; init; }

    public string? PointerValue { get; init; }

    /// <summary>
    /// Empty by default with case-insensitive keys; a dictionary supplied by the caller replaces it
    /// and keeps its own comparer.
    /// </summary>
    public IReadOnlyDictionary<string, string> Properties { get; init; } =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
}

public sealed record AssistantInsightBlock
{
    public required string Title { get; init; }

    public required string Body { get; init; }
}

public sealed record AssistantInsightEvidence
{
    public required string Label { get; init; }

    public required string Value { get; init; }
}

public sealed record AssistantInsightCandidate
{
    public required string CandidateId { get; init; }

    public required string Label { get; init; }

    public string? Detail { get; init; }

    /// <summary>
    /// Defaults to 0; nothing here holds it within 0 to 100.
    /// </summary>
    public int ConfidencePercent { get; init; }

    public AssistantActionDescriptor? JumpAction { get; init; }
}
