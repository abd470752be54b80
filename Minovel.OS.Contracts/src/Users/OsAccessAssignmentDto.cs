/*
 * These are immutable positional records for a user's login and status and a company's identifying
 * fields.
 */
namespace Minovel.OS.Contracts.Users;

public sealed record OsAccessUser(
    Guid UserId,
    string Login,
    string Name,
    bool IsActive,
    string OperatorLevel);

public sealed record OsAccessCompany(
    Guid CompanyId,
    string SourceApp,
    string CompanyNo,
    string Name);
