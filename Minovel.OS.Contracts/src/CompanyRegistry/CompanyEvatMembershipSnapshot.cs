/*
 * Holds the membership snapshot, with a count of companies activated initially, membership items
 * and registry companies, whose lists default to empty arrays. It also holds an empty query, an
 * empty ensure-missing request and that request's created count.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record CompanyEvatMembershipSnapshot
{
    public int InitiallyActivatedCompanyCount { get; init; }
    public IReadOnlyList<CompanyEvatMembership> Items { get; init; } = Array.Empty<CompanyEvatMembership>();
    public IReadOnlyList<CompanyEvatMembershipRegistryItem> RegistryCompanies { get; init; } =
        Array.Empty<CompanyEvatMembershipRegistryItem>();
}

public sealed record CompanyEvatMembershipQuery;
public sealed record CompanyEvatMembershipEnsureMissingImported;
public sealed record CompanyEvatMembershipEnsureMissingResult(int CreatedCount);
