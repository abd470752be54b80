/*
 * Immutable read models for one company's overview in one period. A snapshot carries identity,
 * version and timestamp metadata plus a list of cards, and each card holds display text, optional
 * counts and amounts, and label/value detail rows. Members marked required must be set when the
 * object is created, and the other members fall back to the defaults shown.
 */
namespace Minovel.OS.Contracts.Overview;

public sealed record CompanyOverviewSnapshot
{
    public int FormatVersion { get; init; } = 1;
    public required string CompanyId { get; init; }
    public required string PeriodKey { get; init; }
    public required string SourceVersion { get; init; }
    public string ProjectionKind { get; init; } = "period-data";
    /// <summary>
    /// Not nullable, so if it is never set it stays default(DateTimeOffset) and does not become
    /// null.
    /// </summary>
    public DateTimeOffset GeneratedUtc { get; init; }
    public DateTimeOffset? DataUpdatedUtc { get; init; }
    /// <summary>
    /// Starts as an empty list, so callers see an empty collection rather than null unless they set
    /// one explicitly.
    /// </summary>
    public IReadOnlyList<CompanyOverviewCard> Cards { get; init; } = [];
}

public sealed record CompanyOverviewCard
{
    public required string Key { get; init; }
    public string Kind { get; init; } = "summary";
    public string StatusTone { get; init; } = "neutral";
    public required string Title { get; init; }
    public required string Primary { get; init; }
    public string? Secondary { get; init; }
    public int? ItemCount { get; init; }
    public decimal? NetAmount { get; init; }
    public DateTimeOffset? UpdatedUtc { get; init; }
    public IReadOnlyList<CompanyOverviewDetail> Details { get; init; } = [];
}

public sealed record CompanyOverviewDetail(string Label, string Value);
