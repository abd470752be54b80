/*
 * Groups a news source with its health and recent runs, which default to an empty array.
 */
namespace Minovel.OS.Contracts.Scheduler;

public sealed record NewsSourceDetails
{
    public required NewsSource Source { get; init; }

    public required NewsSourceHealth Health { get; init; }

    public IReadOnlyList<NewsSourceRunRecord> RecentRuns { get; init; } = Array.Empty<NewsSourceRunRecord>();
}
