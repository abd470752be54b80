/*
 * Immutable records describe reference catalog entries, the filters for querying them, and the
 * result of refreshing a catalog from a seed path. They only hold data and contain no logic.
 */
namespace Minovel.OS.Contracts.ReferenceData;

using System.Text.Json;

public sealed record ReferenceCatalogEntry
{
    public required string CatalogKey { get; init; }

    public required string EntryKey { get; init; }

    public string? GroupKey { get; init; }

    public string? Locale { get; init; }

    public ReferenceCatalogEntrySeverity? Severity { get; init; }

    public required string Title { get; init; }

    public required string Summary { get; init; }

    public string? SearchText { get; init; }

    public required string PayloadJson { get; init; }

    /// <summary>
    /// Set from the clock when the record is constructed, so an entry built without this value
    /// carries its creation time.
    /// </summary>
    public DateTimeOffset UpdatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}

public sealed record ReferenceCatalogQuery
{
    public string? CatalogKey { get; init; }

    public string? EntryKey { get; init; }

    public string? GroupKey { get; init; }

    public string? Locale { get; init; }

    public ReferenceCatalogEntrySeverity? Severity { get; init; }

    public string? SearchText { get; init; }

    /// <summary>
    /// Takes the value 100 when the initializer leaves it out.
    /// </summary>
    public int Limit { get; init; } = 100;
}

public sealed record ReferenceCatalogRefreshResult
{
    public required string CatalogKey { get; init; }

    public required string SeedPath { get; init; }

    public int SeedEntryCount { get; init; }

    public int StoredEntryCount { get; init; }

    public bool Refreshed { get; init; }

    /// <summary>
    /// Defaults to construction time, just like the entry timestamp.
    /// </summary>
    public DateTimeOffset RefreshedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
