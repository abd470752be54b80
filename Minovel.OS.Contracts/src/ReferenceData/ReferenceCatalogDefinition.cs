/*
 * Immutable record describing a catalog by a required key and display name, with optional metadata
 * and an entry count.
 */
namespace Minovel.OS.Contracts.ReferenceData;

/// <summary>Определение справочника.</summary>
public sealed record ReferenceCatalogDefinition
{
    public required string CatalogKey { get; init; }
    public required string DisplayName { get; init; }
    public string? Description { get; init; }
    public string? SourceKind { get; init; }
    public string? SeedPath { get; init; }
    public int EntryCount { get; init; }
    /// <summary>
    /// Defaults to the UTC time at which the instance is created.
    /// </summary>
    public DateTimeOffset UpdatedAtUtc { get; init; } = DateTimeOffset.UtcNow;
}
