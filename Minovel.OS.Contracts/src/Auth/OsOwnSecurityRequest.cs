/*
 * Carries only an access token, which is empty unless set.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsOwnSecurityRequest
{
    public string AccessToken { get; init; } = string.Empty;
}
