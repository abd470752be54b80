/*
 * Immutable records carrying news-source data: a health snapshot per source, the record of one
 * run, and a preview fetch result holding preview items. Only identifiers and titles are required;
 * other members fall back to defaults.
 */
namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// Status defaults to Unknown and text fields to empty strings, so an unfilled snapshot never holds
/// null text.
/// </summary>
public sealed record NewsSourceHealth
{
    public required string SourceId { get; init; }

    public NewsSourceRunStatus LastStatus { get; init; } = NewsSourceRunStatus.Unknown;

    public DateTimeOffset? LastRunAtUtc { get; init; }

    public DateTimeOffset? LastSuccessAtUtc { get; init; }

    public int NewItemsCount { get; init; }

    public int DuplicateCount { get; init; }

    public int ParseErrorCount { get; init; }

    public string LastErrorSummary { get; init; } = string.Empty;

    public long LastDurationMs { get; init; }

    public int ConsecutiveFailureCount { get; init; }
}

public sealed record NewsSourceRunRecord
{
    public required string RunId { get; init; }

    public required string SourceId { get; init; }

    public required string TriggerSource { get; init; }

    public DateTimeOffset StartedAtUtc { get; init; }

    /// <summary>
    /// CompletedAtUtc is nullable, so a record can exist before completion; DurationMs is not
    /// derived from the timestamps.
    /// </summary>
    public DateTimeOffset? CompletedAtUtc { get; init; }

    public NewsSourceRunStatus Status { get; init; } = NewsSourceRunStatus.Unknown;

    public int ImportedCount { get; init; }

    public int DuplicateCount { get; init; }

    public int ParseErrorCount { get; init; }

    public string ErrorSummary { get; init; } = string.Empty;

    public string Summary { get; init; } = string.Empty;

    public long DurationMs { get; init; }
}

public sealed record NewsPreviewItem
{
    public required string Title { get; init; }

    public string Summary { get; init; } = string.Empty;

    public string OriginalArticleUrl { get; init; } = string.Empty;

    public DateTimeOffset? PublishedUtc { get; init; }

    /// <summary>
    /// Record equality compares array references, so items with identical warning contents differ
    /// unless they share one array.
    /// </summary>
    public string[] Warnings { get; init; } = Array.Empty<string>();
}

public sealed record NewsSourcePreviewResult
{
    public required string SourceId { get; init; }

    public bool Success { get; init; }

    /// <summary>
    /// The default is evaluated per instance at construction.
    /// </summary>
    public DateTimeOffset FetchedAtUtc { get; init; } = DateTimeOffset.UtcNow;

    public long DurationMs { get; init; }

    public string ErrorSummary { get; init; } = string.Empty;

    public string[] Warnings { get; init; } = Array.Empty<string>();

    public IReadOnlyList<NewsPreviewItem> Items { get; init; } = Array.Empty<NewsPreviewItem>();
}
