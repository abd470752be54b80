/*
 * Wraps a module identifier that is trimmed on construction, with null or blank input stored as an
 * empty string, and converts implicitly to and from string.
 */
namespace Minovel.OS.Contracts.Modules;

public readonly record struct ModuleId
{
    public ModuleId(string value)
    {
        Value = Normalize(value);
    }

    public string Value { get; }

    /// <summary>
    /// Also tests for null, because default(ModuleId) skips the constructor and leaves Value null.
    /// </summary>
    public bool IsEmpty => string.IsNullOrWhiteSpace(Value);

    public override string ToString()
    {
        return Value;
    }

    public static implicit operator string(ModuleId moduleId)
    {
        return moduleId.Value;
    }

    public static implicit operator ModuleId(string value)
    {
        return new ModuleId(value);
    }

    private static string Normalize(string value)
    {
        return string.IsNullOrWhiteSpace(value)
            ? string.Empty
            : value.Trim();
    }
}
