/*
 * Constants for reporting a failed user save, plus a check that turns a correlation reference into
 * a single canonical form.
 */
using System;

namespace Minovel.OS.Contracts.Users;

public static class OsUserSaveDiagnostics
{
    public const string Code = "OS_USER_SAVE_FAILED";
    public const string Route = "user-access/users/save";
    public const string Header = "X-Correlation-Id";

    /// <summary>
    /// Accepts only a non-empty GUID, either as 32 digits ("N") or as 36 hyphenated characters
    /// ("D"). Both forms come back as 32 lowercase digits without hyphens. Braces, other lengths,
    /// the all-zero GUID and null all give null.
    /// </summary>
    public static string? NormalizeReference(string? value)
    {
        if (value is not null && value.Length == 32
            && Guid.TryParseExact(value, "N", out var compactValue)
            && compactValue != Guid.Empty)
        {
            return compactValue.ToString("N");
        }

        return value is not null && value.Length == 36
            && Guid.TryParseExact(value, "D", out var standardValue)
            && standardValue != Guid.Empty
                ? standardValue.ToString("N")
                : null;
    }
}
