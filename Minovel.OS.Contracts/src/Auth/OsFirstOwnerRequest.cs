/*
 * Carries the display name, greeting name and password for creating the first owner.
 */
namespace Minovel.OS.Contracts.Auth;

public sealed class OsFirstOwnerRequest
{
    public string DisplayName { get; init; } = string.Empty;
    public string GreetingName { get; init; } = string.Empty;
    public string Password { get; init; } = string.Empty;
}
