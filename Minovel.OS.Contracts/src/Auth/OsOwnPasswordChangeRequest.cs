/*
 * Carries an access token with the current and new password for a self-service change.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsOwnPasswordChangeRequest
{
    public string AccessToken { get; init; } = string.Empty;
    public string CurrentPassword { get; init; } = string.Empty;
    public string NewPassword { get; init; } = string.Empty;
}
