/*
 * One company entitlement: registry id, scope id and role code are set at construction, while
 * database key and source app may be null.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed record OsCompanyEntitlement(
    Guid RegistryCompanyId,
    string CompanyScopeId,
    string RoleCode)
{
    public string? CompanyDatabaseKey { get; init; }
    public string? SourceApp { get; init; }
    public string SchemaDisplayName { get; init; } = string.Empty;
}
