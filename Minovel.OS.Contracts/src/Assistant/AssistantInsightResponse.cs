/*
 * Describes one assistant insight result: the required members identify the execution, context,
 * kind and title, while the rest are optional content.
 */
using System;
using System.Collections.Generic;

namespace Minovel.OS.Contracts.Assistant;

/// <summary>
/// Typed assistant insight contract shared by the OS and future modules.
/// </summary>
public sealed record AssistantInsightResponse
{
    public required string ExecutionId { get; init; }
    public required AssistantContextSnapshot Context { get; init; }
    public required AssistantInsightResultKind ResultKind { get; init; }
    public required string Title { get; init; }
    public string Summary { get; init; } = string.Empty;
    /// <summary>
    /// List members default to empty arrays, so an unset list enumerates as empty rather than null.
    /// </summary>
    public IReadOnlyList<AssistantInsightBlock> Blocks { get; init; } = Array.Empty<AssistantInsightBlock>();
    public IReadOnlyList<AssistantInsightEvidence> Evidence { get; init; } = Array.Empty<AssistantInsightEvidence>();
    public IReadOnlyList<AssistantInsightCandidate> Candidates { get; init; } = Array.Empty<AssistantInsightCandidate>();
    public IReadOnlyList<AssistantActionDescriptor> Actions { get; init; } = Array.Empty<AssistantActionDescriptor>();
    /// <summary>
    /// Defaults to the UTC moment of construction unless set on init.
    /// </summary>
    public DateTimeOffset CreatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
