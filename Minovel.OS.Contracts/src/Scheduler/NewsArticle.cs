/*
 * Defines a news article record and a query record for filtering articles. Only the article id and
 * title are required, and most other strings default to empty. Summary, Snippet, FetchedUtc and
 * ExternalId are read-only aliases of other properties, so they cannot be set on their own.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record NewsArticle
{
    public required string ArticleId { get; init; }

    public required string Title { get; init; }

    public string ShortSummary { get; init; } = string.Empty;

    public string HtmlContent { get; init; } = string.Empty;

    public DateTimeOffset PublishedUtc { get; init; }

    /// <summary>
    /// UtcNow is read whenever an instance is created without this property. A copy made with a
    /// `with` expression keeps the original value.
    /// </summary>
    public DateTimeOffset ReceivedUtc { get; init; } = DateTimeOffset.UtcNow;

    public string SourceId { get; init; } = string.Empty;

    public string SourceType { get; init; } = "built-in";

    public string SourceName { get; init; } = string.Empty;

    public string SourceUrl { get; init; } = string.Empty;

    public string OriginalArticleUrl { get; init; } = string.Empty;

    public string? CanonicalUrl { get; init; }

    public string Channel { get; init; } = "Hírek";

    /// <summary>
    /// Record equality compares this array by reference, so two articles with equal tag contents
    /// are unequal unless they share the same array instance.
    /// </summary>
    public string[] Tags { get; init; } = [];

    public NewsImportance Importance { get; init; }

    public string Language { get; init; } = string.Empty;

    public string Fingerprint { get; init; } = string.Empty;

    public NewsItemStatus Status { get; init; }

    public string? ImageUrl { get; init; }

    public string? ThumbnailUrl { get; init; }

    public string? ExternalKey { get; init; }

    public bool IsRead { get; init; }

    public bool IsPinned { get; init; }

    /// <summary>
    /// Computed on each read, so changing ShortSummary through a `with` copy also changes Summary
    /// and Snippet.
    /// </summary>
    public string Summary => ShortSummary;

    public string Snippet => ShortSummary;

    public DateTimeOffset FetchedUtc => ReceivedUtc;

    public string? ExternalId => ExternalKey;
}

public sealed record NewsArticleQuery
{
    /// <summary>
    /// No range check is made here, so zero or negative limits are kept as given.
    /// </summary>
    public int Limit { get; init; } = 50;

    public bool? IsRead { get; init; }

    public bool? IsPinned { get; init; }

    public bool ImportantOnly { get; init; }

    public string? SourceId { get; init; }

    public string? Channel { get; init; }

    public string? SearchText { get; init; }

    public DateTimeOffset? SinceUtc { get; init; }
}
