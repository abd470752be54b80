/*
 * Defines contracts for the scheduler's news capability. They cover the identifiers that register
 * it, enums for source type, run status, deduplication and item status, and INewsArticleStore, the
 * persistence interface for articles. The enums use the non-generic JsonStringEnumConverter, so
 * JSON holds member names. The store interface only declares operations for schema setup, upserts,
 * queries, read and pinned flags, and duplicate lookup.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using System.Threading;
using System.Threading.Tasks;

namespace Minovel.OS.Contracts.Scheduler;

/// <summary>
/// The identifiers follow the pattern also used by the corrected-downloads capability: CapabilityId
/// scheduler.news, TaskDefinitionId news-polling, TaskId scheduler-news and SourceCapabilityKey
/// os.news.
/// </summary>
public static class NewsCapabilityContracts
{
    public const string CapabilityId = "scheduler.news";
    public const string TaskDefinitionId = "news-polling";
    public const string TaskId = "scheduler-news";
    public const string SourceCapabilityKey = "os.news";
    public const string DefaultDisplayName = "Hírek";
    public const string DefaultDescription = "Beépített, system-owned Hírforrás ingestion capability az OS Hírek csatornájához.";

    public const string NotificationTypeNewItems = "news.items.detected";
    public const string NotificationTypeWarning = "news.poll.warning";
    public const string NotificationTypeFailure = "news.poll.failed";
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NewsSourceType
{
    Rss,
    Html
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NewsSourceRunStatus
{
    NeverRun,
    Success,
    Warning,
    Failed,
    Unknown
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NewsDedupStrategy
{
    Composite,
    CanonicalUrlOnly,
    SourceTitlePublished,
    FingerprintOnly
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NewsImportance
{
    Normal,
    Important,
    Critical
}

[JsonConverter(typeof(JsonStringEnumConverter))]
public enum NewsItemStatus
{
    Active,
    Archived,
    Hidden
}

public interface INewsArticleStore
{
    /// <summary>
    /// Unlike the other members, this method takes its CancellationToken without a default, so
    /// every call must pass one.
    /// </summary>
    Task EnsureSchemaAsync(CancellationToken cancellationToken);
    Task UpsertAsync(NewsArticle article, CancellationToken cancellationToken = default);
    Task<IReadOnlyList<NewsArticle>> GetAllAsync(
        NewsArticleQuery query,
        CancellationToken cancellationToken = default);
    Task<NewsArticle> GetAsync(
        string articleId,
        CancellationToken cancellationToken = default);

    Task<bool> SetReadStateAsync(
        string articleId,
        bool isRead,
        CancellationToken cancellationToken = default);

    Task<bool> SetPinnedStateAsync(
        string articleId,
        bool isPinned,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// The parameters match the keys named by NewsDedupStrategy members: canonical URL, source with
    /// title and published time, and fingerprint. externalKey is an additional key, and
    /// publishedUtc is nullable.
    /// </summary>
    Task<NewsArticle> FindDuplicateAsync(
        string canonicalUrl,
        string externalKey,
        string sourceId,
        string title,
        DateTimeOffset? publishedUtc,
        string fingerprint,
        CancellationToken cancellationToken = default);
}
