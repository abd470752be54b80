/*
 * Describes a signed-in user as an immutable record: identity, display and greeting names,
 * operator level, OS access packages and functions, per-company entitlements and session module
 * grants. Every list defaults to an empty array and every string to empty, so members left unset
 * are empty rather than null.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed record OsAuthenticatedUser
{
    public IReadOnlyList<OsSessionModuleGrant> SessionModuleGrants { get; init; } =
        Array.Empty<OsSessionModuleGrant>();

    public Guid UserId { get; init; }
    public string Login { get; init; } = string.Empty;
    public string DisplayName { get; init; } = string.Empty;
    public string GreetingName { get; init; } = string.Empty;
    public string OperatorLevel { get; init; } = string.Empty;
    public IReadOnlyList<string> OsAccessPackages { get; init; } = Array.Empty<string>();
    public IReadOnlyList<string> OsFunctions { get; init; } = Array.Empty<string>();
    public string AccessSchemaLabel { get; init; } = string.Empty;

    public IReadOnlyList<OsCompanyEntitlement> Companies { get; init; } =
        Array.Empty<OsCompanyEntitlement>();
}
