/*
 * Holds one immutable feedback entry for a module, optionally linked to a company, content item or
 * execution, with an optional score and comment.
 */
namespace Minovel.OS.Contracts.Assistant;

public sealed record AssistantFeedbackRecord
{
    public required string FeedbackId { get; init; }
    public required string ModuleId { get; init; }
    public string? CompanyId { get; init; }
    public string? ContentId { get; init; }
    public string? ExecutionId { get; init; }
    public int? UsefulnessScore { get; init; }
    public string Comment { get; init; } = string.Empty;
    /// <summary>
    /// Takes the UTC time at construction unless an object initializer sets it.
    /// </summary>
    public DateTimeOffset CreatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
