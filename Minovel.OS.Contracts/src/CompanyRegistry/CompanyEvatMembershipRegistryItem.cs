/*
 * Links a registry company identifier to its company id, source app and used flag.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record CompanyEvatMembershipRegistryItem(Guid RegistryCompanyId, string CompanyId,
    string SourceApp, bool IsUsed);
