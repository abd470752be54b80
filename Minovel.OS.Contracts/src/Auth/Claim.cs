/*
 * Pairs a claim type, trimmed and lowercased the same way as capability names, with an optional
 * value.
 */
namespace Minovel.OS.Contracts.Auth;

public readonly record struct Claim
{
    private readonly string type;
    private readonly string? value;

    public Claim(string type, string? value = null)
    {
        this.type = Normalize(type);
        // The value is stored exactly as given, so equality on it stays case-sensitive.
        this.value = value;
    }

    public string Type => type;
    public string? Value => value;

    private static string Normalize(string value)
    {
        return string.IsNullOrWhiteSpace(value)
            ? string.Empty
            : value.Trim().ToLowerInvariant();
    }
}
