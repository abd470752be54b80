/*
 * Collects the per-company items of an evat membership batch; the list is empty by default.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record CompanyEvatMembershipBatchResult
{
    public IReadOnlyList<CompanyEvatMembershipBatchItem> Items { get; init; } =
        Array.Empty<CompanyEvatMembershipBatchItem>();
}
