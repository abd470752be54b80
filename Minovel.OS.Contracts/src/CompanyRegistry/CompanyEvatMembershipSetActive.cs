/*
 * Asks for one active state to be applied to every listed registry company.
 */
namespace Minovel.OS.Contracts.CompanyRegistry;

public sealed record CompanyEvatMembershipSetActive(IReadOnlyList<Guid> RegistryCompanyIds, bool IsActive);
