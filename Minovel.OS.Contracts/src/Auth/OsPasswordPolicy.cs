/*
 * Checks new passwords: length 8 to 128 inclusive, with at least one lowercase letter, one
 * uppercase letter and one digit; null fails.
 */
namespace Minovel.OS.Contracts.Auth;

public static class OsPasswordPolicy
{
    public const int MinimumLength = 8;
    public const int MaximumLength = 128;

    /// <summary>
    /// Repeats the limits as literals, so keep this text in step with the constants.
    /// </summary>
    public const string RequirementsText =
        "A jelszó legalább 8, legfeljebb 128 karakterből álljon, és tartalmazzon kisbetűt, nagybetűt és számot.";

    public static bool IsValidNewPassword(string? password) =>
        password is { Length: >= MinimumLength and <= MaximumLength }
        && password.Any(char.IsLower)
        && password.Any(char.IsUpper)
        && password.Any(char.IsDigit);
}
