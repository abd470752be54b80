using System.Text;

namespace Minovel.OS.Contracts.Installation;

public sealed record InstallerMsiPropertySet
{
    public IReadOnlyList<InstallerMsiProperty> Properties { get; init; } = Array.Empty<InstallerMsiProperty>();

    /// <summary>
    /// Duplicate names differing only by case throw, since the dictionary keys ignore case.
    /// </summary>
    public IReadOnlyDictionary<string, string> AsDictionary()
        => Properties.ToDictionary(property => property.Name, property => property.Value, StringComparer.OrdinalIgnoreCase);

    public string ToCommandLineArguments()
    {
        return string.Join(
            " ",
            Properties.Select(property => $"{property.Name}={QuoteArgumentValue(property.Value)}"));
    }

    /// <summary>
    /// Quoted values double each double quote, as msiexec reads them; backslashes stay as they are.
    /// </summary>
    private static string QuoteArgumentValue(string value)
    {
        if (!RequiresQuoting(value))
        {
            return value;
        }

        var builder = new StringBuilder();
        builder.Append('"');

        foreach (var character in value)
        {
            if (character == '"')
            {
                builder.Append('"');
            }

            builder.Append(character);
        }

        builder.Append('"');
        return builder.ToString();
    }

    /// <summary>
    /// Empty values are quoted so NAME="" still passes an explicit empty value; a value holding a
    /// double quote is quoted so that quote can be doubled.
    /// </summary>
    private static bool RequiresQuoting(string value)
        => value.Length == 0 || value.Any(char.IsWhiteSpace) || value.Contains('"');
}
