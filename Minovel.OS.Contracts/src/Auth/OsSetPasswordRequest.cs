/*
 * Identifies a user by id and login, together with the password to set.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsSetPasswordRequest
{
    public Guid UserId { get; init; }
    public string Login { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
}
