/*
 * Login name and password, plus RememberDays, which stays zero unless set.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsLoginRequest
{
    public string Login { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
    public int RememberDays { get; init; }
}
