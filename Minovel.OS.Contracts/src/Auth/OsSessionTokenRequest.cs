/*
 * Wraps a single session token string, which is empty unless set.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsSessionTokenRequest
{
    public string Token { get; init; } = string.Empty;
}
