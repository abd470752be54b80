/*
 * Wraps a capability name as a value type that trims and lowercases its text on construction, so
 * record equality compares normalized names; three static instances name the evat capabilities.
 */
namespace Minovel.OS.Contracts.Auth;

public readonly record struct Capability
{
    public static Capability EvatUse { get; } = new("evat.use");
    public static Capability EvatExport { get; } = new("evat.export");
    public static Capability EvatAdmin { get; } = new("evat.admin");

    private readonly string value;

    public Capability(string value)
    {
        this.value = Normalize(value);
    }

    public string Value => value;
    public bool IsEmpty => string.IsNullOrWhiteSpace(Value);

    public override string ToString()
    {
        return Value;
    }

    /// <summary>
    /// Null, empty or whitespace input becomes an empty string, which IsEmpty reports; " Evat.Use "
    /// becomes "evat.use".
    /// </summary>
    private static string Normalize(string value)
    {
        return string.IsNullOrWhiteSpace(value)
            ? string.Empty
            : value.Trim().ToLowerInvariant();
    }
}
