using System.Text.Json;

namespace Minovel.OS.Contracts.Serialization;

/// <summary>
/// Shared JSON options for contract files, named-pipe frames and HTTP bodies: web defaults
/// (camelCase names, case-insensitive reading); enums follow their own converter attributes.
/// </summary>
public static class ContractsJson
{
    public static JsonSerializerOptions DefaultOptions { get; } = new(JsonSerializerDefaults.Web);
}
