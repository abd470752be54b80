/*
 * Masks secrets in setup output by three regex passes that keep each key and swap its value for a
 * placeholder, counting the swaps; a separate name check flags sensitive keys by substring.
 */
using System.Text.RegularExpressions;

namespace Minovel.eVAT.Setup.Launcher;

internal static partial class SetupSecretRedactor
{
    private static readonly Regex JsonSecretRegex = JsonSecretPattern();
    private static readonly Regex ConnectionStringSecretRegex = ConnectionStringSecretPattern();
    private static readonly Regex CommandLineSecretRegex = CommandLineSecretPattern();

    /// <summary>
    /// Matches substrings case-insensitively, so a name such as DbPwdHint also counts as sensitive.
    /// </summary>
    public static bool IsSensitiveName(string name)
    {
        return name.Contains("password", StringComparison.OrdinalIgnoreCase)
            || name.Contains("pwd", StringComparison.OrdinalIgnoreCase)
            || name.Contains("sapwd", StringComparison.OrdinalIgnoreCase)
            || name.Contains("token", StringComparison.OrdinalIgnoreCase)
            || name.Contains("secret", StringComparison.OrdinalIgnoreCase)
            || name.Contains("privatekey", StringComparison.OrdinalIgnoreCase)
            || name.Contains("connectionstring", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Runs the JSON, connection-string and command-line passes in that order, each on the previous
    /// result, and sums their matches; for example Server=x;Password=abc; becomes
    /// Server=x;Password=&lt;redacted&gt;; with a count of one.
    /// </summary>
    public static string Redact(string value, out int replacementCount)
    {
        var count = 0;
        var text = JsonSecretRegex.Replace(value, match =>
        {
            count++;
            // Keeps the quoted key, colon and closing quote, dropping only the value between them.
            return match.Groups[1].Value + "<redacted>" + match.Groups[3].Value;
        });
        text = ConnectionStringSecretRegex.Replace(text, match =>
        {
            count++;
            return match.Groups[1].Value + "<redacted>";
        });
        text = CommandLineSecretRegex.Replace(text, match =>
        {
            count++;
            return match.Groups[1].Value + "<redacted>";
        });
        replacementCount = count;
        return text;
    }

    [GeneratedRegex("(\\\"[^\\\"]*(?:password|pwd|sapwd|token|secret|privateKey|connectionString)[^\\\"]*\\\"\\s*:\\s*\\\")(.*?)(\\\")", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex JsonSecretPattern();

    [GeneratedRegex("((?:Password|Pwd|User ID|UID)\\s*=\\s*)[^;\\r\\n]+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex ConnectionStringSecretPattern();

    /// <summary>
    /// The optional = allows both --token abc and --token=abc; the value ends at whitespace or a
    /// double quote, so --token=abc def becomes --token=&lt;redacted&gt; def.
    /// </summary>
    [GeneratedRegex("((?:--password|--token|--secret|/SAPWD=|MOBILE_RELAY_REGISTRATION_TOKEN=)\\s*(?:=\\s*)?)[^\\s\\\"]+", RegexOptions.IgnoreCase | RegexOptions.CultureInvariant)]
    private static partial Regex CommandLineSecretPattern();
}
