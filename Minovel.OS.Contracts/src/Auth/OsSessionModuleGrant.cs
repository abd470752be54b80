/*
 * Pairs a company and module code with a profile code and function list.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed record OsSessionModuleGrant(
    Guid CompanyId,
    string ModuleCode,
    string ProfileCode,
    IReadOnlyList<string> Functions);
