/*
 * Carries the outcome of an identity operation. Succeeded depends only on Status being "ok". An
 * instance from Failure sets only Status, so the session, user, tokens and expiry stay null and
 * both flags stay false.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsIdentityResult
{
    public bool Succeeded => Status == "ok";

    public string Status { get; init; } = "invalid-credentials";

    public Guid? SessionId { get; init; }

    public OsAuthenticatedUser? User { get; init; }

    public string? AccessToken { get; init; }

    public string? RefreshToken { get; init; }

    public DateTimeOffset? AccessExpiresUtc { get; init; }

    public DateTimeOffset? SessionExpiresUtc { get; init; }

    public bool FirstOwnerSetupRequired { get; init; }

    public bool IsFirstLogin { get; init; }

    public static OsIdentityResult Failure(string status) => new() { Status = status };
}
